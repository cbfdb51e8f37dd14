/*
 * Shows a mail-sharing window that sends a PDF by mail through a REST service. getInstence creates
 * one shared window, held in the static ms and filled from app settings, and showMs fills in the
 * form and shows it. SendMail validates the addresses, starts a spinner and a ten-second watchdog
 * thread, then calls sendByDomain. sendByDomain posts the request on a background thread and falls
 * back to sendByIp, which ends in onSuccess or onFail. Window_Closed clears ms, and the watchdog
 * uses Exist() to tell whether the window has closed in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Common;
using JalteLor.Control;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// Interaction logic for MailShare.xaml
    /// </summary>
    public partial class MailShare : Window
    {
        /// <summary>
        /// A window built here directly, rather than through getInstence, leaves ms null, so
        /// CloseWindow does nothing and the send watchdog never reports failure.
        /// </summary>
        public MailShare(IMailShareCallback cb)
        {
            InitializeComponent();
            callback = cb;
        }
        /// <summary>
        /// These four fields start empty; getInstence overwrites each one only when its app setting
        /// is non-empty.
        /// </summary>
        private string mailAddress = "";//发件人
        private string mailPassword = "";//授权码密码
        private string mailSendServer = "";//邮箱服务器
        /// <summary>
        /// Kept as text; sendByDomain converts it with Convert.ToInt32 and accepts only 25 or 465.
        /// </summary>
        private string port = "";//端口号
        /// <summary>
        /// Set by showMs and sent as the only entry in the attachment list.
        /// </summary>
        private string uploadPDFPath;
        /// <summary>
        /// Counts preview touch-downs since the last preview touch-up, which resets it to 0.
        /// </summary>
        private int figurecount = 0;
        /// <summary>
        /// Set at preview touch-up when the touch-down count is a multiple of 5, and consumed by
        /// Grid_TouchUp.
        /// </summary>
        private bool isFiveFingerOper = false;
        /// <summary>
        /// Lets the over-length subject warning fire once per crossing of the 26-character limit.
        /// </summary>
        private bool isLonger = true;
        /// <summary>
        /// Created by Rotate; resetUI uses it without a check, so Rotate must have run before the
        /// onFail dialog's buttons are pressed.
        /// </summary>
        private Storyboard storyboard;
        /// <summary>
        /// The shared instance: non-null from getInstence until Window_Closed, and polled by the
        /// watchdog thread through Exist.
        /// </summary>
        private static MailShare ms;
        private IMailShareCallback callback;
        /// <summary>
        /// getInstence sets only MailAddress through its property and writes the other three fields
        /// directly.
        /// </summary>
        public string MailAddress
        {
            get { return mailAddress; }
            set { mailAddress = value; }
        }
        public string MailPassword
        {
            get { return mailPassword; }
            set { mailPassword = value; }
        }
        public string MailSendServer
        {
            get { return mailSendServer; }
            set { mailSendServer = value; }
        }
        public string Port
        {
            get { return port; }
            set { port = value; }
        }
        /// <summary>
        /// Settings are read only when the instance is first created; later calls return the
        /// existing window and ignore their cb argument. SendMail rereads the password and server
        /// from config at send time, but the port stays as captured here until the window closes
        /// and is recreated.
        /// </summary>
        public static MailShare getInstence(IMailShareCallback cb)
        {
            if (ms == null)
            {
                ms = new MailShare(cb);
                string mailAddress1 = ConfigHelper.GetAppSetting("MailAddress");
                string mailPassword1 = ConfigHelper.GetAppSetting("MailPassword");
                string mailSendServer1 = ConfigHelper.GetAppSetting("MailSendServer");
                string port1 = ConfigHelper.GetAppSetting("Port");

                if (!string.IsNullOrEmpty(mailAddress1))
                {
                    ms.MailAddress = mailAddress1;
                }
                if (!string.IsNullOrEmpty(mailPassword1))
                {
                    ms.mailPassword = mailPassword1;
                }
                if (!string.IsNullOrEmpty(mailSendServer1))
                {
                    ms.mailSendServer = mailSendServer1;
                }
                if (!string.IsNullOrEmpty(port1))
                {
                    ms.port = port1;
                }
            }

            return ms;
        }

        /// <summary>
        /// True while the shared window exists; it turns false once Window_Closed has run.
        /// </summary>
        public static bool Exist()
        {
            if (null == ms)
                return false;
            return true;
        }

        /// <summary>
        /// The parameter shadows the field, hence this. The board name fills both the subject and
        /// the body, and the sender box is prefilled from mailAddress.
        /// </summary>
        public void showMs(string boradName, string uploadPDFPath)
        {
            this.uploadPDFPath = uploadPDFPath;
            this.allGrid.Height = 780;
            this.sendPersonTb.Text = mailAddress;
            this.themeTb.Text = boradName;
            this.mailContent.Text = boradName;
            this.Show();
        }

        /// <summary>
        /// 打开邮箱设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void settingGrid_MousUp(object sender, MouseButtonEventArgs e)
        {
            // Prefills only the settings fields whose app setting is non-empty, leaving the others
            // as they are.
            MailShareSetting msData = MailShareSetting.GetInstance();
            string mailAddress1 = ConfigHelper.GetAppSetting("MailAddress");
            string mailPassword1 = ConfigHelper.GetAppSetting("MailPassword");
            string mailSendServer1 = ConfigHelper.GetAppSetting("MailSendServer");
            string port1 = ConfigHelper.GetAppSetting("Port");

            if (!string.IsNullOrEmpty(mailAddress1))
            {
                msData.mailAddressTb.Text = mailAddress1;
            }
            if (!string.IsNullOrEmpty(mailPassword1))
            {
                msData.mailPasswordTb.Password = mailPassword1;
            }
            if (!string.IsNullOrEmpty(mailSendServer1))
            {
                msData.mailServerTb.Text = mailSendServer1;
            }
            if (!string.IsNullOrEmpty(port1))
            {
                msData.mailPortTb.Text = port1;
            }

            msData.Show();
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sendGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SendMail();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stopping the animation and clearing ms makes Exist false, which ends the watchdog loop
        /// early and lets the next getInstence build a new window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (null != storyboard)
            {
                storyboard.Remove(loading);
            }
            if (null != ms)
            {
                ms = null;
            }
        }

        /// <summary>
        /// Validates the form, locks the UI, then starts the watchdog and the first send attempt.
        /// Each failed check shows a message and returns before the UI is locked.
        /// </summary>
        public void SendMail()
        {
            //邮件收件地址
            string to = this.receivePersonTb.Text.ToString();
            // Whitespace-only input counts as empty.
            if (string.IsNullOrWhiteSpace(to))
            {
                MyNotification.getInstence().showErrorMessage("收件人邮箱不能为空！", this);
                return;
            }
            else
            {
                bool isMatch = Array.TrueForAll(to.Split(';', ','), a => System.Text.RegularExpressions.Regex.IsMatch(a, @"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$"));
                if (!isMatch)
                {
                    MyNotification.getInstence().showErrorMessage("收件人填写有误，请检查邮箱格式并用\",\"分割.", this);
                    return;
                }
                string[] addresses = to.Split(';', ',');

                //检查收件人地址
                foreach (string s in addresses)
                {
                    if (!IsEmail(s))
                    {
                        MyNotification.getInstence().showErrorMessage("邮箱错误", this);
                        return;
                    }
                }

                //邮件发件人
                string sender = this.sendPersonTb.Text.ToString();
                // The sender is matched as a single address, without splitting.
                bool isMatchSend = System.Text.RegularExpressions.Regex.IsMatch(sender, @"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$");
                if (!isMatchSend)
                {
                    MyNotification.getInstence().showErrorMessage("发件人填写有误，请检查邮箱格式并用\",\"分割.", this);
                    return;
                }
                // Locks the window while sending; resetUI or onSuccess's close undoes this.
                loadShowView.Visibility = Visibility.Visible;
                Rotate();
                closeIv.IsEnabled = false;
                backGrid.IsEnabled = false;

                //邮件主题
                string mailTopic = this.themeTb.Text.ToString();
                //邮件内容
                string cc = this.mailContent.Text.ToString();
                MailShareSetting msData = MailShareSetting.GetInstance();
                //授权码
                string mailPassword = ConfigHelper.GetAppSetting("MailPassword");
                //邮箱服务
                string mailSendServer = ConfigHelper.GetAppSetting("MailSendServer");
                // The send methods assign to their own copies of this parameter, so this local
                // stays "false".
                string flog = "false";
                // Starts before the request and runs independently of it.
                SendMailTimeout();

                // The body comes from mailContent; the password and server come fresh from config,
                // while the port comes from the field.
                sendByDomain(sender, mailTopic, cc, flog, addresses, mailPassword, mailSendServer);
            }
        }

        /// <summary>
        /// Polls Exist once a second, up to 10 times. If the window is still open after about ten
        /// seconds, it shows the failure dialog on the UI thread, whatever state the request is in.
        /// A send that succeeds sooner closes the window and ends the loop.
        /// </summary>
        private void SendMailTimeout()
        {
            new Thread(new ThreadStart(() =>
            {
                for (int i = 0; i < 10; i++)
                {
                    if (Exist())
                        Thread.Sleep(1000);
                    else
                        break;
                }

                if (Exist())
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        onFail();
                    });
                }
            })).Start();
        }

        /// <summary>
        /// Builds the request fields on a background thread, maps port 25 to ssl "false" and 465 to
        /// ssl "true", posts the request, then handles the reply on the UI thread.
        /// </summary>
        private void sendByDomain(string sender, string mailTopic, string content, string flog, string[] addresses, string mailPassword, string mailSendServer)
        {
            Thread thread = new Thread((o) =>
            {
                try
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("from", sender);
                    dic.Add("pw", mailPassword);
                    dic.Add("subject", mailTopic);
                    dic.Add("content", content);
                    dic.Add("protocol", "smtp");
                    dic.Add("auth", "true");
                    dic.Add("host", mailSendServer);
                    // This return leaves the spinner running; the watchdog's onFail after about
                    // ten seconds is what unlocks the UI.
                    if (string.IsNullOrWhiteSpace(this.port))
                    {
                        MyNotification.getInstence().showErrorMessage("邮箱服务器端口未设置！", this);
                        return;
                    }
                    // A non-numeric port such as "abc" makes Convert.ToInt32 throw, and the empty
                    // catch swallows it. A numeric port such as 587 reaches the error branch.
                    // Either way, the outcome is left to the watchdog.
                    if (Convert.ToInt32(this.port) == 25)
                    {
                        dic.Add("ssl", "false");
                        dic.Add("port", this.port);
                    }
                    else if (Convert.ToInt32(this.port) == 465)
                    {
                        dic.Add("ssl", "true");
                        dic.Add("port", this.port);
                    }
                    else
                    {
                        MyNotification.getInstence().showErrorMessage("邮箱服务器端口错误！", this);
                        return;
                    }
                    List<string> ious = new List<string>();
                    ious.Add(this.uploadPDFPath);
                    GlobalConst.SAGER_REC_LOG("------------uploadPDFPath" + uploadPDFPath + "------------port" + port + "======sender:" + sender + "======mailTopic:" + mailTopic + "======content:" + content + "======mailSendServer:" + mailSendServer);
                    // A blocking call on this background thread. The string "false" marks failure;
                    // any other reply is parsed as JSON.
                    flog = RestfulServiceHelper.syncInvokeIncSendMail(
                                "https://mailshare.example/GardeFenRestfulServices",
                                "shareWithEmail.json",
                                dic,
                                addresses,
                                ious);
                    // The nested Invoke below is already on the dispatcher thread, so it runs
                    // inline.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (flog == "false")
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                sendByIp(sender, mailTopic, content, flog, addresses, mailPassword, mailSendServer);
                            });
                        }
                        else
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            // A code of "0" means success, and result is passed to onSuccess; any
                            // other code retries through sendByIp.
                            Response res = serializer.Deserialize<Response>(flog);
                            if (res.code == "0")
                            {
                                this.onSuccess(res.result);
                            }
                            else
                            {
                                this.sendByIp(sender, mailTopic, content, flog, addresses, mailPassword, mailSendServer);
                            }
                        }
                    }));
                }
                catch
                {
                }
            });

            // Marked as a background thread, so a pending request does not keep the process alive
            // after exit.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// The second and last attempt, with a different endpoint. ssl is always "false", an empty
        /// port becomes "465", and the port is not checked. A "false" reply or a non-zero code ends
        /// in onFail.
        /// </summary>
        private void sendByIp(string sender, string mailTopic, string content, string flog, string[] addresses, string mailPassword, string mailSendServer)
        {
            Thread thread = new Thread((o) =>
            {
                try
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("from", sender);
                    dic.Add("pw", mailPassword);
                    dic.Add("subject", mailTopic);
                    dic.Add("content", content);
                    dic.Add("protocol", "smtp");
                    dic.Add("auth", "true");
                    dic.Add("host", mailSendServer);
                    dic.Add("ssl", "false");
                    // With an empty port this sends port "465" together with ssl "false".
                    if (string.IsNullOrWhiteSpace(this.port))
                    {
                        dic.Add("port", "465");
                    }
                    else
                    {
                        dic.Add("port", this.port);
                    }
                    List<string> ious = new List<string>();
                    ious.Add(this.uploadPDFPath);
                    flog = RestfulServiceHelper.syncInvokeIncSendMail(
                                "https://203.0.113.10/GardeFenRestfulServices",
                                "shareWithEmail.json",
                                dic,
                                addresses,
                                ious);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (flog == "false")
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                this.onFail();
                            });
                        }
                        else
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            Response res = serializer.Deserialize<Response>(flog);
                            if (res.code == "0")
                            {
                                this.onSuccess(res.result);
                            }
                            else
                            {
                                this.onFail();
                            }
                        }
                    }));
                }
                catch
                {
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

        }

        public static bool IsEmail(string email)
        {
            if (String.IsNullOrEmpty(email))
            {
                return false;
            }
            email = email.Trim();
            String pattern = @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (reg.Match(email).Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Thread.Sleep blocks the UI thread for one second before closing. The close runs
        /// Window_Closed, which clears ms and stops the watchdog.
        /// </summary>
        private void onSuccess(string qrUrl)
        {
            allGrid.Visibility = Visibility.Collapsed;

            MyNotification.getInstence().showMessage("发送成功", this);

            Thread.Sleep(1000);

            this.Close();
        }

        /// <summary>
        /// Wrapped in Dispatcher.Invoke so it can be called from any thread. Both buttons do the
        /// same thing: unlock the form and close the dialog, leaving the mail window open for
        /// another try.
        /// </summary>
        public void onFail()
        {
            this.Dispatcher.Invoke(() =>
            {
                CommonDialog cd = CommonDialog.GetInstance("网络连接错误，请调整网络后重试。", "取 消", "去设置");
                cd.sure += () =>
                {
                    resetUI();
                    cd.CloseDialog();
                };
                cd.cancle += () =>
                {
                    resetUI();
                    cd.CloseDialog();
                };
                cd.Show();
            });
        }

        /// <summary>
        /// Reverses the locking SendMail does before sending.
        /// </summary>
        private void resetUI()
        {
            loadShowView.Visibility = Visibility.Collapsed;
            storyboard.Remove(loading);
            closeIv.IsEnabled = true;
            backGrid.IsEnabled = true;
        }

        /// <summary>
        /// Builds a new storyboard on each call: 0 to 360 degrees in 2 seconds at SpeedRatio 2, so
        /// one turn per second, forever. Begin with isControllable true is what lets
        /// storyboard.Remove(loading) stop it later.
        /// </summary>
        public void Rotate()
        {
            //加载转动动画配置
            storyboard = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            // Centers the rotation using loading's Width and Height, which are NaN unless set
            // explicitly.
            RotateTransform rt = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            this.loading.RenderTransform = rt;

            //设置无限循环
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            //设置动画加速
            storyboard.SpeedRatio = 2;  // 播放速度平常版的2.0倍

            //绑定动画参数
            da.From = 0;
            da.To = 360;
            da.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(da, this.loading);
            //绑定属性
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.Angle"));
            //添加动画
            storyboard.Children.Add(da);
            storyboard.Begin(this.loading, true);
        }

        /// <summary>
        /// Warns without truncating. Typing the 27th character shows the message, the 28th does
        /// not, and dropping back to 26 or fewer re-arms it.
        /// </summary>
        private void themeTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (themeTb.Text.ToString().Length > 26 && isLonger)
            {
                isLonger = false;
                MyNotification.getInstence().showErrorMessage("最多输入26个字符", this);
            }
            else if (themeTb.Text.ToString().Length <= 26)
            {
                isLonger = true;
            }
        }

        public delegate void OPREATEFINISH(string msg, bool result);

        /// <summary>
        /// 五指头退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            // Closes the window unless the preceding preview touch-up flagged a five-finger touch,
            // and clears that flag.
            if (!isFiveFingerOper)
            {
                CloseWindow();
            }
            else
            {
                isFiveFingerOper = false;
            }

        }

        /// <summary>
        /// Does nothing when ms is null, that is, when the window was not created through
        /// getInstence or has already closed.
        /// </summary>
        private void CloseWindow()
        {
            if (null != ms)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Marking this handled stops the window from showing boundary feedback when the recipient
        /// box is panned past its limits.
        /// </summary>
        private void receivePersonTb_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void Grid_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Each touch-down counts a finger and then calls CloseWindow, so a single touch on
            // this grid closes the shared window.
            figurecount++;
            CloseWindow();//邮件分享一指弹窗
        }

        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // With five fingers down before any lift, the first lift sees 5 and sets the flag.
            // Later lifts see 0 after the reset, and 0 % 5 is also 0, so they set it as well.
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
    }
}
