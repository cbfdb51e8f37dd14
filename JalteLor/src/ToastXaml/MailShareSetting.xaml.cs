/*
 * A WPF window for mail-sending settings. On save, it writes the trimmed address, password, server
 * and port into matching "add" entries of JalteLor.exe.config beside the executable, and copies
 * the password, server and port onto the MainWindow instance. A non-blank address is also passed
 * to MailShare's sender box and to MainWindow. GetInstance shares one window, and closing clears
 * that shared reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// MailShareSetting.xaml 的交互逻辑
    /// </summary>
    public partial class MailShareSetting : Window
    {
        public MailShareSetting()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Subscribers get a message and a success flag; the save handler raises opreateFinish with
        /// false when the config file cannot be loaded, edited or saved.
        /// </summary>
        public delegate void OPREATEFINISH(String msg, Boolean result);
        public event OPREATEFINISH opreateFinish;
        public static MailShareSetting _instance = null;
        /// <summary>
        /// A new window is built only while _instance is null; the close handlers reset it so a
        /// closed window is not handed out again.
        /// </summary>
        public static MailShareSetting GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MailShareSetting();
            }
            return _instance;
        }
        //配置邮箱
        private void save_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Trimming here keeps surrounding spaces out of both the config file and MainWindow.
            string mailAddress = mailAddressTb.Text.Trim();
            string mailPassword = mailPasswordTb.Password.Trim();
            string mailServer = mailServerTb.Text.Trim();
            string mailPort = mailPortTb.Text.Trim();
            //更改app.config
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                string path = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                xmlDoc.Load(path);
                // Every add element in the document is scanned, and only those whose key is one of
                // four names have their value attribute overwritten; missing keys are not created.
                XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName("add");
                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    XmlAttribute xa = xmlNodeList[i].Attributes["key"];
                    if (xa.Value.Equals("MailAddress"))
                    {
                        xa = xmlNodeList[i].Attributes["value"];
                        xa.Value = mailAddress;
                    }
                    else if (xa.Value.Equals("MailPassword"))
                    {
                        xa = xmlNodeList[i].Attributes["value"];
                        xa.Value = mailPassword;
                        MainWindow.GetInstance().mailPassword = mailPassword;
                    }
                    else if (xa.Value.Equals("MailSendServer"))
                    {
                        xa = xmlNodeList[i].Attributes["value"];
                        xa.Value = mailServer;
                        MainWindow.GetInstance().mailSendServer = mailServer;
                    }
                    else if (xa.Value.Equals("Port"))
                    {
                        xa = xmlNodeList[i].Attributes["value"];
                        xa.Value = mailPort;
                        MainWindow.GetInstance().port = mailPort;
                    }

                }
                // The file is saved once after the loop, so the disk copy changes only if every
                // match was written.
                xmlDoc.Save(path);
            }
            catch
            {
                opreateFinish("配置文件解析错误", false);
            }
            // This runs whether or not the config write succeeded, and it reads the untrimmed text
            // box.
            if (!string.IsNullOrWhiteSpace(mailAddressTb.Text.ToString()))
            {
                MailShare mailShare = MailShare.getInstence();
                mailShare.sendPersonTb.Text = mailAddressTb.Text.ToString();
                MainWindow.GetInstance().mailAddress = mailAddressTb.Text.ToString();
            }
            this.Close(); 
        }
        //关闭窗口
        private void Window_Closed(object sender, EventArgs e)
        {
            // Every way of closing reaches this handler, so the next GetInstance call builds a
            // fresh window.
            _instance = null;
            this.Close();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MailShareSetting._instance = null;
            this.Close();
        }
        private void mailAddressTb_GotFocus(object sender, RoutedEventArgs e)
        {
            showTabTip();
        }
        private void mailPasswordTb_GotFocus(object sender, RoutedEventArgs e)
        {
            showTabTip();
        }
        private void mailServerTb_GotFocus(object sender, RoutedEventArgs e)
        {
            showTabTip();
        }
        private void mailPortTb_GotFocus(object sender, RoutedEventArgs e)
        {
            showTabTip();
        }
        private void showTabTip()
        {
        }

        /// <summary>
        /// Cancel writes nothing; Window_Closed then clears the shared instance.
        /// </summary>
        private void cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
