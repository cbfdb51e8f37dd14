/*
 * Shows one shared window offering two choices, raising openNew or openLast when the matching
 * element is touched. GetInstance creates the window on demand and keeps handing back the same one
 * until CloseDialog or the Closed event clears _instance. While loaded, a 500 ms timer keeps
 * pulling the window to the front.
 */
namespace JalteLor.ToastXaml
{
    using System;
    using System.Windows;

    /// <summary>
    /// RecoverWBDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RecoverWBDialog : Window
    {
        /// <summary>
        /// Cleared on every close path, so a closed window is never handed out again.
        /// </summary>
        private static RecoverWBDialog _instance = null;
        public delegate void OPENNEW();
        public event OPENNEW openNew;
        public delegate void OPENLAST();
        public event OPENLAST openLast;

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

        /// <summary>
        /// 判断对话框是否存在
        /// </summary>
        public static bool Exist()
        {
            if (_instance == null)
                return false;
            else
                return true;
        }
      
        // 关闭对话框
        public void CloseDialog()
        {
            // Close also raises Window_Closed, which stops the timer and clears _instance as well.
            if (_instance != null)
            {
                Close();
                _instance = null;
            }
        }

        // 打开新白板
        private void OpenNew_Click(object sender, System.Windows.Input.TouchEventArgs e)
        {
            openNew();
        }

        // 打开上次的白板
        private void OpenLast_Click(object sender, System.Windows.Input.TouchEventArgs e)
        {
            openLast();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Runs every 500 ms, so the window regains the front even if another window takes focus.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            Activate();
            Topmost = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
            _instance = null;
        }
    }

}
