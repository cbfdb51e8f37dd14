/*
 * Uploads an archive file to a sharing service and shows the returned link as a QR code in one
 * shared window, with a spinning image while waiting and an error view on failure. UploadFile
 * tries shareByDomain, then shareByIp; UploadFileLocalNetWork posts to the local network address
 * instead and also shows Wi-Fi details. Each upload runs on a background STA thread and passes its
 * reply back through Dispatcher.Invoke to the onSuccess or onFail handlers. onStart must run
 * first, because it creates the storyboard those handlers remove. Closing the window clears the
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.Datamatrix;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using System.Threading;
using Common;
using System.Windows.Threading;
using System.Web.Script.Serialization;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// ScanCodeShare.xaml 的交互逻辑
    /// </summary>
    public partial class ScanCodeShare : Window
    {
        /// <summary>
        /// Set by onStart from Rotate; onSuccess and onFail call Remove on it, so it must exist
        /// before any reply arrives.
        /// </summary>
        private Storyboard sb; //图片旋转的动画控件
        /// <summary>
        /// Shared instance returned by getInstence; Window_Closed and CloseWindow set it back to
        /// null so a closed window is not handed out again.
        /// </summary>
        private static ScanCodeShare scs;
        /// <summary>
        /// Width and height are applied only when the instance is created; later calls return the
        /// existing window unchanged and ignore the arguments.
        /// </summary>
        public static ScanCodeShare getInstence(double width = 1920, double height = 1080)
        {
            if (scs == null)
            {
                scs = new ScanCodeShare();
                scs.Width = width;
                scs.Height = height;
            }
            return scs;
        }
        public static Boolean Exist()
        {
            if (scs == null)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Touch-down events counted since the last preview touch-up; Grid_PreviewTouchUp reads and
        /// resets it.
        /// </summary>
        int figurecount = 0;
        /// <summary>
        /// Set by Grid_PreviewTouchUp when the count is a multiple of five; Grid_TouchUp then skips
        /// closing the window and clears it.
        /// </summary>
        bool isFiveFingerOper = false;

        public ScanCodeShare()
        {
            InitializeComponent();
        }
        public void showScs(string path)
        {
            // The window is shown before the upload so the loading view set by onStart is visible
            // while the background thread waits.
            this.Show();
            UploadFile(path);
        }
        public void UploadFile(string Archive)
        {
            onStart();
            // Same text that the reply handlers treat as a failure result; here it is only the
            // starting value handed to shareByDomain.
            string flog = "false";
            DateTime dt = DateTime.Now;
            string date = "";
            // The three parts form an eight-digit year, month, day string that prefixes the title
            // sent with the file.
            date += dt.ToString("yyyy");
            date += dt.ToString("MM");
            date += dt.ToString("dd");
             shareByDomain(flog, date, Archive);
        }
        /// <summary>
        /// Uploads to the domain address on a background thread. A "false" result or a response
        /// code other than "0" falls back to shareByIp, which is called from the UI thread and
        /// starts its own thread. An exception is logged and falls back to shareByIp too.
        /// </summary>
        private void shareByDomain(string flog, string date, string Archive)
        {
            System.Threading.Thread t = new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    Common.GlobalConst.SAGER_REC_LOG("shareByDomain start", Common.GlobalConst.DebugLevelType.Normal);
                    // Blocks this background thread until the service replies; the reply is either
                    // the text "false" or JSON read into a Response with code and result.
                    flog = Common.RestfulServiceHelper.syncInvokeIncFile<string>("http://meeting.example/GardeFenRestfulServices", "shareWithPicShowNew.json", date + "会议纪要", Archive);
                    // The reply is handled on the UI thread because the handlers change window
                    // elements.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                               delegate
                               {
                                   if (flog == "false")
                                   {
                                       shareByIp(flog, date, Archive);
                                   }
                                   else {
                                       JavaScriptSerializer jss = new JavaScriptSerializer();
                                       Response res = jss.Deserialize<Response>(flog);
                                       // Code "0" is success, and result is the text encoded into
                                       // the QR code.
                                       if (res.code == "0")
                                       {                                          
                                           onSuccess(res.result);
                                       }
                                       else
                                       {                                           
                                           shareByIp(flog,date,Archive);
                                       }
                                   }
                               }
                           ));
                }
                catch (Exception ex)
                {
                    Common.GlobalConst.SAGER_REC_LOG("shareByDomain Error:\n" + ex.ToString(), Common.GlobalConst.DebugLevelType.Normal);
                    this.Dispatcher.Invoke(new System.Action(delegate { shareByIp(flog, date, Archive); }));
                }
            }
              ));
            // As a background thread it does not keep the process alive after the application
            // exits.
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// Second attempt against the configured service address with a different endpoint name; every
        /// failure here ends in onFail.
        /// </summary>
        private void shareByIp(string flog, string date, string Archive)
        {
            // The service address is the serviceBaseUrl setting of JalteLor.exe.config.
            string serviceBaseUrl = JalteLor.MainWindow.GetInstance().serviceBaseUrl;
            System.Threading.Thread t = new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    Common.GlobalConst.SAGER_REC_LOG("shareByIp start", Common.GlobalConst.DebugLevelType.Normal);
                    // Uses the shareWithPicShow.json endpoint rather than the
                    // shareWithPicShowNew.json used by the domain attempt.
                    flog = Common.RestfulServiceHelper.syncInvokeIncFile<string>(serviceBaseUrl, "shareWithPicShow.json", date + "会议纪要", Archive);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               if (flog == "false")
                               {
                                   // This delegate already runs on the UI thread, so this inner
                                   // Invoke runs onFail straight away.
                                   this.Dispatcher.Invoke(new System.Action(
                                        delegate
                                        {
                                            onFail();
                                        }
                                    ));
                               }
                               else
                               {
                                   JavaScriptSerializer jss = new JavaScriptSerializer();
                                   Response res = jss.Deserialize<Response>(flog);
                                   if (res.code == "0")
                                   {
                                       onSuccess(res.result);
                                   }
                                   else
                                   {
                                       onFail();
                                   }
                               }
                           }
                       ));
                }
                catch (Exception ex)
                {
                    Common.GlobalConst.SAGER_REC_LOG("shareByIp Error:\n" + ex.ToString(), Common.GlobalConst.DebugLevelType.Normal);
                    this.Dispatcher.Invoke(new System.Action(delegate { onFail(); }));
                }
            }
            ));
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }

        //匿名授课生成分享码
        public void UploadFileLocalNetWork(string Archive)
        {
            // Shows the loading view on the shared instance; the replies below go to this window's
            // own handlers.
            getInstence(1920, 1080).onStart();
            String flog = "false";
            // The service is reached at the local IP held by MainWindow on port 8090, and the
            // endpoint name below has no .json suffix.
            String serviceBaseUrl = "http://" + JalteLor.MainWindow.localNetIp+ ":8090/";
            Common.GlobalConst.SAGER_REC_LOG("局域网分享图片时传递给后台的URL地址：" + serviceBaseUrl, Common.GlobalConst.DebugLevelType.Normal);
            DateTime dt = DateTime.Now;
            string date = "";
            date += dt.ToString("yyyy");
            date += dt.ToString("MM");
            date += dt.ToString("dd");
            System.Threading.Thread t = new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {                    
                    flog = Common.RestfulServiceHelper.syncInvokeIncFile<string>(serviceBaseUrl, "shareWithPicShow", date + "会议纪要", Archive);
                    
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           delegate
                           {
                               if (flog == "false")
                               {
                                   this.Dispatcher.Invoke(new System.Action(
                                        delegate
                                        {
                                            onFailLocalNetWork();
                                        }
                                    ));
                               }
                               else
                               {
                                   JavaScriptSerializer jss = new JavaScriptSerializer();
                                   Response res = jss.Deserialize<Response>(flog);
                                   if (res.code == "0")
                                   {
                                       // This overload also shows the hotspot name and password,
                                       // so the phone can join the same network before scanning.
                                       onSuccess(res.result, JalteLor.MainWindow.wifiName, JalteLor.MainWindow.wifiPassword);
                                   }
                                   else
                                   {
                                       onFailLocalNetWork();
                                   }
                               }
                           }
                       ));
                }
                catch (Exception ex)
                {                   
                    Common.GlobalConst.SAGER_REC_LOG("UploadFileLocalNetWork Error:\n" + ex.ToString(), Common.GlobalConst.DebugLevelType.Normal);
                    this.Dispatcher.Invoke(new System.Action(delegate { onFailLocalNetWork(); }));
                }
            }));
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }
        public void onStart()
        {
            // Compact size for the loading view; onSuccess and onFail set their own sizes.
            this.allGrid.Width = 426;
            this.allGrid.Height = 350;
            this.loadingText.Text = "正在加载二维码，请稍后...";
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Starts the spinner and keeps its storyboard so the handlers can stop it later.
            sb = Rotate();
            this.loadShowView.Visibility = System.Windows.Visibility.Visible;
            this.codeShowView.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void onSuccess(string qrUrl)
        {           
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.codeImage.Source = createQRCode(qrUrl, 500, 500);
            // Relies on onStart having set sb; stops the spinner before the QR code view replaces
            // the loading view.
            sb.Remove(this.loading);
            this.wifiGrid.Visibility = Visibility.Collapsed;
            this.allGrid.Width = 620;
            this.allGrid.Height = 690;

            // Moves the close image to the top right of the enlarged 620 by 690 grid.
            imgExit.Margin = new System.Windows.Thickness(625, -32, -37, 690);

            this.loadShowView.Visibility = System.Windows.Visibility.Collapsed;
            this.textInfoFir.Text = "手机扫一扫，便捷分享";
            this.textInfoSec.Visibility = System.Windows.Visibility.Collapsed;
            this.codeShowView.Visibility = System.Windows.Visibility.Visible;
            if (sb != null)
            {
                sb.Remove(this.loading);
            }
        }       
        /// <summary>
        /// Shows the QR code with Wi-Fi details; the grid is 60 taller than in the other overload
        /// to fit wifiGrid.
        /// </summary>
        private void onSuccess(string qrUrl, String wifiName, String wifiPassword)
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.codeImage.Source = createQRCode(qrUrl, 500, 500);

            wifiGrid.Visibility = Visibility.Visible;
            this.allGrid.Width = 620;
            this.allGrid.Height = 750;
            this.wifiNameTb.Text = "无线热点：" + wifiName;
            this.wifiPasswordTb.Text = "无线密码：" + wifiPassword;

            this.loadShowView.Visibility = System.Windows.Visibility.Collapsed;
            this.textInfoFir.Text = "请将手机与本机连接至同一WIFI后扫码";
            this.textInfoSec.Visibility = System.Windows.Visibility.Visible;
            this.codeShowView.Visibility = System.Windows.Visibility.Visible;
        }
        public void onFail()
        {
            // Turns the loading view into an error view: a wider grid, a failure message, and a
            // tip icon in place of the spinner.
            this.allGrid.Width = 500;
            this.allGrid.Height = 350;

            imgExit.Margin = new System.Windows.Thickness(500, -32, -37, 350);

            this.loadingText.Text = "二维码加载失败，请检查网络后重试";
            // The spinner storyboard is removed only when MainWindow is not in local-network mode.
            if (!JalteLor.MainWindow.GetInstance().isLocalNetWork)
            {
                sb.Remove(this.loading);
            }
            this.loading.Source = new BitmapImage(new Uri("/img/1080P/ic_tip_120x120.png", UriKind.RelativeOrAbsolute));
        }

        public void onFailLocalNetWork()
        {
            this.allGrid.Width = 426;
            this.allGrid.Height = 350;
            // Makes loadShowView visible again so the failure text and tip icon appear even if
            // another view was showing.
            this.loadShowView.Visibility = Visibility.Visible;
            this.loadingText.Text = "二维码加载失败";
            if (!JalteLor.MainWindow.GetInstance().isLocalNetWork)
            {
                sb.Remove(this.loading);
            }
            this.loading.Source = new BitmapImage(new Uri("/img/1080P/ic_tip_120x120.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// A touch handler despite its name; Close raises Window_Closed, which clears scs.
        /// </summary>
        private void Image_MouseDown(object sender, TouchEventArgs e)
        {
            //关闭图片
            this.Close();
        }
        //生成二维码
        private ImageSource createQRCode(string content, int width, int height)
        {
            EncodingOptions options = null;
            BarcodeWriter barcodeWriter = null;
            // QR code with no quiet-zone margin, UTF-8 text and no ECI header; width and height
            // are the pixel size, 500 by 500 from onSuccess.
            options = new QrCodeEncodingOptions() { DisableECI = true, Width = width, Height = height, Margin = 0, CharacterSet = "UTF-8" };

            barcodeWriter = new BarcodeWriter();
            barcodeWriter.Format = BarcodeFormat.QR_CODE;
            barcodeWriter.Options = options;

            System.Drawing.Bitmap pic = barcodeWriter.Write(content);

            // GetHbitmap creates a GDI bitmap owned by the caller; after it is turned into a WPF
            // BitmapSource, DeleteObject releases the handle.
            IntPtr ip = pic.GetHbitmap();
            BitmapSource img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip,
                IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(ip);
            return img;
        }

        /// <summary>
        /// Win32 DeleteObject, used here to free the HBITMAP from GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern int DeleteObject(IntPtr o);

        //旋转动画
        public Storyboard Rotate()
        {
            Storyboard headStoryboard = new Storyboard();

            DoubleAnimation rotateDoubleAnimation = new DoubleAnimation();
            //把要旋转的image设为刚体
            RotateTransform rotateTransform = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = rotateTransform;

            //设置重复次数
            headStoryboard.RepeatBehavior = RepeatBehavior.Forever;
            // A two-second turn at speed ratio 2 makes one full rotation per second, repeated
            // forever.
            headStoryboard.SpeedRatio = 2.0;


            rotateDoubleAnimation.From = 0;//开始角度
            rotateDoubleAnimation.To = 360;//结束角度
            rotateDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(2));//动画时间


            //设置要被动作化的图像
            Storyboard.SetTarget(rotateDoubleAnimation, loading);

            //添加动画绑定属性，这里把动画绑定为该Image的旋转
            Storyboard.SetTargetProperty(rotateDoubleAnimation, new PropertyPath("RenderTransform.Angle"));


            headStoryboard.Children.Add(rotateDoubleAnimation);
            // The second argument makes the storyboard controllable, which is what lets the later
            // sb.Remove(loading) calls stop it.
            headStoryboard.Begin(loading, true); //true 当动画停止时, 保持动画的最后值。

            return headStoryboard;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the shared reference on close makes the next getInstence call build a new
            // window.
            if (scs != null)
            {
                scs = null;
            }
        }
        private void Grid_TouchDown(object sender, TouchEventArgs e)
        {
            // Counts this touch and marks it handled so the event goes no further up the element
            // tree.
            figurecount++;       
            e.Handled = true;
        }
        /// <summary>
        /// Closes only while the shared instance is set and clears it afterwards, so a second call
        /// does nothing.
        /// </summary>
        void CloseWindow()
        {
            if (scs != null)
            {
                Close();
                scs = null;
            }
        }
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            // Preview events run before bubbling ones, so the flag already reflects this lift; an
            // ordinary tap closes the window and disables wmd, and a five-finger lift only clears
            // the flag.
            if (!isFiveFingerOper)
            {
                this.CloseWindow();
                this.wmd.IsEnabled = false;
            }
            else
            {
                isFiveFingerOper = false;
            }
        }
        private void Grid_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            figurecount++;
        }
        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // Example: one touch counted by both down handlers gives 2, which is not a multiple of
            // 5, so Grid_TouchUp closes the window; a count of 0 also passes this test.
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

        private void Exit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closing through CloseWindow also clears the shared instance.
            this.CloseWindow();
        }
    }
}
