/*
 * Runs a singleton mail-sharing window that sends the file whose path was passed to showMs as an
 * attachment over SMTP. showMs fills in the form and shows the window. Clicking send runs
 * SendMail, which validates the form, starts the spinner, and hands off to SendMailMethod.
 * SendMailMethod probes the server and sends on background threads, then returns to the UI thread
 * through onResult on success or onFail on any exception. Window_Closed clears the static
 * instance, so the next getInstence builds a new window. Touch handlers close the window on a tap
 * on the backdrop, except during five-finger gestures.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.Net.Mail;
using System.Threading;
using System.Net;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// MailShare.xaml 的交互逻辑
    /// </summary>
    public partial class MailShare : Window
    {
        /// <summary>
        /// Number of PreviewTouchDown events since the last PreviewTouchUp; it is reset to 0 on
        /// each touch-up.
        /// </summary>
        private int figurecount = 0;
        /// <summary>
        /// Set in Grid_PreviewTouchUp and read by Grid_TouchUp, which runs after it for the same
        /// touch, to stop a gesture touch from closing the window.
        /// </summary>
        private bool isFiveFingerOper = false;
        /// <summary>
        /// Armed while the subject is 26 characters or fewer, so the over-length warning shows once
        /// each time the limit is crossed.
        /// </summary>
        bool isLonger = true;
        public delegate void OPREATEFINISH(string msg,bool result);
        /// <summary>
        /// Raised by onResult with the success text and true once the mail has been sent.
        /// </summary>
        public event OPREATEFINISH opreateFinish;
        /// <summary>
        /// Attachment path from showMs; SendMailMethod reads it when it builds the message, so
        /// showMs must run before sending.
        /// </summary>
        private string uploadPDFPath;
        /// <summary>
        /// Spinner animation created by Rotate; it stays null until the first send attempt.
        /// </summary>
        Storyboard storyboard;


        /// <summary>
        /// The single open window, or null once Window_Closed has run.
        /// </summary>
        private static MailShare ms;
        private IMailShareCallback callback;

        /// <summary>
        /// While a window exists, cb is ignored and the existing window keeps the callback it was
        /// created with. The settings window asks without one for the open window.
        /// </summary>
        public static MailShare getInstence(IMailShareCallback cb = null)
        {
            // Creates a window only when none is open; after a close, the next call builds a new
            // one.
            if (ms == null)
            {
                ms = new MailShare(cb);
            }
            return ms;
        }


        public static bool Exist()
        {
            if (null == ms)
                return false;
            else
                return true;
        }

        public MailShare(IMailShareCallback cb)
        {
            InitializeComponent();
            this.callback = cb;
        }


        /// <summary>
        /// Grows the layout to 780 high, shows the editor, and pre-fills the form. The sender comes
        /// from the stored mail address, and both subject and body come from boradName.
        /// </summary>
        public void showMs(String boradName, string uploadPDFPath)
        {
            this.uploadPDFPath = uploadPDFPath;
            allGrid.Height = 780;
            mailEdit.Visibility = Visibility.Visible;
            
            sendPersonTb.Text = MainWindow.GetInstance().mailAddress;
            themeTb.Text = boradName;
            mailContent.Text = boradName;
            this.Show();
        }


        private void settingGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Copies only the non-empty stored settings into the settings window, so an empty
            // stored value leaves that field as it was.
            MailShareSetting setting = MailShareSetting.GetInstance();
            if (!string.IsNullOrEmpty(MainWindow.GetInstance().mailAddress))
            {
                setting.mailAddressTb.Text = MainWindow.GetInstance().mailAddress;
            }
            if (!string.IsNullOrEmpty(MainWindow.GetInstance().mailPassword))
            {
                setting.mailPasswordTb.Password = MainWindow.GetInstance().mailPassword;
            }
            if (!string.IsNullOrEmpty(MainWindow.GetInstance().mailSendServer))
            {
                setting.mailServerTb.Text = MainWindow.GetInstance().mailSendServer;
            }
            if (!string.IsNullOrEmpty(MainWindow.GetInstance().port))
            {
                setting.mailPortTb.Text = MainWindow.GetInstance().port;
            }
            setting.Show();
        }

        private void sendGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SendMail();
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // storyboard is still null if no send was attempted, hence the check before stopping
            // the spinner.
            if (storyboard != null)
            {
                storyboard.Remove(loading);
            }
            if (ms != null)
            {
                ms = null;
            }

        }


        /// <summary>
        /// Checks run in this order: recipients not blank, each ';' or ',' entry against the
        /// pattern and through IsEmail, sender pattern, non-empty subject. The first failure shows a
        /// notification and returns before the spinner starts.
        /// </summary>
        public void SendMail()
        {
            string emailsTb = receivePersonTb.Text.ToString();
            if (string.IsNullOrWhiteSpace(emailsTb))
            {
                MyNotification.getInstence().showErrorMessage("收件人邮箱不能为空！", this);
                return;
            }
            else if (!Array.TrueForAll(emailsTb.Split(';', ','), a => Regex.IsMatch(a, @"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$")))
            {
                MyNotification.getInstence().showErrorMessage("收件人填写有误，请检查邮箱格式并用\",\"分割.", this);
                return;
            }
            string[] emails = emailsTb.Split(';', ',');
            foreach (string s in emails)
            {
                if (!IsEmail(s))
                {
                    MyNotification.getInstence().showErrorMessage("邮箱错误", this);
                    return;
                }
            }



            string sender = sendPersonTb.Text.ToString();
            if(!Regex.IsMatch(sender, @"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$"))
            {
                MyNotification.getInstence().showErrorMessage("发件人填写有误，请检查邮箱格式并用\",\"分割.", this);
                return;
            }
            string mailTopic = themeTb.Text.ToString();
            if (string.IsNullOrEmpty(mailTopic))
            {
                MyNotification.getInstence().showErrorMessage("邮件主题不能为空", this);
                return;
            }
            // From here on the form is locked: the spinner runs and both the close icon and the
            // backdrop are disabled until onResult closes the window or a dialog button calls
            // resetUI.
            loadShowView.Visibility = Visibility.Visible;
            Rotate();
            closeIv.IsEnabled = false;
            backGrid.IsEnabled = false;

            string content = mailContent.Text.ToString();

            MailShareSetting msSetting = MailShareSetting.GetInstance();

            DateTime now = DateTime.Now;

            string date = "";
            date += now.ToString("yyyy");
            date += now.ToString("MM");
            date += now.ToString("dd");

            // Only the sender address comes from the form; the password, server and port are the
            // values stored on MainWindow.
            SendMailMethod(sender, mailTopic, content, emails, MainWindow.GetInstance().mailPassword, MainWindow.GetInstance().mailSendServer, MainWindow.GetInstance().port);
        }

        private void SendMailTimeout()
        {
            // Polls once a second for up to 10 seconds and stops early if the window closes. If
            // the window is still open after that, it shows the failure dialog on the UI thread.
            new Thread(() =>
            {
                int count = 0;
                while (count < 10)
                {
                    if (Exist())
                    {
                        count++;
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        break;
                    }
                }
                if (Exist())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        onFail();
                    }));
                }
            }).Start();
        }

        // 发送邮件
        public void SendMailMethod(String sender, String mailTopic, String content, String[] addresses, String mailPassword, String mailSendServer, String port)
        {
            // Builds the client and message on a background STA thread, so the UI stays
            // responsive. An exception here, such as a non-numeric port, a missing attachment file
            // or a failed probe, goes to the outer catch and then to onFail.
            Thread mailThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {


                        SmtpClient smtpClient = new SmtpClient();
                        smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;//指定电子邮件发送方式
                        smtpClient.Host = mailSendServer; //指定SMTP服务器
                        smtpClient.Port = int.Parse(port);
                        smtpClient.UseDefaultCredentials = true;
                        smtpClient.Credentials = new System.Net.NetworkCredential(sender, mailPassword);//用户名和密码
                        // Send may block for up to 30 seconds before it throws.
                        smtpClient.Timeout = 30000;


                        #region 收发邮箱的填写

                        MailMessage mailMessage = new MailMessage();
                        mailMessage.From = new MailAddress(sender, sender);
                        foreach (string i in addresses)
                        {
                            // Recipients are filtered again with IsEmail, so an entry that fails
                            // is skipped here instead of stopping the send.
                            if (IsEmail(i))
                            {
                                mailMessage.To.Add(i);

                            }
                        }
                        mailMessage.Subject = mailTopic;//主题
                        mailMessage.SubjectEncoding = System.Text.Encoding.UTF8;//主题编码
                        mailMessage.Body = content;//正文
                        mailMessage.BodyEncoding = System.Text.Encoding.UTF8;//正文编码
                        mailMessage.IsBodyHtml = true;//设置为HTML格式
                        mailMessage.Priority = MailPriority.High;//优先级
                        mailMessage.Attachments.Add(new System.Net.Mail.Attachment(this.uploadPDFPath));//添加附件
                        // Throws if the server cannot be reached within 5 seconds, which skips the
                        // send and goes straight to onFail.
                        TestNetwork(mailSendServer, port);

                        System.Timers.Timer sendTimer = new System.Timers.Timer();
                        // One-shot timer: it stops itself on the first tick about 10 ms later, so
                        // the send runs once on a thread-pool thread.
                        sendTimer.Interval = 10;
                        sendTimer.Elapsed += (object o, System.Timers.ElapsedEventArgs e) =>
                        {
                            sendTimer.Stop();
                            #endregion
                            try
                            {
                                smtpClient.Send(mailMessage);
                                // The success handler touches UI elements, so it is marshalled to
                                // the UI thread; onFail below does its own marshalling.
                                this.Dispatcher.Invoke(new System.Action(() =>
                                    {
                                        onResult("发送成功");

                                    }));
                                GlobalConst.SAGER_REC_LOG("发送成功", GlobalConst.DebugLevelType.Production);
                            }
                            catch (Exception ex)
                            {
                                GlobalConst.SAGER_REC_LOG("发送失败" + ex.ToString(), GlobalConst.DebugLevelType.Production);
                                onFail();

                            }

                        };
                        sendTimer.Start();
                    }
                    catch (Exception e)
                    {
                        GlobalConst.SAGER_REC_LOG("发送失败" + e.ToString(), GlobalConst.DebugLevelType.Production);
                        onFail();
                    }
                }));
            mailThread.SetApartmentState(ApartmentState.STA);
            mailThread.IsBackground = true;
            mailThread.Start();


        }
        /// <summary>
        /// Opens an IPv4 TCP socket to host:port and waits up to 5000 ms for the connect attempt to
        /// complete. The socket is closed either way, and the method throws only when the wait
        /// times out.
        /// </summary>
        private static void TestNetwork(String host, String port)
        {
            // Create a TCP/IP  socket.
            System.Net.Sockets.Socket s = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

            // Connect Asynchronously
            IAsyncResult result = s.BeginConnect(host, int.Parse(port), null, null);
            bool success = result.AsyncWaitHandle.WaitOne(5000, true);

            // Close the Socket prior to potentially throwing an exception
            s.Close();
            if (!success)
            {
                throw new ApplicationException("Failed to connect server.");
            }

            GlobalConst.SAGER_REC_LOG("链接到" + host + ":" + port + "成功!", GlobalConst.DebugLevelType.Production);


        }
        public static bool IsEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }
            email = email.Trim();
            string pattern = @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            if (r.Match(email).Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Stops the spinner and closes the window, which clears the singleton, before raising
        /// opreateFinish with the text and true.
        /// </summary>
        public void onResult(string info)
        {
            storyboard.Remove(loading);
            Close();
            Thread.Sleep(100);
            opreateFinish(info, true);
        }
        public void onFail()
        {
            // Wrapped in Dispatcher.Invoke because it is called from the sending thread and the
            // timer thread.
            this.Dispatcher.Invoke(new Action(delegate()
            {
                GlobalConst.SAGER_REC_LOG("onFail start...", GlobalConst.DebugLevelType.Production);
                CommonDialog cd = CommonDialog.GetInstance("网络连接错误，请调整网络后重试。", "取 消", "去设置");
                try
                {
                    // If the owner cannot be set, the failure is logged and the dialog is still
                    // shown.
                    cd.Owner = this;
                }
                catch (Exception exp)
                {
                    GlobalConst.SAGER_REC_LOG("set owner failed...\n" + exp.ToString(), GlobalConst.DebugLevelType.Production);
                }
                // Cancel only unlocks the form, so the user can edit and send again.
                cd.cancle += new CommonDialog.CANCLECLICK(() =>
                {
                    resetUI();
                    GlobalConst.SAGER_REC_LOG("cancle pressed...", GlobalConst.DebugLevelType.Production);
                    cd.CloseDialog();
                });
                cd.sure += new CommonDialog.SURE(() =>
                {
                    resetUI();
                    // The confirm button also unlocks the form, then sends a command frame to
                    // MainWindow. The frame is the fixed header, a checksum from CalcXOR over the
                    // bytes after the first two, and the fixed trailer.
                    string cmdstr = "DD FF 00 06 C1 FF 00 17 01";
                    string xor = MainWindow.GetInstance().CalcXOR("06 C1 FF 00 17 01");
                    cmdstr = cmdstr + " " + xor + " BB CC";
                    MainWindow.GetInstance().SendCMDMsg(cmdstr, "12005");
                    GlobalConst.SAGER_REC_LOG("sure pressed...", GlobalConst.DebugLevelType.Production);
                    cd.CloseDialog();
                });
                cd.Show();
            }));
        }

        /// <summary>
        /// Undoes the locking done in SendMail; it assumes Rotate has already created storyboard.
        /// </summary>
        private void resetUI()
        {
            mailEdit.Visibility = Visibility.Visible;
            loadShowView.Visibility = Visibility.Hidden;
            storyboard.Remove(loading);
            closeIv.IsEnabled = true;
            closeIv.Visibility = Visibility.Visible;
            backGrid.IsEnabled = true;
        }

        public void Rotate()
        {
            // Builds a new storyboard on each call. It turns loading from 0 to 360 degrees around
            // its centre over 2 seconds at SpeedRatio 2, which is one turn per second, forever.
            // Beginning it as controllable lets Remove(loading) stop it later.
            storyboard = new Storyboard();
            DoubleAnimation doubleAni = new DoubleAnimation();
            RotateTransform rotateTransform = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = rotateTransform;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.SpeedRatio = 2;
            doubleAni.From = 0;
            doubleAni.To = 360;
            doubleAni.Duration = new Duration(TimeSpan.FromSeconds(2));
            Storyboard.SetTarget(doubleAni, loading);
            Storyboard.SetTargetProperty(doubleAni, new PropertyPath("RenderTransform.Angle"));
            storyboard.Children.Add(doubleAni);
            storyboard.Begin(loading, true);
        }
        #region 关闭
        /// <summary>
        /// The warning only fires while isLonger is armed, and it is re-armed when the length drops
        /// back to 26 or below. The send button is dimmed to half opacity while the subject is
        /// empty.
        /// </summary>
        private void themeTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (themeTb.Text.ToString().Length > 26&&isLonger)
            {
                isLonger = false;
                MyNotification.getInstence().showErrorMessage("最多输入26个字符", this);
            }
            else if (!(themeTb.Text.ToString().Length > 26))
            {
                isLonger = true;
            }
            if (themeTb.Text.ToString().Length == 0)
            {
                sendGrid.Opacity = 0.5;
            }
            else
            {
                sendGrid.Opacity = 1;
            }
        }

        /// <summary>
        /// Closes only while the singleton is set.
        /// </summary>
        private void CloseWindow()
        {
            if (ms != null)
            {
                this.Close();
            }
        }
        #endregion

        private void receivePersonTb_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled stops the window from being dragged when touch
            // scrolling in the field hits its end.
            e.Handled = true;
        }

        /// <summary>
        /// Closes on a touch-up on the backdrop itself (touches inside the form bubble here too)
        /// unless that touch ended a five-finger gesture. The flag is then cleared.
        /// </summary>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            if (!isFiveFingerOper && e.OriginalSource == backGrid)
            {
                CloseWindow();
            }
            else
            {
                isFiveFingerOper = false;
            }
        }

        private void Grid_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Every finger down adds one, so after five fingers touch the count is 5.
            figurecount++;
        }

        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {

            // Example: after five downs, the first lift sees 5 and sets the flag. Later lifts see
            // 0 after the reset, and 0 % 5 is also 0, so they set the flag too and none of the
            // lifts closes the window. A single-finger tap sees 1, which clears the flag.
            if (figurecount % 5 == 0)
            {
                isFiveFingerOper = true;
            }
            else
            {
                isFiveFingerOper = false;
            }
            figurecount = 0;

        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }


    }
}
