/*
 * A thumbnail control that flips its selected state on every click and reports each change as an
 * add or remove event carrying its file path, while swapping the two indicator images. It also
 * counts clicks, so a second click that lands before the first click's 300 ms timer ticks raises
 * imageDoubleClick as well.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JalteLor
{
    /// <summary>
    /// ImgControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImgControl : UserControl
    {
        /// <summary>
        /// The three delegates share one shape: the control that was clicked and the image file
        /// path it holds.
        /// </summary>
        public delegate void addImg(ImgControl ic,string imgPath);
        public delegate void insertImg(ImgControl ic, string imgPath);
        public delegate void removeImg(ImgControl ic, string imgPath);

        public event addImg imageAddClick;
        public event removeImg imageRemoveClick;
        public event insertImg imageDoubleClick;

        private string name;
        private bool isSelect = false;
        private string filePath;
        private BitmapImage bmp;
        private int i = 0;

        /// <summary>
        /// This hides FrameworkElement.Name, so the value lives only in the field and is not the
        /// element's WPF name.
        /// </summary>
        public string Name 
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
        public string FilePath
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
        /// <summary>
        /// Setting IsSelect directly changes only the flag; the indicator images are switched only
        /// by the click handler.
        /// </summary>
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

        private void SurfaceButton_Click(object sender, RoutedEventArgs e)
        {
            if (isSelect)
            {
                this.isSelect = false;
                this.imageRemoveClick(this, this.filePath);
                this.imageSelect.Visibility = Visibility.Visible;
                this.imageSelectOk.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.isSelect = true;
                this.imageAddClick(this, this.filePath);
                this.imageSelect.Visibility = Visibility.Collapsed;
                this.imageSelectOk.Visibility = Visibility.Visible;
            }
            // i counts clicks since the last reset; each click starts its own timer, and when that
            // timer ticks i goes back to zero.
            i++;
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new System.TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += delegate
            {
                timer.IsEnabled = false;
                this.i = 0;
            };
            timer.IsEnabled = true;
            // Example: a click at 0 ms sets i=1, and a click at 200 ms sets i=2, which is even, so
            // imageDoubleClick fires. If the second click comes at 400 ms, the first timer has
            // already reset i, so i=1 and nothing fires. Both clicks have still flipped the
            // selection, so it ends where it started.
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                i = 0;
                //调用插入图片方法
                this.imageDoubleClick(this, this.filePath);
            }

        }

    }
}
