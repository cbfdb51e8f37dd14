/*
 * Shows a short-lived toast window with a text message and, in some variants, an image, reusing
 * one static instance handed out by getInstence. Each showMessage variant makes the window
 * visible, attaches it to an owner window and fills in the text, and the first show starts a
 * two-second DispatcherTimer. When that timer fires, the window is collapsed and closed and the
 * static reference is cleared, so the next getInstence call builds a fresh window.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// Interaction logic for MyNotification.xaml
    /// </summary>
    public partial class MyNotification
    {
        /// <summary>
        /// Cached window returned by getInstence; MyTimerTick clears it when the toast closes.
        /// </summary>
        private static MyNotification myNot = null;

        public static MyNotification getInstence()
        {
  

            if (myNot == null)
            {
                myNot = new MyNotification();
            }
            return myNot;
        }

        public MyNotification()
        {
            InitializeComponent();
            // Centers the toast over the Owner window that each showMessage variant assigns.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public void showMessage(string showText, Window mainWindow)
        {

            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
        }

        public void showMessage(string showText,string img, MainWindow mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
            // img may be an absolute URI or one relative to the application.
            this.image.Source = new BitmapImage(new System.Uri(img, System.UriKind.RelativeOrAbsolute));
        }

        public void showMessage(string showText, bool showImg, Window mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;

            // With the image collapsed, the text is centered and its margin removed so it takes
            // the image's place.
            this.content.HorizontalAlignment = HorizontalAlignment.Center;
            this.content.Margin = new Thickness(0,0,0,0);
            this.image.Visibility = Visibility.Collapsed;
        }

        public void showErrorMessage(string showText, Window mainWindow)
        {
            showWindow();
            this.Owner = mainWindow;
            this.content.Text = showText;
            this.image.Source = ImageConvert.BitmapToBitmapImage(Properties.Resources.error);
        }

        private void showWindow()
        {
            this.Visibility = Visibility.Visible;

            // Only the first show starts a timer; showing again before it fires does not restart
            // it, so the window closes two seconds after the first show.
            if (_myTimer == null)
            {
                this._myTimer = new DispatcherTimer();
                this._myTimer.Tick += (this.MyTimerTick);
                this._myTimer.Interval = new System.TimeSpan(0, 0, 0, 2);
                this._myTimer.Start();
            }
        }

        private DispatcherTimer _myTimer;

        private void MyTimerTick(object sender, System.EventArgs e)
        {
            if (_myTimer != null)
            {
                _myTimer.Stop();
                _myTimer = null;
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                this.Visibility = Visibility.Collapsed;
                if(myNot!=null) myNot = null;
                this.Close();

            }));
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {

        }
    }
}
