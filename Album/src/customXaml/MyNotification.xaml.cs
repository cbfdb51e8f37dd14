/*
 * Shows a transient message window that closes itself two seconds after being shown. One instance
 * is shared through getInstence until the timer tick clears myNot, after which the next call
 * creates a new window. Each show overload sets the owner and content, then calls showWindow,
 * which shows the window and starts the timer. MyTimerTick stops and drops the timer, closes the
 * window and raises AfterShow once. Because the instance is reused, visibility, image and size
 * changes made by one overload remain until SetDefaultSettings or a later overload changes them.
 */
using Album.util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace Album.customXaml
{
    /// <summary>
    /// MyNotification.xaml 的交互逻辑
    /// </summary>
    public partial class MyNotification : Window
    {
        /// <summary>
        /// Raised once after the timer closes the window, with a null sender and null arguments,
        /// then cleared so its handlers do not fire again.
        /// </summary>
        public event EventHandler AfterShow;

        private static MyNotification myNot = null;

        /// <summary>
        /// Set to null on the first tick, so showWindow never starts it again for the same
        /// instance.
        /// </summary>
        private DispatcherTimer _myTimer = new DispatcherTimer();

        public static MyNotification getInstence()
        {
            if (myNot == null)
            {
                myNot = new MyNotification();
            }
            return myNot;
        }

        private MyNotification()
        {
            InitializeComponent();
            // CenterOwner positions the window over the Owner, which every show method assigns
            // before showing.
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            _myTimer.Tick += new EventHandler(MyTimerTick);
            _myTimer.Interval = new TimeSpan(0, 0, 0, 2);
        }

        //重置Window的所有属性为defult 值
        public void SetDefaultSettings()
        {
            //默认背景是白色
            Bor.Background = System.Windows.Media.Brushes.White;
            Bor.CornerRadius = new CornerRadius(6);
            //默认字号
            this.content.FontSize = 28;
            //默认字体颜色是黑色
            this.content.Foreground = System.Windows.Media.Brushes.Black;
            // Restores the icon and text visibility that ShowMessage hides; the image, the
            // InnerGrid size and the text alignment and margin are not reset.
            this.icon.Visibility = Visibility.Visible;
            this.content.Visibility = Visibility.Visible;
        }

        public void showMessage(String showText, Window ownerWindow)
        {
            this.Owner = ownerWindow;
            this.content.Text = showText;
            this.showWindow();
        }

        public void showMessage(String showText, String img, Window ownerWindow)
        {
            this.Owner = ownerWindow;
            this.content.Text = showText;
            this.image.Source = new BitmapImage(new Uri(img, UriKind.RelativeOrAbsolute));
            this.showWindow();
        }

        public void showMessage(String showText, Boolean showImg, Window ownerWindow)
        {
            this.Owner = ownerWindow;
            this.content.Text = showText;
            this.content.HorizontalAlignment = HorizontalAlignment.Center;
            this.content.Margin = new Thickness(0, 0, 0, 0);
            // Collapsing the image frees its space so that the centred, margin-free text sits
            // alone.
            this.image.Visibility = Visibility.Collapsed;
            this.showWindow();
        }

        public void showMessage(double Width, double Height, String showText, Boolean showImg, Window ownerWindow)
        {
            this.Owner = ownerWindow;
            this.content.Text = showText;
            this.content.HorizontalAlignment = HorizontalAlignment.Center;
            this.content.Margin = new Thickness(0, 0, 0, 0);
            this.image.Visibility = Visibility.Collapsed;
            this.showWindow();
        }

        public void ShowMessage(float width, float height, String ImagePath, Window ownerWindow)
        {

            this.Owner = ownerWindow;
            this.icon.Visibility = Visibility.Hidden;
            this.content.Visibility = Visibility.Hidden;
            this.InnerGrid.Width = width;
            this.InnerGrid.Height = height;


            if (ImagePath != "")
                this.Bor.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + ImagePath, UriKind.RelativeOrAbsolute))) { Stretch = System.Windows.Media.Stretch.Uniform };
            this.showWindow();
        }

        public void showErrorMessage(String showText, Window ownerWindow)
        {
            try
            {
                this.Owner = ownerWindow;
                this.content.Text = showText;
                // Defaults are applied after the text is set, so an error message shows the icon
                // and text on a white, rounded border even after ShowMessage has hidden them.
                this.SetDefaultSettings();
                this.showWindow();
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("showErrorMessage Error", e);
            }
        }

        private void showWindow()
        {
            try
            {
                this.Show();
                if (this._myTimer != null)
                {
                    this._myTimer.Start();
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("showErrorMessage Error", e);
            }
        }

        private void MyTimerTick(object sender, EventArgs e)
        {
            if (_myTimer != null)
            {
                _myTimer.Stop();
                _myTimer = null;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate)new Action(()
                =>
                {
                    // Clearing myNot makes the next getInstence build a new window, since a closed
                    // WPF Window cannot be shown again.
                    if (myNot != null)
                    {
                        myNot = null;
                    }
                    this.Close();
                    if (AfterShow != null)
                    {
                        AfterShow(null, null);
                        AfterShow = null;
                    }
                }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }
    }
}
