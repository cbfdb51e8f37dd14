/*
 * Uploads a file through RestfulServiceHelper and shows the returned share link as a QR code in
 * this window. UploadFile switches to a spinning loading view, then shareByDomain posts the file
 * on a background STA thread. If the reply is "false", the call throws, or the Response code is
 * not "0", shareByIp retries against the second endpoint, and its failure ends in onFail.
 * UploadFileLocalNetWork takes its own route to a local-network service and shows the Wi-Fi name
 * and password beside the code. Each reply is handled through the Dispatcher before any control is
 * changed, and one shared window is kept in scs until it closes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Common;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Threading;
using JalteLor.Properties;
using ZXing;
using ZXing.QrCode;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// ScanCodeShare.xaml 的交互逻辑
    /// </summary>
    public partial class ScanCodeShare : Window
    {
        /// <summary>
        /// Set by onStart through Rotate. The one-argument onSuccess, and onFail when
        /// MainWindow.isLocalNetWork is false, call Remove on it, so those paths expect onStart to
        /// have run first.
        /// </summary>
        private Storyboard sb;

        /// <summary>
        /// Shared window handed out by getInstence. Window_Closed and CloseWindow set it back to
        /// null, so the next call builds a new window.
        /// </summary>
        private static ScanCodeShare scs;
        /// <summary>
        /// createQRCode uses this to release the HBITMAP made by GetHbitmap once the BitmapSource
        /// has been built from it.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Width and height are applied only when the window is first created. A later
        /// getInstence(800, 600) returns the existing window at its original size.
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
        /// <summary>
        /// Reports whether a shared window is held, without creating one.
        /// </summary>
        public static Boolean Exist()
        {
            if (scs == null)
                return false;
            else
                return true;
        }
        public ScanCodeShare()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The window is shown before the upload starts, so the loading view is visible while the
        /// worker thread waits for the service.
        /// </summary>
        public void showScs(String path)
        {
            this.Show();
            UploadFile(path);
        }
        public void UploadFile(String Archive)
        {
            // Must run before the request so that sb exists when onSuccess or onFail later removes
            // the animation.
            onStart();
            
            String flog = "false";
            // The date is built as a four-digit year followed by a two-digit month and a two-digit
            // day. These eight characters are then joined with a fixed suffix to form the name
            // sent with the file.
            DateTime dtNowTime = DateTime.Now; 
            String date="";
            date+=dtNowTime.ToString("yyyy");
            date+=dtNowTime.ToString("MM");
            date+=dtNowTime.ToString("dd");
            shareByDomain(flog,date,Archive);
            

        }
        private void shareByDomain(String flog, String date, String Archive)
        {

            // syncInvokeIncFile blocks until the service answers, so it runs on its own thread to
            // keep the window responsive.
            Thread th = new Thread(delegate()
            {

                try
                {
                    // The reply is either the literal "false" or JSON that is read into Response.
                    // The same arguments are reused if this attempt fails.
                    flog = RestfulServiceHelper.syncInvokeIncFile<string>("http://share.example/GardeFenRestfulServices", "shareWithPicShow.json", date + "白板", Archive);
                    // Controls may only be changed on the window's thread, so the reply is handled
                    // inside Dispatcher.Invoke.
                    this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
                    {

                        if (flog == "false")
                        {
                            // This already runs on the dispatcher thread, so the nested Invoke
                            // runs shareByIp there directly.
                            this.Dispatcher.Invoke(new Action(delegate()
                            {
                                this.shareByIp(flog, date, Archive);
                            }));
                        }
                        else
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            Response rs = serializer.Deserialize<Response>(flog);
                            // Code "0" means success, and result holds the text encoded in the QR
                            // code. Any other code falls through to the second endpoint.
                            if (rs.code == "0")
                            {
                                this.onSuccess(rs.result);

                            }
                            else
                            {
                                this.shareByIp(flog, date, Archive);
                            }

                        }

                    }));
                }
                catch
                {
                    // An exception from the upload also moves on to shareByIp with the same date
                    // and file.
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        this.shareByIp(flog, date, Archive);
                    }));
                }

            });
            // IsBackground lets the process exit without waiting for a pending upload.
            th.SetApartmentState(ApartmentState.STA);

            th.IsBackground = true;

            th.Start();
        }

        /// <summary>
        /// Follows the same flow as shareByDomain against the second endpoint, but every failure
        /// ends in onFail, so UploadFile makes at most two upload attempts.
        /// </summary>
        private void shareByIp(String flog, String date, String Archive)
        {

            Thread th = new Thread(delegate()
            {

                try
                {
                    flog = RestfulServiceHelper.syncInvokeIncFile<string>("http://" + "203.0.113.36" + ":80/" + "GardeFenRestfulServices", "shareWithPicShow.json", date + "白板", Archive);
                    this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
                    {

                        if (flog == "false")
                        {
                            this.Dispatcher.Invoke(new Action(delegate()
                            {
                                this.onFail();
                            }));
                        }
                        else
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            Response rs = serializer.Deserialize<Response>(flog);
                            if (rs.code == "0")
                            {
                                this.onSuccess(rs.result);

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
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        this.onFail();
                    }));
                }

            });
            th.SetApartmentState(ApartmentState.STA);

            th.IsBackground = true;

            th.Start();
        }

        public void UploadFileLocalNetWork(String Archive)
        {
            String flog = "false";
            // The base URL comes from MainWindow.localNetIp on port 8090. The method name has no
            // .json suffix, unlike the other two calls.
            String serviceBaseUrl = "http://" + MainWindow.localNetIp + ":8090/";
            DateTime dtNowTime = DateTime.Now; 

            String date="";
            date+=dtNowTime.ToString("yyyy");
            date+=dtNowTime.ToString("MM");
            date+=dtNowTime.ToString("dd");
            // Unlike UploadFile, this path does not call onStart. Its success and failure handlers
            // never touch sb.
            Thread th = new Thread(delegate()
            {

                try
                {
                    flog = RestfulServiceHelper.syncInvokeIncFile<string>(serviceBaseUrl, "shareWithPicShow", date + "白板", Archive);
                    this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
                        {

                            if (flog == "false")
                            {
                                this.Dispatcher.Invoke(new Action(delegate()
                                {
                                    this.onFailLocalNetWork();
                                }));
                            }
                            else
                            {
                                JavaScriptSerializer serializer = new JavaScriptSerializer();
                                Response rs = serializer.Deserialize<Response>(flog);
                                if (rs.code == "0")
                                {
                                    // Success also shows the Wi-Fi credentials from MainWindow, so
                                    // a phone can join the same network before scanning.
                                    this.onSuccess(rs.result, MainWindow.wifiName, MainWindow.wifiPassword);

                                }
                                else
                                {
                                    this.onFailLocalNetWork();
                                }

                            }

                        }));
                }
                catch
                {
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        this.onFailLocalNetWork();
                    }));
                }

            });
            th.SetApartmentState(ApartmentState.STA);

            th.IsBackground = true;

            th.Start();
        }
        /// <summary>
        /// Sets the panel to the 426x350 loading size, starts the spinner, and hides the code view.
        /// </summary>
        public void onStart() {
            allGrid.Width=426;
            allGrid.Height=350;
            loadingText.Text="正在加载二维码，请稍后...";
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            sb = Rotate();
            loadShowView.Visibility = System.Windows.Visibility.Visible;
            codeShowView.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Renders a 500x500 QR code, stops the spinner, hides the Wi-Fi rows and grows the panel
        /// to 620x690. sb must already be set here.
        /// </summary>
        private void onSuccess(String qrUrl)
        { 
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;  
            codeImage.Source = createQRCode(qrUrl, 500, 500);
            sb.Remove(loading);
            wifiGrid.Visibility = System.Windows.Visibility.Collapsed;
            allGrid.Width = 620;
            allGrid.Height = 690;
            loadShowView.Visibility = System.Windows.Visibility.Collapsed;
            textInfoFir.Text = "手机扫一扫，便捷分享";
            textInfoSec.Visibility = System.Windows.Visibility.Collapsed;
            codeShowView.Visibility = System.Windows.Visibility.Visible;
           
            if (sb != null)
            {
                sb.Remove(loading);
            }
        }
        /// <summary>
        /// The panel is 750 high instead of 690 to fit the Wi-Fi rows, and the second info line is
        /// shown. The spinner storyboard is left untouched.
        /// </summary>
        private void onSuccess(String qrUrl,String wifiName,String wifiPassword)
        { 
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;  
            codeImage.Source = createQRCode(qrUrl, 500, 500);
            wifiGrid.Visibility = System.Windows.Visibility.Visible;
            allGrid.Width = 620;
            allGrid.Height = 750;
            wifiNameTb.Text="无线热点："+wifiName;
            wifiPasswordTb.Text="无线密码："+wifiPassword;
            loadShowView.Visibility = System.Windows.Visibility.Collapsed;
            textInfoFir.Text = "请将手机与本机连接至同一WIFI后扫码";
            textInfoSec.Visibility = System.Windows.Visibility.Visible;
            codeShowView.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Returns to the loading-size panel with failure text and swaps the spinner image for a
        /// tip icon. The storyboard is removed only when MainWindow.isLocalNetWork is false.
        /// </summary>
        public void onFail()
        {
            allGrid.Width=426;
            allGrid.Height=350;
            loadingText.Text="二维码加载失败，请检查网络后重试";
            if (MainWindow.isLocalNetWork==false) {
                sb.Remove(loading);
            }
            loading.Source=ImageConvert.BitmapToBitmapImage(JalteLor.Properties.Resources.ic_tip_120x120);
        }
        /// <summary>
        /// Makes the loading view visible again with failure text and the tip icon, leaving any
        /// animation as it is.
        /// </summary>
        public void onFailLocalNetWork()
        {
            allGrid.Width=426;
            allGrid.Height=350;
            loadShowView.Visibility = System.Windows.Visibility.Visible;
            loadingText.Text="二维码加载失败";
            loading.Source=ImageConvert.BitmapToBitmapImage(JalteLor.Properties.Resources.ic_tip_120x120);
            
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// ZXing draws a System.Drawing bitmap at width x height with no margin. The content is
        /// encoded as UTF-8 so non-ASCII text survives. The bitmap then becomes a WPF BitmapSource
        /// through an HBITMAP.
        /// </summary>
        private ImageSource createQRCode(String content, int width, int height)
        {

            var options = new QrCodeEncodingOptions();
            options.DisableECI = true;
            options.CharacterSet = "UTF-8";
            options.Width = width;
            options.Height = height;
            options.Margin = 0;
            BarcodeWriter writer = null;
            writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            System.Drawing.Bitmap bp = writer.Write(content);


            IntPtr ip = bp.GetHbitmap();
            BitmapSource bitmapSource =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            ip, IntPtr.Zero, Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // GetHbitmap creates a GDI object that the garbage collector does not release, so it
            // is deleted here after conversion.
            DeleteObject(ip);
            return bitmapSource;
        }
        /// <summary>
        /// Turns loading from 0 to 360 degrees over 2 seconds; SpeedRatio 2 makes each turn take
        /// about one second, repeating forever. Begin is called with isControllable true so that
        /// sb.Remove(loading) can stop it later.
        /// </summary>
        public Storyboard Rotate()
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            // The pivot is half of loading.Width and loading.Height, so both must be set for the
            // image to spin around its centre.
            RotateTransform rt = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = rt;

            sb.RepeatBehavior = RepeatBehavior.Forever;//设置重复次数
            sb.SpeedRatio = 2;
            da.From = 0;
            da.To = 360;
            da.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(da, loading);//设置目标标称
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.Angle"));//设置目标属性
            sb.Children.Add(da);//添加动画
            sb.Begin(loading, true);//开始动画
            return sb;
        }

        /// <summary>
        /// Clears the shared reference so that getInstence builds a new window next time.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (scs != null)
            {
                scs = null;
            }
        }
        /// <summary>
        /// Counts touch-downs since the last preview touch-up. Both Grid_PreviewTouchDown and
        /// Grid_TouchDown add to it.
        /// </summary>
        private int figurecount = 0;
        private void Grid_TouchDown(object sender, TouchEventArgs e)
        {
            figurecount++;

            e.Handled = true;
        }
        /// <summary>
        /// Closes only while a shared window is held.
        /// </summary>
        private void CloseWindow()
        {
            if (scs != null)
            {
                this.Close();
                scs = null;
            }
        }
        private bool isFiveFingerOper = false;//是否是五指操作

        /// <summary>
        /// A touch that was not a five-finger gesture closes the window and disables wmd. A
        /// five-finger gesture only clears the flag, so the window stays open.
        /// </summary>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            if (!isFiveFingerOper)
            {
                CloseWindow();
                wmd.IsEnabled = false;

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

        /// <summary>
        /// Runs before Grid_TouchUp, so the flag is decided first. A count of 5 or 10 gives
        /// remainder 0 and sets the flag, as does a count of 0. The count is then reset for the
        /// next touch.
        /// </summary>
        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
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
