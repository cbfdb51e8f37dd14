/*
 * Shows one image or folder thumbnail and reports clicks through events. A single click on a file
 * raises the add or remove event depending on IsSelect. Two clicks within 300 ms on a folder raise
 * imageDoubleClick with the folder's path.
 */
namespace Album
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// ImgControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImgControl : UserControl
    {
        public delegate void addImg(ImgControl ic, String imgPath);
        public event addImg imageAddClick;
        public delegate void insertImg(String imgPath);
        public event insertImg imageDoubleClick;
        public delegate void removeImg(ImgControl ic, String imgPath);
        public event removeImg imageRemoveClick;
        private String name;
        private String filePath;
        private BitmapImage bmp;
        private bool isFolder;
        /// <summary>
        /// Only read here to choose between the add and remove events; the click handler does not
        /// change it.
        /// </summary>
        private bool isSelect = false;
        private int i = 0;
        public String Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }
        public bool IsFolder
        {
            get
            {
                return isFolder;
            }

            set
            {
                isFolder = value;
            }
        }
        public String FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }
        public bool IsSelect
        {
            get
            {
                return isSelect;
            }

            set
            {
                isSelect = value;
            }
        }

        public BitmapImage Bmp
        {
            get
            {
                return bmp;
            }

            set
            {
                bmp = value;
            }
        }

        public ImgControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Double-click detection. Each click increments i and starts a new 300 ms timer that
        /// resets i to 0. A first click sets i to 1; a second click before that timer fires makes i
        /// 2, which is even, so i is reset and a folder opens. After 300 ms the first timer has
        /// already reset i, so the next click counts as 1 again.
        /// </summary>
        private void SurfaceButton_Click(object sender, RoutedEventArgs e)
        {
           
            if (!isFolder)
            {
                if (isSelect)
                {
                    imageRemoveClick(this, filePath);
                }
                else
                {
                    imageAddClick(this, filePath);
                }
            }
            i++;
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += new EventHandler(
                 delegate(object s, EventArgs e1)
                 {
                     timer.IsEnabled = false;
                     i = 0;
                 }
                );
            timer.IsEnabled = true;
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                i = 0;
                if (isFolder)
                {
                    imageDoubleClick(filePath);
                }

            }
        }

    }
}
