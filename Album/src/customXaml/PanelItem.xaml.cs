/*
 * Displays one file or folder entry in one of two layouts: the horizontal panel with itemImage, or
 * the Border2 layout with itemImage2. Each setter stores its value in a field and, where one
 * exists, copies it into the matching named control. setOri switches which layout is visible and
 * can choose icons from the stored extension, so setExtension and setFilePath must be called
 * before it. loadImage runs on the dispatcher and puts a loaded picture into a layout's image slot
 * that is still unfilled. The uiFinish1 and uiFinish2 flags record which slots are filled. Clicks
 * on the check box and on the button are passed on through the two events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Surface.Presentation.Controls;
using Album.util;

namespace Album.customXaml
{
    /// <summary>
    /// Interaction logic for PanelItem.xaml
    /// </summary>
    public partial class PanelItem : UserControl
    {
        /// <summary>
        /// imageDoubleClick is raised by SurfaceButton_Click with this item as the argument. It is
        /// invoked without a null check, so a handler must be attached before the button can be
        /// clicked.
        /// </summary>
        public delegate void IMAGEDOUBLE(PanelItem p);
        public event IMAGEDOUBLE imageDoubleClick;
        /// <summary>
        /// checkBoxClick carries no arguments, so a handler that needs to know which item changed
        /// must find that out by other means.
        /// </summary>
        public delegate void CHECKCLICK();
        public event CHECKCLICK checkBoxClick;

        /// <summary>
        /// Starts as horizontal, and setOri changes it. loadImage reads it to choose which image
        /// slot to fill.
        /// </summary>
        private Orientation ori = Orientation.Horizontal;
        /// <summary>
        /// Stays null until setOri runs with changeImg true. For picture extensions it then holds
        /// filePath, and for everything else it holds a detail icon path.
        /// </summary>
        private string imgSource;
        private string name;
        private string filePath;
        private string extension;
        /// <summary>
        /// A value of -1 means the size is unknown, and setFileSize shows empty text for it.
        /// </summary>
        private long fileSize;
        private DateTime LastAccessTime;
        /// <summary>
        /// Set by setChecked and by the two checkbox handlers, so it follows whichever of these ran
        /// last.
        /// </summary>
        private bool isChecked = false;
        /// <summary>
        /// Holds the last image given to loadImage, or a placeholder icon when loadImage got null.
        /// </summary>
        private BitmapImage bmp;
        private bool isShowCb;
        private bool isSelect;
        private int index;

        /// <summary>
        /// True once itemImage has received a loaded image. uiFinish2 plays the same role for
        /// itemImage2.
        /// </summary>
        private bool uiFinish1 = false;

        public void setIndex(int index)
        {
            this.index = index;
        }

        public int getIndex()
        {
            return index;
        }

        public bool getUiFinish1()
        {
            return uiFinish1;
        }

        public void setUiFinish1(bool uiFinish1)
        {
            this.uiFinish1 = uiFinish1;
        }

        private bool uiFinish2 = false;

        public bool getUiFinish2()
        {
            return uiFinish2;
        }

        public void setUiFinish2(bool uiFinish2)
        {
            this.uiFinish2 = uiFinish2;
        }
 
        public PanelItem()
        {
            InitializeComponent();
        }

        public string getImgSource()
        {
            return imgSource;
        }
        public void setExtension(string extension)
        {
            this.extension = extension;
        }

        public string getExtension()
        {
            return extension;
        }

        /// <summary>
        /// Also writes the name into itemName, so the text shown always matches the stored value.
        /// </summary>
        public void setName(string name)
        {
            this.name = name;
            itemName.Text = name;
        }

        public string getName()
        {
            return name;
        }

        public void setFilePath(string filePath)
        {
            this.filePath = filePath;
        }

        public string getFilePath()
        {
            return filePath;
        }

        /// <summary>
        /// For example, -1 clears timeSize. Any other value is formatted by FileUtils.CountSize,
        /// which is called twice; a null result is shown as empty text.
        /// </summary>
        public void setFileSize(long fileSize)
        {
            this.fileSize = fileSize;
            if (fileSize == -1)
            {
                timeSize.Text = "";
            }
            else
            {
                timeSize.Text = FileUtils.CountSize(fileSize)==null?"":FileUtils.CountSize(fileSize);
            }
        }

        public long getFileSize()
        {
            return fileSize;
        }


        /// <summary>
        /// The date is shown through DateTime.ToString, which uses the current culture's date and
        /// time format.
        /// </summary>
        public void setLastAccessTime(DateTime LastAccessTime)
        {
            this.timeTv.Text = LastAccessTime.ToString();
            this.LastAccessTime = LastAccessTime;
        }

        public DateTime getLastAccessTime()
        {
            return LastAccessTime;
        }

        /// <summary>
        /// Both check boxes get the same state, so the two layouts agree whichever one is visible.
        /// </summary>
        public void setChecked(bool isCheck)
        {
            isChecked = isCheck;
            checkBox1.IsChecked = isChecked;
            checkBox2.IsChecked = isChecked;
        }

        public bool getChecked()
        {
            return isChecked;
        }

        /// <summary>
        /// Shows only the layout that matches ori. When changeImg is false, the image sources are
        /// left as they are, so images that were already loaded survive a layout switch.
        /// </summary>
        public void setOri(Orientation ori, bool changeImg)
        {
            this.ori = ori;
            if (ori == Orientation.Horizontal)
            {
                pItemHorizontal.Visibility = Visibility.Visible;
                Border2.Visibility = Visibility.Collapsed;
            }
            else
            {
                pItemHorizontal.Visibility = Visibility.Collapsed;
                Border2.Visibility = Visibility.Visible;
            }

            if (!changeImg)
            {
                return;
            }

            // A null extension is treated as a folder. An empty string is not null and falls
            // through to the unknown-file icons in the default case.
            if (extension == null)
            {

                imgSource = "/drawable/file_detail_folder_icon.png";
                this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_folder_icon.png", UriKind.RelativeOrAbsolute));
                this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_folder.png", UriKind.RelativeOrAbsolute));
            }
            else
            {

                // ToLower makes the match case-insensitive. For example, ".JPG" becomes ".jpg" and
                // is handled by the picture case.
                switch (extension.ToLower())
                {
                    case ".png":
                    case ".jpg":
                    case ".jpeg":
                    case ".bmp":
                    case ".gif":
                        // Pictures keep the file path itself as imgSource. Both slots show a
                        // generic picture icon until loadImage replaces it with the real image.
                        imgSource = filePath;
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_pic_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_pic.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".apk":
                        imgSource = "/drawable/file_detail_apk_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_apk_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_apk.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".mp3":
                    case ".wav":
                    case ".wma":
                        imgSource = "/drawable/file_detail_audio_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_audio_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_music.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".xlsx":
                    case ".xls":
                        imgSource = "/drawable/file_detail_excel_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_excel_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_excel.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".exe":
                        imgSource = "/drawable/file_detail_exe_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_exe_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_exe.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".hmf":
                        imgSource = "/drawable/file_detail_hmf_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_hmf_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_hmf.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".pdf":
                        imgSource = "/drawable/file_detail_pdf_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_pdf_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_pdf.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".ppt":
                    case ".pptx":
                        imgSource = "/drawable/file_detail_ppt_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_ppt_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_ppt.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".txt":
                        imgSource = "/drawable/file_detail_txt_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_txt_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_txt.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".mp4":
                    case ".avi":
                    case ".mkv":
                    case ".rmvb":
                    case ".mov":
                    case ".mpg":
                    case ".wmv":
                        imgSource = "/drawable/file_detail_video_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_video_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_video.png", UriKind.RelativeOrAbsolute));
                        break;

                    case ".doc":
                    case ".docx":
                        imgSource = "/drawable/file_detail_word_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_word_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_word.png", UriKind.RelativeOrAbsolute));
                        break;
                    case ".zip":
                        imgSource = "/drawable/file_detail_zip_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_zip_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_zip.png", UriKind.RelativeOrAbsolute));
                        break;

                    // Any extension not listed above, including "", ends up here.
                    default:
                        imgSource = "/drawable/file_detail_unkown_icon.png";
                        this.itemImage.Source = new BitmapImage(new Uri("/drawable/file_grid_unkown_icon.png", UriKind.RelativeOrAbsolute));
                        this.itemImage2.Source = new BitmapImage(new Uri("/drawable/pic_default_unknown.png", UriKind.RelativeOrAbsolute));
                        break;
                }

            }
        }

        public Orientation getOri()
        {
            return ori;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the delegate on the control's UI thread and blocks the caller
        /// until it finishes. This lets a background loader call the method without touching the
        /// controls directly.
        /// </summary>
        public void loadImage(BitmapImage image)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // When the image is null, the extension is set to "", so a later setOri with
                // changeImg true shows the unknown-file icons. Only bmp gets a placeholder here;
                // neither visible image source nor any flag changes.
                if (image == null)
                {
                    setExtension("");                    
                    setBmp(new BitmapImage(new Uri("/drawable/file_detail_pic_icon.png", UriKind.RelativeOrAbsolute)));
                    return;
                }

                try
                {
                    // Trace: if ori is horizontal and uiFinish1 is false, itemImage is filled. If
                    // ori is horizontal and uiFinish1 is already true, control moves to the next
                    // branch, and itemImage2 is filled if uiFinish2 is false. If both flags are
                    // true, nothing is assigned.
                    if (ori == Orientation.Horizontal  && !getUiFinish1())
                    {
                        itemImage.Source = image;
                        setUiFinish1(true);
                    }
                    else if (!getUiFinish2())
                    {
                        itemImage2.Source = image;
                        setUiFinish2(true);
                    }
                }
                catch
                {
                    // If the assignment throws, the flag for the current orientation is cleared so
                    // that a later loadImage call can fill that slot again.
                    if (ori == Orientation.Horizontal)
                    {
                        setUiFinish1(false);
                    }
                    else
                    {
                        setUiFinish2(false);
                    }
                }
                // bmp is updated even when no slot was assigned or an exception was caught.
                setBmp(image);
            }));
        }

        /// <summary>
        /// These handlers update only the field. The other layout's check box is synchronised only
        /// through setChecked.
        /// </summary>
        public void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            isChecked = true;
        }

        public void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            isChecked = false;
        }

        /// <summary>
        /// Only checkBox1 is shown or hidden; checkBox2 is not affected. Hidden keeps the check
        /// box's layout space, whereas Collapsed would give it up.
        /// </summary>
        public void setShowCb(bool isShowCb)
        {
            if (isShowCb)
            {
                checkBox1.Visibility = Visibility.Visible;
            }
            else
            {
                checkBox1.Visibility = Visibility.Hidden;
            }
            this.isShowCb = isShowCb;
        }

        public bool getShowCb()
        {
            return isShowCb;
        }

        /// <summary>
        /// Selection is shown as a border of thickness 2 on both Border1 and Border2, and a
        /// thickness of 0 removes it.
        /// </summary>
        public void setSelect(bool isSelect)
        {
            this.isSelect = isSelect;
            if (isSelect)
            {
                Border1.BorderThickness = new Thickness(2);
                Border2.BorderThickness = new Thickness(2);
            }
            else
            {
                Border1.BorderThickness = new Thickness(0);
                Border2.BorderThickness = new Thickness(0);
            }
        }

        public bool getSelect()
        {
            return isSelect;
        }

        /// <summary>
        /// Forwards the click to checkBoxClick, which must have a handler attached, because it is
        /// invoked without a null check.
        /// </summary>
        private void checkClick(object sender, RoutedEventArgs e)
        {
            checkBoxClick();
        }

        /// <summary>
        /// Raises imageDoubleClick with this item, so a handler can read the item's path, name and
        /// bmp.
        /// </summary>
        private void SurfaceButton_Click(object sender, RoutedEventArgs e)
        {
            imageDoubleClick(this);
        }

        /// <summary>
        /// Only stores the value; no control is updated, so calling it does not change what is
        /// displayed.
        /// </summary>
        public void setBmp(BitmapImage bmp)
        {
            this.bmp = bmp;
        }

        public BitmapImage getBmp()
        {
            return this.bmp;
        }
    }
}
