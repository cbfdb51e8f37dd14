/*
 * A WPF user control that shows one page of an ink canvas over a picture. SetInkPic loads that
 * picture from a file path, or uses the main window's default background when there is no usable
 * file or loading fails. PageIndex turns the page number shown in numLabel into a zero-based
 * index. HiddenAdd collapses the top and bottom grids.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalvaLor.Util;
using ZalvaLor;

namespace JalteLor
{
    /// <summary>
    /// ViewInkCanvas.xaml 的交互逻辑
    /// </summary>
    public partial class ViewInkCanvas : UserControl
    {
        public ViewInkCanvas()
        {
            InitializeComponent();

        }

        public void ShowAdd()
        {
        }

        /// <summary>
        /// 隐藏添加按钮
        /// </summary>
        public void HiddenAdd()
        {
            // Collapsed also removes both grids from layout, so the remaining content can take
            // their space.
            topGrid.Visibility = System.Windows.Visibility.Collapsed;
            bottomGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 设置图片加载方式
        /// </summary>
        /// <param name="pg"></param>
        /// <param name="bk"></param>
        public void SetInkPic(string pg="", PathGrid.SelectedBackgroundManage bk=default(PathGrid.SelectedBackgroundManage))
        {
            try
            {
                // The bk argument is replaced by the main window's default background before any
                // use, so every fallback below uses that value.
                bk = MainWindow._instance.defaultBackground;

                if (string.IsNullOrEmpty(pg) || !File.Exists(pg))
                {
                    InkCanvasPicGrid.Background = MainWindow._instance.GetBkSetNew(bk);
                }
                else
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    // The whole file is read into memory, and the stream is set before EndInit so
                    // the image decodes from these bytes.
                    byte[] bs = File.ReadAllBytes(pg);
                    if (bs.Length == 0)
                    {
                        // A zero-length file falls back to the default background through the
                        // dispatcher, and the image is left without EndInit.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            InkCanvasPicGrid.Background = MainWindow._instance.GetBkSetNew(bk);
                        }));
                    }
                    else
                    {
                        System.IO.Stream mss = new System.IO.MemoryStream(bs);
                        bi.StreamSource = mss;
                        bi.EndInit();
                        // Freezing makes the finished image read-only so it can be shared across
                        // threads.
                        bi.Freeze();
                        InkCanvasPic.Source = bi;

                        // Once a picture loads, a fixed light colour replaces the default
                        // background behind it.
                        InkCanvasPicGrid.Background = ColorUtil.Brush.GetBrush("#FFE9EDF1");
                    }
                }
              
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetInkPic Error: " + ex.ToString());
                // Any failure while reading or decoding is logged, and the page falls back to the
                // default background.
                InkCanvasPicGrid.Background = MainWindow._instance.GetBkSetNew(bk);
            }

        }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex
        {
            get
            {
                string index = Convert.ToString(numLabel.Content);
                if (string.IsNullOrWhiteSpace(index))
                {
                    return -1;
                }
                else
                {
                    try
                    {
                        // The label shows a one-based number, so "3" gives index 2. "0" is clamped
                        // to 0. Text that is not a number or is outside Int16 range throws and
                        // gives -1.
                        int i = Convert.ToInt16(index);
                        i = i - 1;
                        if (i < 0)
                        {
                            i = 0;
                        }
                        return i;
                    }
                    catch (Exception ee)
                    {
                        ee.ToString();
                        return -1;
                    }
                }
            }
        }

    }
}
