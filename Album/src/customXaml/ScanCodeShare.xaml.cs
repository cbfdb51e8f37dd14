/*
 * Uploads photos or an archive to a share service and shows the returned link as a QR code in one
 * shared window. Callers get the window through getInstence, then call one upload entry point:
 * UploadFileByDomain for a file list, UploadFile for an archive, or UploadFileLocalNetWork for a
 * server on the local network. Each upload runs on a background thread and hands its result back
 * to the UI thread with Dispatcher.Invoke, where a failed domain request falls through to an
 * IP-based request before onFail is shown. onSuccess draws the QR image and stops the spinner that
 * Rotate started in onStart, and closing the window clears the static instance so the next call
 * builds a fresh window.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using Album.util;
using System.Threading;
using ZXing.Common;
using ZXing.QrCode;
using System.Windows.Interop;
using System.Windows.Threading;
using Common;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Windows.Controls;
using RestSharp;

namespace Album.customXaml
{
    /// <summary>
    /// ScanCodeShare.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class ScanCodeShare : Window
    {
        /// <summary>
        /// Spinner storyboard created by Rotate; it stays null until onStart or Rotate runs, which
        /// is why onSuccess and onFail check it before removing the animation.
        /// </summary>
        private Storyboard storyboard;
        /// <summary>
        /// GDI handle release, needed because Bitmap.GetHbitmap allocates a new HBITMAP that the
        /// managed Bitmap does not free.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// The single shared window, set by getInstence and cleared by closeScs, so Exist reports
        /// whether a window is currently alive.
        /// </summary>
        private static ScanCodeShare scs;

        /// <summary>
        /// Creates the window on the first call and returns the same object after that, until
        /// closeScs resets the field. There is no lock, so it is called from the UI thread that
        /// owns the window.
        /// </summary>
        public static ScanCodeShare getInstence()
        {
            if (scs == null)
            {
                scs = new ScanCodeShare();
            }
            return scs;
        }

        /// <summary>
        /// True only between a getInstence call and the next closeScs.
        /// </summary>
        public static Boolean Exist()
        {
            if (scs != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// The loading panel starts hidden when GlobalConst.isLocalNetWork is true and visible
        /// otherwise; the upload paths switch it again through onStart or the fail handlers.
        /// </summary>
        public ScanCodeShare()
        {
            InitializeComponent();
            if (GlobalConst.isLocalNetWork == true)
            {
                loadShowView.Visibility = Visibility.Collapsed;

            }
            else
            {
                loadShowView.Visibility = Visibility.Visible;
            }
        }

        public void UploadFileByDomain(List<string> attachments)
        {
            // onStart resets the text, starts the spinner and shows the loading panel before any
            // request is sent.
            onStart();
            Thread t1 = new Thread(() =>
            {
                try
                {
                    // Queued with BeginInvoke rather than Invoke so the worker does not wait while
                    // the window is shown modally; the later Dispatcher.Invoke calls still run
                    // because ShowDialog pumps the same dispatcher.
                    Dispatcher.BeginInvoke(new Action(() => ShowDialog()));
                    RestClient client = new RestClient("http://qrshare.example/RestfulServices/shareWithFilelist.json");
                    RestRequest request = new RestRequest(Method.POST);
                    request.AddHeader("Cache-Control", "no-cache");
                    request.AddHeader("content-type", "multipart/form-data");
                    // A null list still sends the request with only deviceID, and paths that do
                    // not exist on disk are skipped without notice, so an empty form can be
                    // posted.
                    if (attachments != null)
                    {
                        foreach (string file in attachments)
                        {
                            if (File.Exists(file))
                            {
                                request.AddFile("file", file);
                            }
                        }
                    }
                    // Every request carries deviceID 1 as a form field.
                    request.AddParameter("deviceID", 1);
                    // Execute is synchronous, which is why the whole request runs on its own
                    // thread instead of the UI thread.
                    IRestResponse response = client.Execute(request);
                    string content = response.Content;
                    // The status check and all UI updates run on the UI thread, because onSuccess
                    // and UploadFileByIp touch window controls.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // A non-200 status or a result code other than "0" retries the same file
                        // list against the IP endpoint; only code "0" counts as success, and
                        // result.result is the text encoded into the QR code.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            UploadFileByIp(attachments);
                        }
                        else
                        {
                            JavaScriptSerializer js = new JavaScriptSerializer();
                            Common.Response result = js.Deserialize<Common.Response>(content);
                            if (result.code == "0")
                            {
                                onSuccess(result.result);

                            }
                            else
                            {
                                UploadFileByIp(attachments);
                            }
                        }
                    }));
                }
                catch (Exception e1)
                {
                    LogHelper.WriteLog(e1.Message);
                    // Exceptions from the request, such as network errors, also fall back to the
                    // IP endpoint, started from the UI thread.
                    Dispatcher.Invoke(new Action(() => UploadFileByIp(attachments)));
                }

            });
            t1.SetApartmentState(ApartmentState.STA);
            t1.IsBackground = true;
            t1.Start();
        }

        /// <summary>
        /// Second attempt for UploadFileByDomain with the same form layout but another server. It
        /// does not call onStart again, so the spinner from the first attempt keeps running until
        /// onSuccess or onFail.
        /// </summary>
        void UploadFileByIp(List<string> attachments)
        {
            Thread t1 = new Thread(() =>
            {
                try
                {
                    RestClient client = new RestClient("http://203.0.113.10/RestfulServices/shareWithFilelist.json");
                    RestRequest request = new RestRequest(Method.POST);
                    request.AddHeader("Cache-Control", "no-cache");
                    request.AddHeader("content-type", "multipart/form-data");
                    if (attachments != null)
                    {
                        foreach (string file in attachments)
                        {
                            // Each path is logged, followed by a second log entry when the file
                            // exists, so skipped files can be found in the log.
                            LogHelper.WriteLog(file);
                            if (File.Exists(file))
                            {
                                LogHelper.WriteLog("======文件存在======");
                                request.AddFile("file", file);
                            }
                        }
                    }
                    request.AddParameter("deviceID", 1);
                    IRestResponse response = client.Execute(request);
                    string content = response.Content;
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            // Last attempt for a file list: any failure here ends in onFail with
                            // no further retry.
                            onFail();
                        }
                        else
                        {
                            JavaScriptSerializer js = new JavaScriptSerializer();
                            Common.Response result = js.Deserialize<Common.Response>(content);
                            if (result.code == "0")
                            {
                                onSuccess(result.result);
                            }
                            else
                            {
                                onFail();
                            }
                        }
                    }));



                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e.Message);
                    Dispatcher.Invoke(new Action(() => onFail()));
                }
            });
            t1.SetApartmentState(ApartmentState.STA);
            t1.IsBackground = true;
            t1.Start();
        }
        /// <summary>
        /// Sends an archive to a service at GlobalConst.localNetIp on port 8090. Unlike the other
        /// paths it neither calls onStart nor shows the window itself.
        /// </summary>
        public void UploadFileLocalNetWork(String Archive)
        {
            // A reply equal to "false" is handled below as a failed request.
            String flog = "false";
            String serviceBaseUrl = "http://" + GlobalConst.localNetIp + ":8090/";
            LogHelper.WriteLog("二维码分享网址:" + serviceBaseUrl);
            // The date is built from a four-digit year, two-digit month and two-digit day, giving
            // an eight-digit prefix that is joined with a fixed suffix to form the share title.
            DateTime dt = DateTime.Now;
            String date = "";
            date += dt.ToString("yyyy");
            date += dt.ToString("MM");
            date += dt.ToString("dd");
            Thread t1 = new Thread(() =>
            {
                try
                {

                    // syncInvokeIncFile takes base URL, service name, title and archive; its
                    // string reply is either "false" or a JSON body deserialized into
                    // Common.Response.
                    flog = Common.RestfulServiceHelper.syncInvokeIncFile<String>(serviceBaseUrl, "shareWithPicShow",
                       date + "照片分享", Archive);

                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            if (flog.ToString() != "false")
                            {

                                LogHelper.WriteLog("开始请求Java包:flog" + flog.ToString());
                                JavaScriptSerializer js = new JavaScriptSerializer();
                                Common.Response result = js.Deserialize<Common.Response>(flog);
                                if (result.code == "0")
                                {
                                    // On success the QR code is shown with the Wi-Fi name and
                                    // password from MainWindow, since the phone must join the same
                                    // network to reach the local server.
                                    onSuccess(result.result, MainWindow.wifiName, MainWindow.wifiPassword);
                                    LogHelper.WriteLog("请求Java包成功,response=" + result.code);
                                }
                                else
                                {
                                    // onFailLocalNetWork switches back to the loading panel and
                                    // shows the tip icon; this path has no retry.
                                    onFailLocalNetWork();
                                    LogHelper.WriteLog("请求Java包失败,response=" + result.code);
                                }

                            }
                            else
                            {
                                LogHelper.WriteLog("请求失败:flog=" + flog.ToString());
                                onFailLocalNetWork();
                            }


                        }));



                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e.Message);
                    Dispatcher.Invoke(new Action(() => onFailLocalNetWork()));
                }

            });
            // Background threads do not keep the process alive after the application's foreground
            // threads end.
            t1.SetApartmentState(ApartmentState.STA);
            t1.IsBackground = true;
            t1.Start();
        }
        /// <summary>
        /// Puts the window into its loading state: restores the loading text, restarts the spinner
        /// through Rotate, which builds a new storyboard each time, and hides the QR panel.
        /// </summary>
        public void onStart()
        {
            loadingText.Text = "正在加载二维码，请稍后...";
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Rotate();
            loadShowView.Visibility = Visibility.Visible;
            codeShowView.Visibility = Visibility.Collapsed;
        }
        //照片时分享
        public void UploadFile(String Archive)
        {
            onStart();
            // flog and date are passed by value into shareByDomain and on to shareByIp, so the IP
            // attempt uses the same title.
            String flog = "false";
            DateTime dt = DateTime.Now;
            String date = "";
            date += dt.ToString("yyyy");
            date += dt.ToString("MM");
            date += dt.ToString("dd");



            // The domain service is tried first; shareByDomain hands off to shareByIp on any
            // failure.
            shareByDomain(flog, date, Archive);

        }
        /// <summary>
        /// Fallback for UploadFile, using the ShareIpServiceUrl app setting and the service name
        /// shareWithPicShow.json; failure here ends in onFail.
        /// </summary>
        void shareByIp(String flog, String date, String Archive)
        {
            Thread t1 = new Thread(() =>
             {
                 try
                 {

                     // The flog parameter is overwritten with the reply from this call.
                     flog = Common.RestfulServiceHelper.syncInvokeIncFile<String>(System.Configuration.ConfigurationManager.AppSettings["ShareIpServiceUrl"], "shareWithPicShow.json",
                        date + "照片分享", Archive);
                     Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                     {
                         if (flog.ToString() == "false")
                         {
                             // Failure is reported on the window returned by getInstence, which is
                             // this window while scs still refers to it.
                             Dispatcher.Invoke(
                                 new Action(() => ScanCodeShare.getInstence().onFail()));


                         }
                         else
                         {
                             JavaScriptSerializer js = new JavaScriptSerializer();
                             Common.Response result = js.Deserialize<Common.Response>(flog);
                             if (result.code == "0")
                             {
                                 onSuccess(result.result);

                             }
                             else
                             {

                                 ScanCodeShare.getInstence().onFail();

                             }

                         }
                     }));




                 }
                 catch (Exception e)
                 {
                     LogHelper.WriteLog(e.Message);
                     Dispatcher.Invoke(new Action(() => onFail()));
                 }

             });
            t1.SetApartmentState(ApartmentState.STA);
            t1.IsBackground = true;
            t1.Start();
        }

        /// <summary>
        /// First attempt for UploadFile, using the ShareDomainServiceUrl app setting and the
        /// service name shareWithPicShowNew.json.
        /// </summary>
        void shareByDomain(String flog, String date, String Archive)
        {
            Thread t1 = new Thread(() =>
           {
               try
               {

                   flog = Common.RestfulServiceHelper.syncInvokeIncFile<String>(System.Configuration.ConfigurationManager.AppSettings["ShareDomainServiceUrl"], "shareWithPicShowNew.json",
                      date + "照片分享", Archive);
                   Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Deserialization is skipped for the "false" marker, so result stays null
                        // and the null check sends it to the fallback.
                        Common.Response result = flog.ToString() != "false" ? new JavaScriptSerializer().Deserialize<Common.Response>(flog) : null;
                        if (result != null && result.code == "0")
                        {
                            onSuccess(result.result);

                        }
                        else
                        {
                            // The "false" marker or a non-zero code sends the upload on to the IP server.
                            // shareByIp then reports failure itself and tries nothing further.
                            shareByIp(flog, date, Archive);
                        }

                    }));

               }
               catch (Exception e)
               {
                   LogHelper.WriteLog(e.Message);
                   // An exception also falls back to shareByIp, passing the current flog, which
                   // still holds "false" if the call threw before assigning.
                   Dispatcher.Invoke(new Action(() => shareByIp(flog, date, Archive)));
               }

           });
            t1.SetApartmentState(ApartmentState.STA);
            t1.IsBackground = true;
            t1.Start();
        }
        /// <summary>
        /// Success view for internet uploads: draws qrUrl as a 500x500 QR image, hides the Wi-Fi
        /// details and the second hint, swaps the loading panel for the QR panel and removes the
        /// spinner animation.
        /// </summary>
        private void onSuccess(string qrUrl)
        {

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            codeImage.Source = createQRCode(qrUrl, 500, 500);
            wifiGrid.Visibility = Visibility.Collapsed;
            textInfoFir.Text = "手机扫一扫，便捷分享";
            textInfoSec.Visibility = Visibility.Collapsed;
            loadShowView.Visibility = Visibility.Collapsed;
            codeShowView.Visibility = Visibility.Visible;
            if (storyboard != null)
            {
                storyboard.Remove(loading);
            }
        }
        /// <summary>
        /// Success view for the local network path: the same QR image plus the Wi-Fi name, the
        /// password and the second hint line.
        /// </summary>
        private void onSuccess(string qrUrl, string wifiName, string wifiPassword)
        {


            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            codeImage.Source = createQRCode(qrUrl, 500, 500);
            wifiGrid.Visibility = Visibility.Visible;
            wifiNameTb.Text = "无线热点：" + wifiName;
            wifiPasswordTb.Text = "无线密码：" + wifiPassword;
            textInfoFir.Text = "请将手机与本机连接至同一WIFI后扫码";
            textInfoSec.Visibility = Visibility.Visible;
            loadShowView.Visibility = Visibility.Collapsed;
            codeShowView.Visibility = Visibility.Visible;


        }
        /// <summary>
        /// Shows the failure text and replaces the spinner image with the tip icon after stopping
        /// the animation; the loading panel set visible by onStart stays the visible one.
        /// </summary>
        public void onFail()
        {

            loadingText.Text = "二维码加载失败，请检查网络后重试";
            if (storyboard != null)
            {
                storyboard.Remove(loading);
            }
            // Pack-relative URI, resolved against the application's resources.
            loading.Source = new BitmapImage(new Uri("/drawable/ic_tip_120x120.png", UriKind.RelativeOrAbsolute));


        }
        /// <summary>
        /// Switches panels itself because on this path the window may not have gone through
        /// onStart.
        /// </summary>
        public void onFailLocalNetWork()
        {
            loadShowView.Visibility = Visibility.Visible;
            codeShowView.Visibility = Visibility.Collapsed;
            loadingText.Text = "二维码加载失败";
            loading.Source = new BitmapImage(new Uri("/drawable/ic_tip_120x120.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Closes the window and clears the shared instance so the next getInstence builds a fresh
        /// window. Called from both the close-image click and Window_Closed; scs is set to null
        /// only after Close returns.
        /// </summary>
        public void closeScs()
        {
            if (scs != null)
            {
                this.Close();
                scs = null;
            }
        }
        /// <summary>
        /// Clicking the close image closes the window through closeScs.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            /*窗口关闭时释放scs资源，避免再次显示二维码*/
            closeScs();
        }

        /// <summary>
        /// Encodes content as a UTF-8 QR code of the given pixel size with no quiet-zone margin,
        /// then converts the GDI bitmap into a WPF BitmapSource.
        /// </summary>
        private ImageSource createQRCode(string content, int width, int height)
        {
            EncodingOptions options = null;
            ZXing.BarcodeWriter write = null;
            // DisableECI keeps the ECI header out of the symbol, while CharacterSet still encodes
            // the text as UTF-8.
            options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = width,
                Height = height,
                Margin = 0
            };

            write = new ZXing.BarcodeWriter();
            write.Format = ZXing.BarcodeFormat.QR_CODE;
            write.Options = options;
            System.Drawing.Bitmap map = write.Write(content);
            // GetHbitmap creates a GDI handle whose pixels CreateBitmapSourceFromHBitmap copies;
            // DeleteObject then frees it, otherwise each QR code would hold one GDI object.
            IntPtr ip = map.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
           ip, IntPtr.Zero, Int32Rect.Empty,
           System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ip);
            return bitmapSource;

        }
        /// <summary>
        /// Builds an endless rotation for the loading image from 0 to 360 degrees over 2 seconds,
        /// played at SpeedRatio 2, so one turn takes about one second. The pivot is the image
        /// centre, taken from its Width and Height.
        /// </summary>
        public void Rotate()
        {
            storyboard = new Storyboard();
            DoubleAnimation doubleanimation = new DoubleAnimation();
            RotateTransform rotatetransform = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = rotatetransform;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.SpeedRatio = 2;
            doubleanimation.From = 0;
            doubleanimation.To = 360;
            doubleanimation.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(doubleanimation, loading);
            Storyboard.SetTargetProperty(doubleanimation, new PropertyPath("RenderTransform.Angle"));
            storyboard.Children.Add(doubleanimation);
            // Begin with isControllable set to true lets storyboard.Remove(loading) later stop and
            // detach the animation.
            storyboard.Begin(loading, true);
        }

        /// <summary>
        /// Closing the window by any means clears the shared instance.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            /*窗口关闭时释放scs资源，避免再次显示二维码*/
            closeScs();
        }



    }
}
