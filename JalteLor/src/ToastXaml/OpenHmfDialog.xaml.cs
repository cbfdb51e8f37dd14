/*
 * Keeps one three-button prompt open at a time; its buttons and the grid raise the sure, nosave
 * and cancle events for the caller to handle. Once the window has loaded, a 500 ms timer
 * re-activates it and keeps it topmost. CloseDialog or any other close stops the timer and clears
 * the instance, so the next GetInstance builds a new dialog.
 */
using Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// OpenHmfDialog 的交互逻辑
    /// </summary>
    public partial class OpenHmfDialog : Window
    {

        public delegate void SURE();

        public event SURE sure;
        public delegate void NOSAVECLICK();

        public event NOSAVECLICK nosave;
        public delegate void CANCLECLICK();

        public event CANCLECLICK cancle;

        private static OpenHmfDialog _instance = null;

        /// <summary>
        /// The text is applied only when a dialog is created; if one is already open, it is
        /// returned with its current text.
        /// </summary>
        public static OpenHmfDialog GetInstance(string s)
        {
            if (_instance == null)
            {
                _instance = new OpenHmfDialog(s);
            }
            return _instance;
        }

        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so timer_Tick can touch the window directly.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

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
            if (null == _instance)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Does nothing after the instance has been cleared. A close that throws is logged, and
        /// _instance then stays set.
        /// </summary>
        public void CloseDialog()
        {
            if (null != _instance)
            {
                try
                {
                    timer.Stop();
                    this.Close();
                    _instance = null;
                }
                catch (Exception es)
                {
                    GlobalConst.SAGER_REC_LOG("OpenHmfDialog关闭异常:" + es.ToString(), GlobalConst.DebugLevelType.Production);
                }
            }
        }

        /// <summary>
        /// Each click raises its event directly; what happens next, including closing, is up to the
        /// subscriber.
        /// </summary>
        private void cancle_Click(object sender, MouseButtonEventArgs e)
        {
            cancle();
        }
        private void sure_Click(object sender, MouseButtonEventArgs e)
        {
            sure();
        }
        private void nosave_Click(object sender, MouseButtonEventArgs e)
        {
            nosave();
        }

        /// <summary>
        /// Every 500 ms tick re-activates the window and keeps it above other windows until it is
        /// closed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 设置间隔为500毫秒
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(timer_Tick);
            // 开始计时
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // 激活窗体并将其置于最前   
            this.Activate();
            this.Topmost = true;
        }

        /// <summary>
        /// Also runs when the window is closed without CloseDialog, so a later GetInstance builds a
        /// new dialog.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
            _instance = null;
        }

        /// <summary>
        /// A mouse-up on this grid raises nosave, the same as the no-save button.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            nosave();
        }

    }
}
