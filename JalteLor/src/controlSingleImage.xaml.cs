/*
 * Shows one image entry whose button click raises an add or remove event, chosen by the selection
 * flag, and also detects double clicks. It holds the entry's name, file path and bitmap for
 * whoever hosts it. Handlers receive the control and its file path.
 */
using Microsoft.Surface.Presentation.Controls;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JalteLor
{
    /// <summary>
    /// controlSingleImage.xaml 的交互逻辑
    /// </summary>
    public partial class ControlSingleImage : UserControl
    {
        public event addImg imageAddClick;
        public event removeImg imageRemoveClick;
        public event insertImg imageDoubleClick;
        public delegate void addImg(ControlSingleImage ic, string imgPath);
        public delegate void removeImg(ControlSingleImage ic, string imgPath);
        public delegate void insertImg(ControlSingleImage ic, string imgPath);
        public ControlSingleImage()
        {
            InitializeComponent();
        }
        private string name;
        private string filePath;
        private BitmapImage bmp;
        public string Name
        {
            set
            {
                name = value;
            }
            get
            {
                return name;
            }
        }
        public string FilePath
        {
            set
            {
                filePath = value;
            }
            get
            {
                return filePath;
            }
        }
        /// <summary>
        /// The click handler reads this but never changes it, so handlers must update it to switch
        /// between add and remove.
        /// </summary>
        private Boolean isSelect = false;
        public Boolean IsSelect
        {
            set
            {
                isSelect = value;
            }
            get
            {
                return isSelect;
            }
        }
        public BitmapImage Bmp
        {
            set
            {
                bmp = value;
            }
            get
            {
                return bmp;
            }
        }

        /// <summary>
        /// Counts clicks still inside the 300 ms window; an even count means a double click.
        /// </summary>
        private int i = 0;

        private void SurfaceButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.isSelect)
            {
                imageRemoveClick(this, filePath);
            }
            else
            {
                imageAddClick(this, filePath);
            }
            i++;
            // Each click starts its own 300 ms timer; if it ticks before the next click, the count
            // returns to 0, so that next click counts as a first click.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (object s, EventArgs e1) =>
            {
                timer.IsEnabled = false;
                i = 0;
            };
            timer.IsEnabled = true;
            // Example: click one sets i to 1 and stays silent; click two within 300 ms sets i to
            // 2, resets it and raises the double-click event after the add or remove event.
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                i = 0;
                this.imageDoubleClick(this, filePath);
            }
        }
    }
}
