/*
 * A dialog whose two buttons raise the openNew and openLast events. Its constructor is private, so
 * GetInstance is the only way to create it, and the static reference is cleared when it closes.
 */
using JalteLor.WhiteBoard;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// RecoverWBDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RecoverWBDialog : Window
    {
        public delegate void OPENNEW();
        public delegate void OPENLAST();
        public event OPENNEW openNew;
        public event OPENLAST openLast;
        // Store the singleton.
        private static RecoverWBDialog _instance = null;
        public static RecoverWBDialog GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RecoverWBDialog();
            }
            return _instance;
        }

        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        private RecoverWBDialog()
        {
            InitializeComponent();
        }

        public static bool Exist()
        {
            if (_instance == null)
                return false;
            return true;
        }

        /// <summary>
        /// Close raises Window_Closed, which also stops the timer and clears _instance. The null
        /// check makes a second call do nothing.
        /// </summary>
        public void CloseDialog()
        {
            if(_instance!=null)
            {
                this.Close();
                _instance = null;
            }
        }
        private void OpenNew_Click(object sender, MouseButtonEventArgs e)
        {
            // The dialog stays open after raising the event. It closes only through CloseDialog or
            // its own close.
            openNew();
        }

        private void OpenLast_Click(object sender, MouseButtonEventArgs e)
        {
            openLast();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// The timer is started on load and fires every 500 ms. Re-activating and setting Topmost
        /// on each tick keeps the dialog in front of other windows until Window_Closed stops the
        /// timer.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.Activate();
            this.Topmost = true;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            timer.Stop();
            _instance = null;
        }
    }
}
