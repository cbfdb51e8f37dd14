/*
 * Code-behind for a page thumbnail control. It shows a page image loaded from a file, or else a
 * fallback background from the main window. It also shows or collapses the add buttons around the
 * thumbnail and derives a zero-based page index from its number label. MainWindow._instance must
 * be set before SetInkPic is called.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZalvaLor;
using ZalvaLor.Util;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JalteLor
{
    public partial class ViewInkCanvas : UserControl
    {
        //移除回调
        public delegate void RemoveHandler(PathGrid inkCanvas);

        public ViewInkCanvas()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The add buttons above and below the thumbnail show on the current page's only.
        /// </summary>
        public void ShowAdd()
        {
            topAddBtn.Visibility = Visibility.Visible;
            bottomAddBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapsed, unlike Hidden, also removes the buttons from the layout.
        /// </summary>
        public void HiddenAdd()
        {
            topAddBtn.Visibility = Visibility.Collapsed;
            bottomAddBtn.Visibility = Visibility.Collapsed;
        }

        public void SetInkPic(string pg = "", PathGrid.SelectedBackgroundManage bk = PathGrid.SelectedBackgroundManage.None)
        {
            try
            {
                // The bk argument is replaced here by the main window's default background, so the
                // value the caller passes has no effect.
                bk = MainWindow._instance.defaultBackground;
                if (string.IsNullOrEmpty(pg) || !File.Exists(pg))
                {
                    this.InkCanvasPic.Source = null;
                    this.InkCanvasPicGrid.Background = MainWindow._instance.GetBkSetNew(bk);
                }
                else
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    byte[] bitmapByte = File.ReadAllBytes(pg);

                    // An empty file only updates the background and returns; the previous
                    // InkCanvasPic.Source is left as it was.
                    if (0 == bitmapByte.Length) 
                    {
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { this.InkCanvasPicGrid.Background = MainWindow._instance.GetBkSetNew(bk); }));
                        return;
                    }

                    MemoryStream ms = new MemoryStream(bitmapByte);
                    bitmap.StreamSource = ms;

                    bitmap.EndInit();
                    // Freezing makes the image read-only, so WPF can share it without change
                    // tracking.
                    bitmap.Freeze();

                    this.InkCanvasPic.Source = bitmap;
                    // A loaded image gets a fixed background color instead of the configured
                    // background.
                    this.InkCanvasPicGrid.Background = ColorUtil.Brush.GetBrush("#FFE9EDF1");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetInkPic Error: " + ex.ToString());
                // Any error, such as an unreadable or undecodable file, is logged, and the default
                // background is shown.
                this.InkCanvasPicGrid.Background = MainWindow._instance.GetBkSetNew(bk);
            }
        }

        public int PageIndex
        {
            get
            {
                // The label holds the one-based page number: "3" gives 2, "0" is clamped to 0, and
                // a blank label gives -1. Text that is not a number, or that lies outside the
                // Int16 range, makes Convert.ToInt16 throw, which also gives -1.
                string ret = Convert.ToString(this.numLabel.Content);
                if (string.IsNullOrWhiteSpace(ret))
                {
                    return -1;
                }
                try
                {
                    int page = Convert.ToInt16(ret);
                    page--;
                    if (page < 0)
                    {
                        page = 0;
                    }
                    return page;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    return -1;
                }
            }


        }
    }
}
