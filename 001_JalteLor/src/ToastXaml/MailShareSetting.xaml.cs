/*
 * A settings window that saves the mail address, password, send server and port through
 * ConfigHelper and copies the address into the MailShare window. One instance is reached through
 * GetInstance, and the static reference is dropped on close so that the next call builds a new
 * window.
 */
using System;
using System.Windows.Input;
using Common;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// MailShareSetting.xaml 的交互逻辑
    /// </summary>
    public partial class MailShareSetting : System.Windows.Window
    {

        public delegate void OPREATEFINISH(string msg, bool result);

        public static MailShareSetting _instance = null;

        public MailShareSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This creates the window lazily. Because _instance is cleared on close and a closed WPF
        /// window cannot be shown again, a call after closing returns a fresh window.
        /// </summary>
        public static MailShareSetting GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MailShareSetting();
            }
            return _instance;
        }


        private void save_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string address = this.mailAddressTb.Text.Trim();
            string password = this.mailPasswordTb.Password.Trim();
            string server = this.mailServerTb.Text.Trim();
            string port = this.mailPortTb.Text.Trim();
            ConfigHelper.SaveAppSetting("MailAddress", address);
            ConfigHelper.SaveAppSetting("MailPassword", password);
            ConfigHelper.SaveAppSetting("MailSendServer", server);
            ConfigHelper.SaveAppSetting("Port", port);
            string text = mailAddressTb.Text.ToString();
            if (!string.IsNullOrWhiteSpace(text))
            {
                MailShare ss = MailShare.getInstence(null);
                ss.sendPersonTb.Text = mailAddressTb.Text.ToString();
                ss.MailAddress = mailAddressTb.Text.ToString();
            }
            this.Close();
        }

        // The window is closed; remove singleton access.
        private void Window_Closed(object sender, EventArgs e)
        {
            _instance = null;
            this.Close();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _instance = null;
            this.Close();
        }
    }
}
