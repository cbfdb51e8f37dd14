/*
 * A toast window that shows a message, sometimes with an image, and hides itself two seconds after
 * the most recent show. Callers mostly use the shared instance from getInstence. Every show
 * restarts a single DispatcherTimer; when it ticks, the window hides, the shared instance is
 * closed, and the static reference is cleared, so the next getInstence builds a new window. Keys
 * pressed on the toast are passed on through key_down.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// MyNotification.xaml 的交互逻辑
    /// </summary>
    public partial class MyNotification : Window
    {

        public static MyNotification myNot = null;
        public static MyNotification getInstence()
        {
            if (myNot == null)
            {
                myNot = new MyNotification();
            }

            return myNot;
        }

        /// <summary>
        /// Null until the first show and again after each tick, so showWindow knows whether to
        /// create the timer or restart it.
        /// </summary>
        private DispatcherTimer _myTimer;

        /// <summary>
        /// Keys pressed while the toast has the focus, handed on to the window that showed it.
        /// </summary>
        public delegate void KEY_DOWN(KeyEventArgs e);
        public event KEY_DOWN key_down;

        public MyNotification()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.KeyDown += (sender, e) =>
            {
                if (key_down != null)
                {
                    key_down(e);
                }
            };
        }

        /// <summary>
        /// Text only, without taking the focus.
        /// </summary>
        public void showMessage(string showText)
        {
            showMessage(showText, false, false);
        }

        /// <summary>
        /// Text with or without the image; activate lets the toast take the keyboard focus, whose
        /// keys then reach key_down (the page number toast while paging with the keys).
        /// </summary>
        public void showMessage(string showText, bool showImg, bool activate)
        {
            // ShowActivated has to be set before showWindow makes the window visible, or it would
            // not govern this showing.
            this.ShowActivated = activate;
            showWindow();
            this.content.Text = showText;
            // Hidden keeps the image's space, so the text layout stays the same with or without
            // the image.
            this.image.Visibility = showImg ? Visibility.Visible : Visibility.Hidden;
        }

        public void showMessage(string showText, Window mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
        }

        public void showMessage(string showText, string img, MainWindow mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
            // The path may be relative or absolute; a string that is not a valid URI throws here,
            // after the window is already visible.
            this.image.Source = new BitmapImage(new Uri(img, UriKind.RelativeOrAbsolute));
        }
        
        public void showMessage(string showText, bool showImg, Window mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
            // These alignment and margin changes stay on this instance and carry over to later
            // messages shown through it.
            this.content.HorizontalAlignment = HorizontalAlignment.Center;
            this.content.Margin = new Thickness(0,0,0,0);
            this.image.Visibility = Visibility.Hidden;
        }

        public void showErrorMessage(string showText, Window mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
            // The error icon comes from the embedded resources and is converted to a BitmapImage
            // for WPF.
            this.image.Source = ImageConvert.BitmapToBitmapImage(Properties.Resources.error);
        }

        private void showWindow()
        {
            this.Visibility = Visibility.Visible;
            // The first show creates the timer, and later shows restart it, so the toast stays up
            // two seconds after the last message; shows at 0 s and 1.5 s hide it at 3.5 s.
            if (_myTimer == null)
            {
                _myTimer = new DispatcherTimer();
                _myTimer.Tick += MyTimerTick;
                _myTimer.Interval = new System.TimeSpan(0, 0, 0, 2);
                _myTimer.Start();
            }
            else
            {
                _myTimer.Stop();
                _myTimer.Start();

            }
        }

        public void hiddenWindow()
        {
            // Only hides; the timer keeps running, so its tick still closes the shared instance
            // afterwards.
            this.Visibility = Visibility.Hidden;
        }

        private void MyTimerTick(object sender, System.EventArgs e)
        {
            if (_myTimer != null)
            {
                _myTimer.Stop();
                _myTimer = null;
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal,
               new Action(() =>
               {
                   this.Visibility = Visibility.Hidden;

                   // Only the shared instance is closed; any other instance is just hidden and can
                   // be shown again, while myNot is cleared in every case.
                   if (myNot == this)
                   {
                       this.Close();
                   }

                   if (myNot != null)
                   {
                       myNot = null;
                   }
               }));
        }

    }
}
