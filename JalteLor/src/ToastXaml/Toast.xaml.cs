/*
 * Shows a short message in one shared window centred on its owner, then hides it after two
 * seconds. getInstence creates the instance under a lock, and showMessage sets the owner and text
 * and starts a timer. The timer tick hides and closes the window and clears the shared reference,
 * so the next getInstence call builds a fresh one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// Toast.xaml 的交互逻辑
    /// </summary>
    public partial class Toast : Window
    {
        private DispatcherTimer _myTimer;
        public static Toast myNot = null;        
        private static readonly object locker = new object();
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads from both creating one.
        /// </summary>
        public static Toast getInstence()
        {
            if (myNot == null)
            {
                lock (locker)
                {
                    if (myNot == null)
                    {
                        myNot = new Toast();
                    }
                }
               
            }
            return myNot;
        }
        public delegate void KEY_DOWN(KeyEventArgs e);
        public event KEY_DOWN key_down;
        /// <summary>
        /// Passes key presses on to whoever subscribed to key_down.
        /// </summary>
        private void MyNot_KeyDown(object sender, KeyEventArgs e)
        {
            key_down(e);
        }
        public Toast()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }
        public void showMessage(string showText, System.Windows.Window mainWindow)
        {
            Owner = mainWindow;
            Content_TB.Text = showText;
            showWindow();
        }
        private void showWindow()
        {      
            Visibility = System.Windows.Visibility.Visible;    
            // A new message while the timer runs replaces the timer, so the two-second countdown
            // starts over.
            if (_myTimer != null && _myTimer.IsEnabled)
            {
                _myTimer.Stop();
                _myTimer = null;
            }
            _myTimer = new System.Windows.Threading.DispatcherTimer();
            _myTimer.Tick += new EventHandler(MyTimerTick);
            _myTimer.Interval = new TimeSpan(0, 0, 0, 2);
            _myTimer.Start();
        }
        private void MyTimerTick(object sender, EventArgs e)
        {                
            if (_myTimer != null)
            {
                _myTimer.Stop();
                _myTimer = null;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               this.Visibility = System.Windows.Visibility.Hidden;
                               // Closes only if this window is still the shared instance; the
                               // shared reference is cleared either way.
                               if (myNot == this)
                               {
                                   this.Close();
                               }
                               if (myNot != null)
                               {
                                   myNot = null;
                               }
                           }
                       ));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
           
        }
    }
}
