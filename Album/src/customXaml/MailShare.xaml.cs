/*
 * Lets the user send a chosen set of files by email from a WPF window. showMs fills the subject
 * and splits the paths into picture thumbnails and file rows, each removable through a confirm
 * dialog that also drops its path from the shared list. A settings pane reads and writes sender
 * address, password, server and port in the "setup" configuration section. SendMail checks the
 * addresses, shows a spinning loading view and reads the settings, then SendMailMethod builds the
 * message on a background thread, probes the server with a TCP connect and sends from a timer
 * callback. onResult, on the dispatcher, closes the window and raises opreateFinish on success, or
 * restores the editor and shows a dialog chosen by NetWorkError; a static field tracks the one
 * open window.
 */
using Album.common;
using Album.SetupClass;
using Album.UI;
using Album.util;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Album.customXaml
{
    /// <summary>
    /// 分享至邮箱
    /// </summary>
    public partial class MailShare : Window
    {
        /// <summary>
        /// Holds the same list object the caller passed to showMs, so removing an attachment
        /// removes it from the caller's list too, and SendMailMethod attaches whatever paths
        /// remain.
        /// </summary>
        private List<String> shareList;
        private String mailAddress = "";
        /// <summary>
        /// Compared against the lowercased extension, so ".JPG" also counts as a picture.
        /// </summary>
        private String[] imgType = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
        /// <summary>
        /// Lets themeTb_TextChanged skip the first text change it sees.
        /// </summary>
        private Boolean isFirst = true;
        private String mailPassword = "";
        private String mailSendServer = "";
        private String port = "";
        private Storyboard storyboard;
        /// <summary>
        /// Stays empty until a send throws; onResult picks its failure dialog on whether this is
        /// empty.
        /// </summary>
        private string NetWorkError = "";
        /// <summary>
        /// Set to false after the first over-length warning, so errorBack fires at most once per
        /// window.
        /// </summary>
        private Boolean textLonger = true;

        /// <summary>
        /// The single open window; cleared in Window_Closed so the next getInstence call builds a
        /// fresh one.
        /// </summary>
        private static MailShare ms = null;
        public delegate void ERRORBACK(String msg);
        public delegate void OPREATEFINISH(String msg,bool result);
        public event ERRORBACK errorBack;
        public event OPREATEFINISH opreateFinish;
        private IMailShareCallback callback;
        private AttachDeleteDialog deleteDialog;

        public MailShare(IMailShareCallback cb)
        {
            InitializeComponent();
            this.callback = cb;
        }

        /// <summary>
        /// Returns the existing window while one is open, in which case cb is ignored and the first
        /// callback stays in place.
        /// </summary>
        public static MailShare getInstence(IMailShareCallback cb)
        {
            if (ms == null)
            {
                ms = new MailShare(cb);
            }
            return ms;
        }

        /// <summary>
        /// True while a window made by getInstence has not yet been closed; SendMailTimeout polls
        /// it.
        /// </summary>
        public static Boolean Exist()
        {
            if (ms == null)
                return false;
            return true;
        }

        public String MailAddress
        {
            set { this.mailAddress = value; }
            get { return this.mailAddress; }
        }

        public String MailPassword
        {
            set { this.mailPassword = value; }
            get { return this.mailPassword; }
        }

        public String MailSendServer
        {
            set { this.mailSendServer = value; }
            get { return this.mailSendServer; }
        }

        public String Port
        {
            set { this.port = value; }
            get { return this.port; }
        }

        /// <summary>
        /// 页面显示方法且传值文件路径
        /// </summary>
        /// <param name="shareList"></param>
        public void showMs(List<String> shareList)
        {
            // A path with no '.' makes LastIndexOf return -1 and Substring throw, and an empty
            // list fails on shareList[0]; either lands in the catch below, so the window is never
            // shown.
            try
            {
                this.shareList = shareList;
                this.allGrid.Height = 780;
                this.mailEdit.Visibility = Visibility.Visible;
                this.mailSetting.Visibility = Visibility.Hidden;
                this.loadShowView.Visibility = Visibility.Hidden;
                sendPersonTb.Text = mailAddress;
                // The subject defaults to the first file's name, e.g. "C:\pics\Trip.JPG" gives
                // "Trip.JPG".
                this.themeTb.Text = System.IO.Path.GetFileName(shareList[0]);
                this.scrList.Visibility = Visibility.Visible;
                foreach (String filePath in shareList)
                {
                    //判断是否是图片
                    if (imgType.Contains(filePath.Substring(filePath.LastIndexOf(".")).ToLower()))
                    {
                        ImgAttach img = new ImgAttach();
                        img.setFilePath(filePath);
                        img.deleteClick += showDeleteDailog;
                        // Pictures load their bitmap straight away from the absolute path;
                        // scrList_ScrollChanged only fills a thumbnail whose Source is still null.
                        img.img.Source = new BitmapImage(new Uri(img.getFilePath(), UriKind.Absolute));
                        this.imgWrapPanel.Children.Add(img);
                    }
                    else
                    {
                        this.imgScrList.Visibility = Visibility.Hidden;
                        Attachment file = new Attachment();
                        file.setFilePath(filePath);
                        file.itemName.Text = System.IO.Path.GetFileName(filePath);
                        file.deleteClick += showDeleteDailog;
                        this.docsWrapPanel.Children.Add(file);
                    }
                }
                this.Show();
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// Opens the confirm dialog modally; if the user confirms, it calls deleteAttachItem with
        /// the same picture or file it was given.
        /// </summary>
        private void showDeleteDailog(ImgAttach img,Attachment file)
        {
            deleteDialog = new AttachDeleteDialog(img, file);
            deleteDialog.deleteClick += deleteAttachItem;
            deleteDialog.ShowDialog();

        }

        /// <summary>
        /// A picture wins if both are set. The dialog is kept in deleteDialog so it can be closed
        /// here after the removal.
        /// </summary>
        private void deleteAttachItem(ImgAttach img,Attachment file)
        {
            if(img!=null){
                deleteImage(img);
            }
            else if (file != null)
            {
                deleteFile(file);
            }
            deleteDialog.Close();

        }

        /// <summary>
        /// Drops the thumbnail and its path from shareList, so the file is no longer attached, and
        /// hides the picture list once it is empty.
        /// </summary>
        private void deleteImage(ImgAttach img)
        {
            imgWrapPanel.Children.Remove(img);
            shareList.Remove(img.getFilePath());
            if (imgWrapPanel.Children.Count == 0)
            {
                imgScrList.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same as deleteImage for non-picture files, hiding the file list once its panel is empty.
        /// </summary>
        private void deleteFile(Attachment file)
        {
            docsWrapPanel.Children.Remove(file);
            shareList.Remove(file.getFilePath());
            if (docsWrapPanel.Children.Count == 0)
            {
                scrList.Visibility = Visibility.Hidden;
            }
        }

        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //计算当前是第几个图片
            int i = (int)(imgScrList.VerticalOffset / (310 + 20));
            if (!(imgWrapPanel.Children.Count > i))
            { return; }
            ImgAttach img = (ImgAttach)imgWrapPanel.Children[i];
            if (img.img.Source == null)
            {
                img.img.Source = new BitmapImage(new Uri(img.getFilePath(), UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 设置信息的页面点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void settingGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.mailSetting.Visibility = Visibility.Visible;
            this.loadShowView.Visibility = Visibility.Hidden;
            // Fields are filled only when the stored value is non-empty, so blank settings leave
            // whatever the boxes already hold.
            Setup setup = (Setup)System.Configuration.ConfigurationManager.GetSection("setup");
            if (!string.IsNullOrEmpty(setup.MailAddress))
            {
                mailAddressTb.Text = setup.MailAddress;
            }
            if (!string.IsNullOrEmpty(setup.MailPassword))
            {
                try
                {
                    // The password is stored as Base64 of its UTF-8 bytes; a stored value that is
                    // not valid Base64 makes FromBase64String throw, and the raw text is shown
                    // instead.
                    mailPasswordTb.Password = Encoding.GetEncoding("utf-8").GetString(Convert.FromBase64String(setup.MailPassword));
                }
                catch
                {
                    mailPasswordTb.Password = setup.MailPassword;
                }
            }

            if (!string.IsNullOrEmpty(setup.MailSendServer))
            {
                mailServerTb.Text = setup.MailSendServer;
            }
            if (!string.IsNullOrEmpty(setup.Port))
            {
                mailPortTb.Text = setup.Port;
            }
        }

        /// <summary>
        /// 保存信息的点击事件，密码进行Base64编码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_MouseDown(object sender, MouseButtonEventArgs e)
        {
            String mailAddressStr = this.mailAddressTb.Text.Trim();
            String mailPasswordStr = this.mailPasswordTb.Password.Trim();
            String mailServerStr = this.mailServerTb.Text.Trim();
            String mailPort = this.mailPortTb.Text.Trim();
            try
            {
                Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                Setup setup = (Setup)config.GetSection("setup");
                setup.Port = mailPort;
                setup.MailSendServer = mailServerStr;
                // Base64 here matches the decoding done in settingGrid_MouseDown and SendMail; for
                // example "abc" is saved as "YWJj".
                setup.MailPassword = Convert.ToBase64String(Encoding.GetEncoding("utf-8").GetBytes(mailPasswordStr));
                mailPasswordStr = setup.MailPassword;
                setup.MailAddress = mailAddressStr;
                // The first save encrypts the section with the Windows data-protection provider;
                // later saves keep it protected.
                if (!setup.SectionInformation.IsProtected)
                {
                    setup.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                }
                config.Save(System.Configuration.ConfigurationSaveMode.Modified);
                // Without the refresh, later ConfigurationManager.GetSection("setup") calls in
                // this process would keep returning the values cached before the save.
                System.Configuration.ConfigurationManager.RefreshSection("setup");

            }
            catch
            {
                opreateFinish("配置文件解析错误",false);
            }
            // Runs whether or not the save succeeded: a non-blank address becomes the sender, and
            // the editor is shown again.
            String receiver = mailAddressTb.Text.ToString();
            if (!String.IsNullOrWhiteSpace(receiver))
            {
                sendPersonTb.Text = mailAddressTb.Text.ToString();
            }
            this.allGrid.Height = 780;
            this.mailEdit.Visibility = Visibility.Visible;
            this.mailSetting.Visibility = Visibility.Hidden;
            this.loadShowView.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// 邮件分享界面发送按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sendGrid_TouchDown(object sender, MouseButtonEventArgs e)
        {
            SendMail();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // In settings mode the close icon only goes back to the editor; otherwise it closes
            // the window.
            if (mailSetting.Visibility == Visibility.Visible)
            {
                this.allGrid.Height = 780;
                this.mailEdit.Visibility = Visibility.Visible;
                this.mailSetting.Visibility = Visibility.Hidden;
                this.loadShowView.Visibility = Visibility.Hidden;
                return;
            }
            this.Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click on the dimmed backdrop itself closes; clicks inside the dialog bubble here too.
            if (e.OriginalSource == backGrid)
                this.Close();
        }

        /// <summary>
        /// 界面关闭的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the static lets getInstence create a new window and makes Exist return
            // false, which also ends the SendMailTimeout polling loop.
            if (ms != null)
            {
                ms = null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded runs after the first Show in showMs, so the configured address here replaces
            // the sender showMs set from mailAddress.
            send.MouseDown += sendGrid_TouchDown;
            Setup setup = (Setup)System.Configuration.ConfigurationManager.GetSection("setup");
            this.sendPersonTb.Text = setup.MailAddress;
            this.receivePersonTb.Text = "";
            mailPasswordTb.PasswordChanged += mailPasswordTb_PasswordChanged;
        }

        private void mailPasswordTb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Hands the current password to PasswordBoxHelper.SetMyPassword on each change.
            PasswordBoxHelper.SetMyPassword(this.mailPasswordTb, this.mailPasswordTb.Password);
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        public void SendMail()
        {
            // The checks run in this order: empty, pattern on each ';' or ',' part, IsEmail on each,
            // then the sender. Any failure shows a notification and returns before the UI switches
            // to the loading state.
            String receivePersonString = receivePersonTb.Text.ToString();
            if (string.IsNullOrWhiteSpace(receivePersonString))
            {
                MyNotification.getInstence().showErrorMessage("收件人邮箱不能为空！", this);
                return;
            }
            else
            {
                if (!Array.TrueForAll(receivePersonString.Split(';', ','), a => Regex.IsMatch(a, "^([a-zA-Z0-9_\\.\\-])+\\@(([a-zA-Z0-9\\-])+\\.)+([a-zA-Z0-9]{2,5})+$")))
                {
                    MyNotification.getInstence().showErrorMessage("收件人填写有误，请检查邮箱格式并用\",\"分割.", this);
                    return;
                }
            }
            // The same split is done again and kept; these parts become the recipients passed to
            // SendMailMethod.
            string[] addresses = receivePersonString.Split(new char[] { ';', ',' });
            foreach (string str in addresses)
            {
                if (!IsEmail(str))
                {
                    MyNotification.getInstence().showErrorMessage("邮箱错误", this);
                    return;
                }
            }
            String sendPersonString = sendPersonTb.Text.ToString();
            if (!Regex.IsMatch(sendPersonString, "^([a-zA-Z0-9_\\.\\-])+\\@(([a-zA-Z0-9\\-])+\\.)+([a-zA-Z0-9]{2,5})+$"))
            {
                MyNotification.getInstence().showErrorMessage("发件人填写有误，请检查邮箱格式并用\",\"分割.", this);
                return;
            }
            this.mailEdit.Visibility = Visibility.Hidden;
            this.mailSetting.Visibility = Visibility.Hidden;
            this.loadShowView.Visibility = Visibility.Visible;
            // Rotate must run before any send result arrives, because onResult stops the
            // storyboard it creates.
            Rotate();
            // The close icon and backdrop are disabled so the window cannot be closed mid-send.
            this.closeIv.IsEnabled = false;
            this.backGrid.IsEnabled = false;
            String mailTopic = this.themeTb.Text.ToString();
            // The body is just the subject text, sent as HTML below.
            String content = mailTopic;

            string sendTime = "false";

            DateTime dateTime = DateTime.Now;
            StringBuilder sb1 = new StringBuilder();
            sb1.Append(dateTime.ToString("yyyy"));
            sb1.Append(dateTime.ToString("MM"));
            sb1.Append(dateTime.ToString("dd"));
            Setup setup = (Setup)System.Configuration.ConfigurationManager.GetSection("setup");
            try
            {
                // Decoded the same way as in settingGrid_MouseDown, falling back to the stored
                // text when it is not Base64.
                mailPassword = Encoding.GetEncoding("utf-8").GetString(Convert.FromBase64String(setup.MailPassword));
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.ToString());
                mailPassword = setup.MailPassword;
            }
            mailSendServer = setup.MailSendServer;
            port = setup.Port;
            // The properties return the fields just set from the configuration.
            SendMailMethod(sendPersonString, mailTopic, content, addresses, MailPassword, MailSendServer, Port);
        }

        private void SendMailTimeout()
        {
            // Polls once a second for up to ten seconds; if the window is still open afterwards it
            // reports a "网络异常" failure through onResult.
            new Thread(() =>
            {
                int i;
                for (i = 0; i < 10; i++)
                {
                    if (MailShare.Exist())
                    {
                        Thread.Sleep(1000);
                    }
                    else { break; }
                }
                if (MailShare.Exist())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.onResult("网络异常", false);
                    }));
                }
            }).Start();
        }

        public void SendMailMethod(string sender, string mailTopic, string content, string[] addresses, string mailPassword, string mailSendServer, string port)
        {
            // All SMTP work runs on this background thread so the loading animation keeps turning;
            // being a background thread, it does not keep the process alive.
            Thread thread1 = new Thread(() =>
            {
                try
                {
                    SmtpClient client = new SmtpClient();
                    //指定电子邮件发送方式  
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    //指定SMTP服务器  
                    client.Host = mailSendServer;
                    // A non-numeric port makes Parse throw, which is caught by the catch at the
                    // end of this thread.
                    client.Port = Int32.Parse(port);
                    client.UseDefaultCredentials = true;
                    //发件人邮箱 和密码  
                    client.Credentials = new NetworkCredential(sender, mailPassword);
                    // Timeout is in milliseconds, so a single Send may block for up to 30 seconds.
                    client.Timeout = 30000;
                    //创建电子邮件的信息对象  
                    MailMessage msg = new MailMessage();
                    //发件人邮箱  
                    msg.From = new MailAddress(sender, sender);
                    //多个收件人  
                    foreach (string address in addresses)
                    {
                        // Recipients are filtered once more with IsEmail before being added.
                        if (MailShare.IsEmail(address))
                        {
                            msg.To.Add(address);
                        }
                    }
                    msg.Subject = mailTopic;
                    msg.SubjectEncoding = Encoding.UTF8;
                    msg.Body = content;
                    msg.BodyEncoding = Encoding.UTF8;
                    msg.IsBodyHtml = true;
                    msg.Priority = MailPriority.High;
                    // The selected pictures and videos go out as attachments.
                    foreach (String filePath in shareList)
                    {
                        msg.Attachments.Add(new System.Net.Mail.Attachment(filePath));
                    }
                    // A failed connect throws ConnectionException before the timer is created, so
                    // no send is attempted.
                    TestNetwork(mailSendServer, port);
                    System.Timers.Timer sendTimer;//发送定时器
                    sendTimer = new System.Timers.Timer();
                    // The timer fires once after 10 ms, since its handler stops it first; Send
                    // then runs on a thread-pool thread rather than this one.
                    sendTimer.Interval = 10;
                    sendTimer.Elapsed += (o, e) =>
                    {
                        sendTimer.Stop();
                        try
                        {
                            client.Send(msg);
                            // onResult does its own Dispatcher.Invoke, so this outer Invoke only
                            // nests inside it.
                            this.Dispatcher.Invoke(new Action(() =>
                             {
                                 this.onResult("发送成功", true);
                             }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("发送失败" + ex.ToString());
                            // Setting the message before onResult makes it show the
                            // provider-refused dialog rather than the network one.
                            NetWorkError = ex.Message;
                            this.onResult(NetWorkError, false);
                            return;
                        }
                        finally
                        {
                            // Each attachment holds its file open until the message is released.
                            msg.Dispose();
                        }
                    };
                    sendTimer.Start();

                }
                catch (Exception)
                {
                }
            });
            thread1.SetApartmentState(ApartmentState.STA);
            thread1.IsBackground = true;
            thread1.Start();
        }

        private static void TestNetwork(string host, string port)
        {
            // Probes the SMTP host with a plain TCP connect, waiting at most 5000 ms.
            Socket testSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IAsyncResult iResult = testSocket.BeginConnect(host, Int32.Parse(port), null, null);
            bool blnSuccess = iResult.AsyncWaitHandle.WaitOne(5000, true);
            // Success is judged by testSocket.Connected, not by whether the wait timed out; an
            // unconnected socket throws with the network error message.
            if (!testSocket.Connected)
            {
                throw new ConnectionException("网络连接错误，请调整网络后重试");
            }
            LogHelper.WriteLog("链接到" + host + ":" + port + "成功!");
            testSocket.Close();
        }

        /// <summary>  
        /// 检查Email格式  
        /// </summary>  
        /// <param name="email"></param>  
        /// <returns></returns>  
        public static bool IsEmail(string email)
        {
            if (String.IsNullOrEmpty(email))
                return false;
            email = email.Trim();
            string strEmailPattern = @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
            Regex regex = new Regex(strEmailPattern, RegexOptions.IgnoreCase);
            if (regex.Match(email).Success)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Both branches run on the UI thread. storyboard.Remove works because Rotate began it as
        /// controllable on loading.
        /// </summary>
        public void onResult(String info, bool Successed)
        {
            if (Successed)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    storyboard.Remove(loading);
                    // On success the window closes before opreateFinish is raised, after a 100 ms
                    // pause on the UI thread.
                    this.Close();
                    Thread.Sleep(100);
                    opreateFinish(info, true);
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    storyboard.Remove(loading);
                    Thread.Sleep(100);
                    this.loadShowView.Visibility = Visibility.Hidden;
                    this.mailEdit.Visibility = Visibility.Visible;
                    this.closeIv.IsEnabled = true;
                    // Called from the UI thread, this inner Invoke runs at once, after the editor
                    // has been restored.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // An empty NetWorkError means no send exception was recorded, so the
                        // connection dialog with a "去设置" button is shown.
                        if (NetWorkError == "")
                        {
                            DialogYesOrNo ShowSetting = new DialogYesOrNo();
                            ShowSetting.sure += () =>
                            {
                                ShowSetting.Close();
                                ShowSetting = null;
                                LogHelper.WriteLog("开始与串口交互");
                                // The "去设置" action sends this fixed command string with the
                                // CalcXOR result and " BB CC" appended to GlobalConst.LOCAL_PORT.
                                string msg = "DD FF 00 06 C1 FF 00 17 01";
                                string ss = CommonMethods.CalcXOR("06 C1 FF 00 17 01");
                                msg = msg +" "+ ss + " BB CC";
                                CommonMethods.SendCMDMsg(msg, GlobalConst.LOCAL_PORT);
                                LogHelper.WriteLog("与串口交互完毕");
                            };
                            ShowSetting.cancel += () =>
                            {
                                ShowSetting.Close();
                                ShowSetting = null;
                            };
                            ShowSetting.Owner = this;
                            ShowSetting.Yes.Text = "去设置";
                            ShowSetting.Show("网络连接错误，请调整网络后重试");
                        }
                        else
                        {
                            DialogYesOrNo ErrFeedBack = new DialogYesOrNo();
                            ErrFeedBack.sure += () =>
                            {
                                ErrFeedBack.Close();
                                ErrFeedBack = null;
                            };
                            ErrFeedBack.cancel += () =>
                            {
                                ErrFeedBack.Close();
                                ErrFeedBack = null;
                            };
                            ErrFeedBack.Owner = this;
                            // Hiding No_Border leaves only the "知道了" button.
                            ErrFeedBack.No_Border.Visibility = Visibility.Hidden;
                            ErrFeedBack.Yes.Text = "知道了";
                            ErrFeedBack.Show("邮箱服务商禁止发送此邮件,请查检邮箱设置");
                        }
                    }));
                }));
            }
        }

        public void Rotate()
        {
            storyboard = new System.Windows.Media.Animation.Storyboard();
            DoubleAnimation rAnimation = new DoubleAnimation();
            // Rotates around the centre of loading, using its Width and Height.
            RotateTransform rotate = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = rotate;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            // A 2-second turn at speed ratio 2 makes one full turn per second, repeated forever.
            storyboard.SpeedRatio = 2;
            rAnimation.From = 0;
            rAnimation.To = 360;
            rAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(rAnimation, loading);
            Storyboard.SetTargetProperty(rAnimation, new PropertyPath("RenderTransform.Angle"));
            storyboard.Children.Add(rAnimation);
            // The true argument makes the storyboard controllable, which onResult needs to remove
            // it from loading.
            storyboard.Begin(loading, true);
        }

        private void themeTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The first text change raises no warning, however long the text is.
            if (isFirst)
            {
                isFirst = false;
                return;
            }
            else
            {
                // Typing a 27th character raises errorBack once; textLonger then stays false, so
                // further long input raises nothing.
                if (themeTb.Text.ToString().Length > 26 && textLonger)
                {
                    textLonger = false;
                    errorBack("最多输入26个字符");
                }
            }
        }

        private void receivePersonTb_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;//解决输入邮件地址时候的回弹效果
        }

        private void mailPasswordTb_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the password box opens the on-screen input panel through
            // CommonMethods.ShowInputPanel.
            CommonMethods.ShowInputPanel();
        }

        private void mailPasswordTb_LostFocus(object sender, RoutedEventArgs e)
        {

        }
    }
}
