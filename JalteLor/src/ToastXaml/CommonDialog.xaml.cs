/*
 * Provides one shared confirmation window with a message and two clickable captions. GetInstance
 * builds it on the first call and returns that same window on later calls until it is closed. The
 * button handlers only raise the sure or cancle events, so closing the dialog is left to the
 * subscribers, which can call CloseDialog. Both CloseDialog and Window_Closed clear the static
 * instance, so the next GetInstance call builds a new window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.FileIO;
using System.Windows.Automation;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// Interaction logic for CommonDialog.xaml
    /// </summary>
    public partial class CommonDialog : Window
    {

        public delegate void CANCLECLICK();

        public delegate void SURE();


        public event SURE sure;

        public event CANCLECLICK cancle;

        private static CommonDialog _instance = null;

        /// <summary>
        /// Arguments only matter when no window exists: GetInstance("A") followed by
        /// GetInstance("B") returns the window still showing A.
        /// </summary>
        public static CommonDialog GetInstance(string s,string btn1 ="",string btn2 = "")
        {
            if (_instance == null)
            {
                // If only one caption is given, the three-argument constructor is used and the
                // other caption is set to an empty string.
                if(btn1== "" && btn2 == "")
                    _instance = new CommonDialog(s);
                else
                    _instance = new CommonDialog(s, btn1, btn2);
            }
            return _instance;
        }

        private CommonDialog(string s)
        {
            InitializeComponent();
            this.conmmonName.Text = s;
        }


        private CommonDialog(string s,string btn1,string btn2)
        {
            InitializeComponent();
            this.conmmonName.Text = s;
            this.cancel.Text = btn1;
            this.ok.Text = btn2;
        }

        public static bool Exist()
        {
            if (null == _instance)
                return false;

            return true;
        }

        /// <summary>
        /// Closes this window only while an instance is registered, then clears the shared field so
        /// Exist returns false.
        /// </summary>
        public void CloseDialog()
        {
            if (null != _instance)
            {
                this.Close();
                _instance = null;
            }
        }

        private void cancle_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            cancle?.Invoke();

        }

        private void sure_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            sure?.Invoke();
        }

        /// <summary>
        /// The mouse-up handler raises the same sure event as sure_Click.
        /// </summary>
        private void sure_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            sure?.Invoke();
        }

        private void cancle_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            cancle?.Invoke();
        }

        /// <summary>
        /// Clears the shared instance however the window is closed, so a later GetInstance call
        /// does not return a closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _instance = null;
        }
    }
}
