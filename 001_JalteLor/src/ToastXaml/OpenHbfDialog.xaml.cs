/*
 * Implements a single-instance dialog that shows a caption and reports which of three choices the
 * user picked through the sure, nosave and cancle events. Each choice has both a touch handler and
 * a mouse-up handler, and both raise the same event. Once the window loads, a half-second timer
 * keeps re-activating it and marking it Topmost. Closing through CloseDialog or any other route
 * stops that timer and clears the static instance, so GetInstance can create a new dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace JalteLor.ToastXaml
{
    /// <summary>
    /// OpenHbfDialog.xaml 的交互逻辑
    /// </summary>
    public partial class OpenHmfDialog
    {
        private static OpenHmfDialog _instance = null;
        public event SURE sure;    
        public event NOSAVECLICK nosave;
        public event CANCLECLICK cancle;
        DispatcherTimer timer = new DispatcherTimer();
        public delegate void SURE();  
        public delegate void NOSAVECLICK();
        public delegate void CANCLECLICK();
        /// <summary>
        /// The caption is used only when a new dialog is created; while one exists, s is ignored
        /// and the existing dialog is returned.
        /// </summary>
        public static OpenHmfDialog GetInstance(String s)
        {
            if (_instance == null)
                _instance = new OpenHmfDialog(s);
            return _instance;
        }
        private OpenHmfDialog(string s)
        {
            InitializeComponent();
            conmmonName.Text = s;
        }
        private OpenHmfDialog(string s, string btn1, string btn2)
        {
            InitializeComponent();
            conmmonName.Text = s;
        }

        public static bool Exist()
        {
            if (_instance == null) return false;
            return true;
        }

        public void CloseDialog()
        {
            if (_instance != null)
            {
                timer.Stop();
                Close();
                _instance = null;
            }     
        }

        private void cancle_Click(object sender, TouchEventArgs e)
        {
            cancle();
        }
        private void sure_Click(object sender, TouchEventArgs e)
        {
            sure();
        }
        private void nosave_Click(object sender, TouchEventArgs e)
        {
            nosave();
        }
        private void sure_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            sure();
        }
        private void nosave_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            nosave();
        }
        private void cancle_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            cancle();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Runs every 500 ms for the dialog's lifetime, bringing it back to the front on each tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.Activate();
            Topmost = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
            _instance = null;
        }

    }
}
