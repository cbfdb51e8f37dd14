/*
 * Runs a camera window that previews a chosen video input device, saves still photos, and starts
 * or stops an external recorder process for video. Cameras are found by matching DirectShow video
 * inputs against each device's Service value under the registry Enum key, both at start-up and on
 * USB insert or removal events. Every change goes through USBDeviceList, whose add and remove
 * notifications build or drop the device radio buttons and restart the preview on the UI thread.
 * Cmode carries the shared state: PhotoMode saves a rendered frame of vwvideo, VideoRecordMode
 * launches obs64.exe and moves to Recording, and a Snap press while Recording kills that process
 * and returns to VideoRecordMode. Photo_Loaded starts things in order: a thumbnail thread, the USB
 * watcher, a one-second timer for the first camera scan, and a UDP socket on local port 12881
 * whose 拍照 message triggers the same path as pressing Snap.
 */
using Album.common;
using Album.util;
using static Album.util.InheritClass;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Win32API;


using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;

namespace Album.customXaml
{
    /// <summary>
    /// Photo.xaml 的交互逻辑
    /// </summary> 
    public partial class Photo : Window
    {
        #region 属性
        /// <summary>
        /// Registered with a default of ScreenMode.None, so nothing is cropped or full screen until
        /// one of the two screen buttons sets it. Photo_Loaded binds two button images to it one
        /// way, SavePicture reads it to decide whether to black out the bands, and the recorder
        /// arguments add the crop switch when it is not FullScreen.
        /// </summary>
        public static readonly DependencyProperty CurrenScreenModeProperty = DependencyProperty.Register("CurrenScreenMode", typeof(ScreenMode), typeof(Photo), new PropertyMetadata(ScreenMode.None));
        public ScreenMode CurrenScreenMode
        {
            get { return (ScreenMode)GetValue(CurrenScreenModeProperty); }
            set { SetValue(CurrenScreenModeProperty, value); }
        }
        #endregion

        #region 事件

        /// <summary>
        /// Raised from ReverseNum's timer thread when a countdown reaches zero. The handler
        /// attached in the constructor marshals to the UI thread before calling TakeAPhoto, because
        /// the controls it touches belong to that thread.
        /// </summary>
        private event EventHandler TimeOver;
        #endregion

        #region 变量
        /// <summary>
        /// Static, so one lock is shared by every Photo instance in the process. It keeps the add
        /// and remove handlers from interleaving when scan results and USB events arrive on
        /// different threads at the same time.
        /// </summary>
        private static object obj = new object();
        private IntPtr HideObs;
        /// <summary>
        /// A fresh socket is created, bound to local port 12883, used for one datagram and closed,
        /// each time a minScreen or maxScreen message is sent.
        /// </summary>
        private static Socket serverObs;
        /// <summary>
        /// The mode state machine: PhotoMode saves stills, VideoRecordMode is armed to record, and
        /// Recording means the external recorder is running. Snap, the mode labels and the device
        /// handlers all branch on it.
        /// </summary>
        public CameraMode Cmode;
        private FrameWorkType frameworktype;
        public string ImageSourcePath;
        /// <summary>
        /// Read only in Cam_NewFrame; when it holds exactly one pair, the key is passed to
        /// mergefile as the video input and the value as the audio input.
        /// </summary>
        private Dictionary<string, string> mergeFileInfo;
        /// <summary>
        /// Set when Back is pressed, so a countdown that ends while the window is closing does not
        /// save a photo. It is reset to false only when RecordingWarning refuses to leave.
        /// </summary>
        private bool Interupt;
        /// <summary>
        /// True while TakeAPhoto runs and from the moment setDisableWhenDelayPhoto locks the
        /// controls. ReceiveData ignores the voice command while it is set.
        /// </summary>
        private bool PhotoTaking;
        private MyList<USBVideoDevice> USBDeviceList;
        /// <summary>
        /// The UDP receive thread waits on this after dispatching a voice-triggered Snap.
        /// setEnableAfterDelayPhoto sets it, which lets exactly one waiting thread go on and then
        /// resets.
        /// </summary>
        private AutoResetEvent AREvent;
        /// <summary>
        /// Number used by PictureHandler to pick the rows it blacks out: rows with Y up to and
        /// including this value at the top, and rows within this distance of the bottom edge.
        /// </summary>
        private int BalckHeight;
        private AForge.Video.DirectShow.FilterInfoCollection videoDevices;
        /// <summary>
        /// Opened only to read VideoCapabilities for the resolution list and defaults. Back_MouseUp
        /// stops it and drops the reference before closing.
        /// </summary>
        private AForge.Video.DirectShow.VideoCaptureDevice videoDevice;
        private AForge.Video.FFMPEG.VideoFileWriter writer;
        private Socket client;
        /// <summary>
        /// Runs ReceiveData in the background. Closing client is what actually ends its loop,
        /// through the ObjectDisposedException branch.
        /// </summary>
        private Thread recThread;
        /// <summary>
        /// Replaced on every RecordingWarning call; each instance hides the warning panel once, two
        /// seconds after it is shown.
        /// </summary>
        private System.Timers.Timer ErrorTimer;
        /// <summary>
        /// Shared by RestartPhotoCamera and StopPhotoCamera so a stop cannot run in the middle of a
        /// restart's device selection, or the other way round.
        /// </summary>
        private object RestartAndStopLocker;
        #endregion

        #region 构造函数
        public Photo()
        {
            // Fields are set before InitializeComponent so that any handler raised while the XAML
            // loads sees initialised lists, the event and the lock.
            HideObs = IntPtr.Zero;
            Cmode = CameraMode.PhotoMode;
            mergeFileInfo = new Dictionary<string, string>();
            Interupt = false;
            PhotoTaking = false;
            USBDeviceList = new MyList<USBVideoDevice>();
            AREvent = new AutoResetEvent(false);
            BalckHeight = 58;
            client = null;
            ErrorTimer = null;
            RestartAndStopLocker = new object();
            InitializeComponent();
            // TimeOver is raised on a System.Timers thread, so Dispatcher.Invoke is needed to run
            // TakeAPhoto where the WPF controls can be touched. Invoke blocks the timer thread
            // until the photo is taken.
            TimeOver += (o, e) =>
            {
                Dispatcher.Invoke(new Action(() => { TakeAPhoto(o, e); }));
            };
            MouseDown += Photo_MouseDown;
            Loaded += Photo_Loaded;
            // Every change to the device list, whether from GetAllCamDev or USBEventHandler,
            // reaches the UI only through these two handlers.
            USBDeviceList.AddInform += USBDeviceList_AddInform;
            USBDeviceList.RemoveInform += USBDeviceList_RemoveInform;
        }
        #endregion

        #region 方法
        /// <summary>
        /// Removes the radio button of the device passed as sender. If that device was the active
        /// one, it also closes the preview and, during a recording, stops the recorder and later
        /// falls back to VideoRecordMode. The Count checks read the list as the notification leaves
        /// it.
        /// </summary>
        private void USBDeviceList_RemoveInform(object sender, EventArgs e)
        {
            // Invoke inside the lock holds the lock until the UI thread has finished the whole
            // update, so a following add or remove sees the panel already changed.
            lock (obj)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // Looks the radio up by matching its Tag with the device's DeviceID, which is
                    // why both ways of building a DeviceID have to produce the same text for one
                    // camera.
                    var radio = GetChildOfGrid(DevicesSP, (USBVideoDevice)sender);
                    if (radio.IsChecked == true)
                    {
                        captureDevice.Close();
                        // A camera unplugged during a recording: the recorder is killed, Snap goes
                        // back to the record icon, and a one-second timer restores the armed
                        // state.
                        if (Cmode == CameraMode.Recording)
                        {
                            killProcess("obs64");
                            Snap.Source = new BitmapImage(new Uri("/drawable/Recorder.png", UriKind.Relative));
                            killProcess("obs64");
                            // DispatcherTimer ticks on the UI thread, so the lambda can touch
                            // controls directly; stopping on the first tick makes it one-shot.
                            DispatcherTimer timer = new DispatcherTimer();
                            timer.Interval = TimeSpan.FromMilliseconds(1000);
                            timer.Tick += (s, e1) =>
                            {
                                timer.Stop();
                                Cmode = CameraMode.VideoRecordMode;
                                // MygetLastCreatedFile can return null; then Finfo.FullName throws
                                // inside the try, bim stays null, and the generic video icon is
                                // shown instead of a thumbnail.
                                var Finfo = FileUtils.MygetLastCreatedFile(GlobalConst.DEFAULT_DCIM_PATH, GlobalConst.videoType);
                                Bitmap bim = null;
                                try
                                {
                                    bim = WindowsThumbnailProvider.GetThumbnail(Finfo.FullName, 200, 160, ThumbnailOptions.ThumbnailOnly);
                                }
                                catch { }
                                if (bim != null)
                                {
                                    ThumbnailPic.Source = CommonMethods.BitmapToImageSource(bim);
                                }
                                else
                                {
                                    ThumbnailPic.Source = new BitmapImage(new Uri("/drawable/file_detail_video_icon.png", UriKind.Relative));
                                }
                                if (Finfo != null)
                                    ImageSourcePath = Finfo.FullName;
                                RecordIcon.Visibility = Visibility.Visible;
                                setEnableAfterDelayPhoto();
                                // setEnableAfterDelayPhoto re-enables everything, so the delay,
                                // resolution and mirror controls, which only apply to photos, are
                                // disabled again right after it while the mode is VideoRecordMode.
                                if (Cmode == CameraMode.VideoRecordMode)
                                {
                                    CommonMethods.SetDisable(DelaySP);
                                    CommonMethods.SetDisable(ResolutionSP);
                                    CommonMethods.SetDisable(CopeMode);
                                }
                            };
                            timer.Start();
                        }
                    }







                    // Moves the checked state to the next radio before this one is removed, so
                    // another camera stays selected. Checking it raises child_Checked, which
                    // restarts the preview on that device. Nothing changes if the removed radio
                    // was not checked.
                    SetCycleChecked(radio, "DeviceGroup", DevicesSP);
                    DevicesSP.Children.Remove(radio);
                    // No cameras left: the preview stops with its controls enabled, then the other
                    // controls are locked and the no-camera warning is shown.
                    if (USBDeviceList.Count == 0)
                    {
                        StopPhotoCamera(false);
                        captureDevice.Close();
                        setDisableWhenDelayPhoto();
                        NoCameraWarningPanel.Visibility = Visibility.Visible;
                        if (Cmode == CameraMode.Recording)
                        {
                            killProcess("obs64");
                            RecordingInterupted();
                        }
                    }
                    // The device selector is only worth showing when there is a choice; with one
                    // camera both the button and the dropdown list are hidden.
                    if (USBDeviceList.Count == 1)
                    {
                        DeviceSeleSP.Visibility = Visibility.Hidden;
                        DevList.Visibility = Visibility.Hidden;
                    }
                    else if (USBDeviceList.Count > 1)
                    {
                        DeviceSeleSP.Visibility = Visibility.Visible;
                    }
                }));
            }
        }

        /// <summary>
        /// Creates a radio button for the device passed as sender and puts it at the top of
        /// DevicesSP. The first camera found is also checked and started here directly.
        /// </summary>
        private void USBDeviceList_AddInform(object sender, EventArgs e)
        {
            lock (obj)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    RadioButton rb;
                    rb = CreateChildOfGrid((USBVideoDevice)sender);
                    // Only a radio added to an empty panel is checked. Its IsChecked is set before
                    // child_Checked is attached below, so no handler runs; that is why the
                    // single-camera case starts the preview explicitly further down.
                    if (DevicesSP.Children.Count == 0)
                    {
                        rb.IsChecked = true;
                    }

                    rb.SetResourceReference(Control.TemplateProperty, "CommonRadioButton");
                    rb.Margin = new Thickness(20, 5, 20, 5);
                    rb.Checked += child_Checked;
                    // Inserting at index 0 makes the panel the reverse of the order in which
                    // devices were added. SetCycleChecked and the recording label logic both
                    // depend on that order.
                    DevicesSP.Children.Insert(0, rb);
                    if (USBDeviceList.Count == 1)
                    {
                        // The Tag holds the DeviceID, which RestartPhotoCamera matches
                        // case-insensitively against the DeviceIDs it rebuilds from the current
                        // DirectShow list.
                        RestartPhotoCamera(rb.Tag.ToString());
                        DeviceSeleSP.Visibility = Visibility.Hidden;
                        DevList.Visibility = Visibility.Hidden;
                    }
                    else if (USBDeviceList.Count > 1)
                    {
                        DeviceSeleSP.Visibility = Visibility.Visible;
                    }
                    setEnableAfterDelayPhoto();
                    // Same re-disable as in the remove handler: setEnableAfterDelayPhoto has just
                    // enabled the photo-only controls, and video mode needs them off.
                    if (Cmode == CameraMode.VideoRecordMode)
                    {
                        CommonMethods.SetDisable(DelaySP);
                        CommonMethods.SetDisable(ResolutionSP);
                        CommonMethods.SetDisable(CopeMode);
                    }
                    // Hides the no-camera warning 1.5 seconds after a camera appears; setting
                    // IsEnabled to false on the first tick makes the timer one-shot.
                    var timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 1500);
                    timer.Tick += (s, e1) =>
                    {
                        timer.IsEnabled = false;
                        NoCameraWarningPanel.Visibility = Visibility.Hidden;
                    };
                    timer.IsEnabled = true;
                }));
            }
        }

        /// <summary>
        /// Runs when the user picks another camera radio, or when SetCycleChecked moves the
        /// selection after a removal. The preview is stopped with the mask hidden and restarted on
        /// the device named by the radio's Tag.
        /// </summary>
        private void child_Checked(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteLog(DateTime.Now + ":" + "child_Checked");
            var child = (RadioButton)sender;
            var content = child.Content.ToString();

            DevList.Visibility = Visibility.Hidden;
            StopPhotoCamera(false);
            RestartPhotoCamera(child.Tag.ToString());
        }

        public delegate DirectShowLib.DsDevice[] GetDevices_Async(Guid fc);

        /// <summary>
        /// Each call enumerates the DirectShow category again, and Select(d =&gt; d).ToArray()
        /// returns a new array. Indexes from two calls refer to the same device only if the set of
        /// devices did not change between the calls.
        /// </summary>
        private DirectShowLib.DsDevice[] GetDevices(Guid filterCategory)
        {
            return
                 DirectShowLib.DsDevice.GetDevicesOfCat(filterCategory)
                     .Select(d => d)
                     .ToArray();
        }

        /// <summary>
        /// Sets up the window once it is loaded. Any exception outside the socket setup is logged
        /// and closes the window.
        /// </summary>
        private void Photo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Finds the newest photo or video in the DCIM folder off the UI thread, builds its
                // thumbnail, and hands the result back with BeginInvoke. An STA apartment is set
                // because the thumbnail call goes through the Windows shell.
                var thumbnailThread = new Thread(() =>
                {

                    var Finfo = FileUtils.MygetLastCreatedFile(GlobalConst.DEFAULT_DCIM_PATH, GlobalConst.imgType.Concat(GlobalConst.videoType).ToArray());
                    if (Finfo != null)
                    {

                        Bitmap bim = null;
                        try
                        {
                            // A failed thumbnail leaves bim null, which the UI step below turns
                            // into the video icon.
                            bim = WindowsThumbnailProvider.GetThumbnail(Finfo.FullName, 200, 160, ThumbnailOptions.ThumbnailOnly);
                        }
                        catch
                        {
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (bim != null)
                            {
                                ThumbnailPic.Source = CommonMethods.BitmapToImageSource(bim);
                            }
                            else
                            {
                                ThumbnailPic.Source = new BitmapImage(new Uri("/drawable/file_detail_video_icon.png", UriKind.Relative));
                            }
                            ImageSourcePath = Finfo.FullName;
                            // The extension decides frameworktype; a video also shows the record
                            // badge over the thumbnail. A file with no extension leaves
                            // frameworktype unchanged.
                            string ext = Finfo.Extension;
                            if (ext != "")
                            {
                                if (CommonMethods.stringInArray(ext, GlobalConst.imgType))
                                {
                                    frameworktype = FrameWorkType.Photo;
                                }
                                else if (CommonMethods.stringInArray(ext, GlobalConst.videoType))
                                {
                                    frameworktype = FrameWorkType.Video;
                                    RecordIcon.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    frameworktype = FrameWorkType.Null;
                                }
                            }
                        }));
                    }



                });
                thumbnailThread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive if the window closes before
                // it finishes.
                thumbnailThread.IsBackground = true;
                thumbnailThread.Start();

                var usbwatcher = USBWatcher.GetInstance();

                // The same handler is passed for both handler arguments, so insert and remove
                // events both reach USBEventHandler, which works out the kind of event from its
                // class name.
                usbwatcher.AddUSBEventWatcher(USBEventHandler, USBEventHandler, TimeSpan.FromSeconds(1));




                // One-shot, one-second timer. Its Elapsed runs GetAllCamDev on a thread-pool
                // thread, and the cameras it finds reach the UI through USBDeviceList_AddInform,
                // which dispatches.
                System.Timers.Timer timer = new System.Timers.Timer(1000);
                timer.AutoReset = false;
                timer.Elapsed += timer_Elapsed;
                timer.Start();

                // Both bindings pass three image paths to the converter, which chooses one from
                // CurrenScreenMode. The two arrays differ only in which slot holds the pressed
                // (MDown) image, so the two screen buttons always show opposite states.
                FullScreenImage.SetBinding(Image.SourceProperty, new Binding("CurrenScreenMode") { Source = this, Converter = new CurrentScreenModeToImageSource(), Mode = BindingMode.OneWay, ConverterParameter = new string[] { "/drawable/FullScreenMDown.png", "/drawable/FullScreen.png", "/drawable/FullScreen.png" } });
                CropScreenImage.SetBinding(Image.SourceProperty, new Binding("CurrenScreenMode") { Source = this, Converter = new CurrentScreenModeToImageSource(), Mode = BindingMode.OneWay, ConverterParameter = new string[] { "/drawable/ScreenCrop.png", "/drawable/ScreenCropMDown.png", "/drawable/ScreenCrop.png" } });

                // Starts the spinning animations for the loading mask and the saving panel. The
                // panels only become visible when other code shows them.
                CommonMethods.SetStoryboard_Rotate(LoadingPic, maskpanel);
                CommonMethods.SetStoryboard_Rotate(SavingPic, Savingpanel);

                if (USBDeviceList.Count == 1)
                {
                    DeviceSeleSP.Visibility = Visibility.Hidden;
                    DevList.Visibility = Visibility.Hidden;
                }
                else if (USBDeviceList.Count > 1)
                {
                    DeviceSeleSP.Visibility = Visibility.Visible;
                }
                try
                {
                    // Any earlier socket is closed before port 12881 is bound again. If the bind
                    // fails, the error is only logged and the window runs without voice commands.
                    if (client != null)
                    {
                        client.Close();
                    }
                    client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    //客户端IP地址  
                    client.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 12881));
                    //开启一个线程连接，必须的，否则主线程卡死  
                    recThread = new Thread(ReceiveData);
                    // The receive thread is a background thread, so a blocking ReceiveFrom does
                    // not keep the process running after the window closes.
                    recThread.SetApartmentState(ApartmentState.STA);
                    recThread.IsBackground = true;
                    recThread.Start();
                    LogHelper.WriteLog("语音助手Socket连接成功");


                }
                catch (Exception er)
                {
                    LogHelper.WriteLog(er.Message);
                }





            }
            catch (Exception ex)
            {
                // A failure while setting up the window closes it instead of leaving a
                // half-initialised camera view.
                LogHelper.WriteLog(ex.Message);
                Close();
            }
        }
        private void ReciveSocketMsg(object obj)
        {
        }
        /// <summary>
        /// Runs on a thread-pool thread. GetAllCamDev touches no controls itself; the list
        /// notifications dispatch the UI work.
        /// </summary>
        void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            GetAllCamDev();
        }






        /// <summary>
        /// Shows the crop bars unless full screen is selected, and always hides the loading mask.
        /// It is used after a recording stops, when the bars were hidden during recording.
        /// </summary>
        public void SetAutoScreen()
        {
            if (CurrenScreenMode == ScreenMode.FullScreen)
            {
                TopCrop.Visibility = Visibility.Hidden;
                BottomCrop.Visibility = Visibility.Hidden;
                maskpanel.Visibility = Visibility.Hidden;

            }
            else
            {
                TopCrop.Visibility = Visibility.Visible;
                BottomCrop.Visibility = Visibility.Visible;
                maskpanel.Visibility = Visibility.Hidden;

            }
        }
        /// <summary>
        /// Builds the initial camera list. Each DirectShow video input is turned into a registry
        /// key, kept only if its Service marks it as a camera, given a DeviceID, and then added to
        /// USBDeviceList one at a time.
        /// </summary>
        private void GetAllCamDev()
        {

            var _devices = GetVideoDevices();
            string[] DeviceInstancePath = new string[_devices.Length];
            string[] CurrentDevicePath = new string[_devices.Length];
            int i = 0;
            List<USBVideoDevice> LUD = new List<USBVideoDevice>();
            foreach (var dev in _devices)
            {
                try
                {
                    // The second and third '#' segments of the DirectShow path become the registry
                    // key. For example, "x#seg1#seg2#y" gives the text USB\\seg1\\seg2, which
                    // GetCamDev collapses to USB\seg1\seg2. A path with fewer segments throws, and
                    // the catch skips that device.
                    DeviceInstancePath[i] = "USB\\\\" + dev.DevicePath.Split('#')[1] + "\\\\" + dev.DevicePath.Split('#')[2];
                    CurrentDevicePath[i] = dev.DevicePath;

                }
                catch
                {
                    continue;
                }
                DeviceInstancePath[i] = DeviceInstancePath[i].ToUpper();



                // GetCamDev returns null unless the key's Service value is usbvideo or lvuvc64, so
                // every other video input is left out.
                var UV_Dev = GetCamDev(DeviceInstancePath[i], USBOpertaion.NONE);
                if (UV_Dev == null)
                {
                    continue;
                }
                // This GetCamDev overload leaves the name empty when the registry has no
                // FriendlyName, so the DirectShow name is used instead.
                if (UV_Dev.DeviceName == "")
                {
                    UV_Dev.DeviceName = dev.Name;
                }
                // The DeviceID is the name, a colon, and the text after the last colon of the
                // DirectShow path with every '#' replaced by "#22". For example, name "Cam" and
                // path "a:b#c" give "Cam:b#22c". RestartPhotoCamera rebuilds it the same way to
                // find the device again.
                UV_Dev.DeviceID = UV_Dev.DeviceName + ":" + dev.DevicePath.Replace("#", "#22").Split(':').Last();
                LUD.Add(UV_Dev);
                i++;
            }

            // If the DefaultCameraName setting names a found camera (compared without regard to
            // case), that camera is swapped to the front and relabelled 内置摄像头. For example, [A, B,
            // C] with the setting "c" becomes [C, B, A]. An empty setting skips this step.
            var DefaultName = CommonMethods.GetAppSettings("DefaultCameraName");
            if (DefaultName != "")
            {
                for (int k = 0; k < LUD.Count; k++)
                {
                    if (LUD[k].DeviceName.ToUpper() == DefaultName.ToUpper())
                    {
                        var TemSetting = LUD[k];
                        LUD[k] = LUD[0];
                        LUD[0] = TemSetting;
                        LUD[0].DeviceName = "内置摄像头";
                        break;
                    }
                }
            }
            // Each Add raises AddInform, which inserts at the top of the panel, so the first
            // camera in LUD ends up as the last radio. That first one is also the radio that gets
            // checked, because the panel is empty when it is added.
            foreach (var UDD in LUD)
            {
                USBDeviceList.Add(UDD);

            }

        }
        /// <summary>
        /// Same conversion as in GetAllCamDev but without upper-casing. RestartPhotoCamera calls it
        /// only when the path has more than two '#' segments, so the indexes exist.
        /// </summary>
        private string DevicePathToRegisterKey(string DevicePath)
        {
            string DeviceInstancePath = "USB\\\\" + DevicePath.Split('#')[1] + "\\\\" + DevicePath.Split('#')[2];
            return DeviceInstancePath;
        }
        /// <summary>
        /// Kills every running process whose name matches PN after trimming, without regard to
        /// case, then sleeps one second on the calling thread. When called from the UI thread, the
        /// window does not respond during that second.
        /// </summary>
        private void killProcess(string PN)
        {
            Process[] proceses = Process.GetProcesses();
            for (int j = 0; j < proceses.Length; j++)
                if (proceses[j].ProcessName.ToString().ToLower().Trim() == PN.ToLower().Trim())
                    proceses[j].Kill();
            Thread.Sleep(1000);
        }
        /// <summary>
        /// Blacks out only the top band of a copy made from a WPF image: rows 0 to BalckHeight
        /// inclusive, which is 59 rows at the value of 58. The cast throws if the source is not a
        /// BitmapSource.
        /// </summary>
        private System.Drawing.Bitmap PictureHandler(ImageSource Image, int Height)
        {
            var BitTemp = CommonMethods.BitmapFromSource((BitmapSource)Image);
            for (int X = 0; X < BitTemp.Width; X++)
                for (int Y = 0; Y < BitTemp.Height; Y++)
                {
                    if (Y <= BalckHeight)
                    {
                        var aa = BitTemp.GetPixel(X, Y);
                        int alpha = 0;
                        // The three-argument FromArgb takes red, green and blue with full alpha,
                        // so despite the variable's name each pixel becomes opaque black.
                        BitTemp.SetPixel(X, Y, System.Drawing.Color.FromArgb(alpha, alpha, alpha));
                    }
                }
            return BitTemp;

        }
        /// <summary>
        /// Changes the given bitmap in place and returns the same instance, blacking out a band at
        /// the top and one at the bottom. With a height of 1080 and a value of 58, rows 0 to 58 and
        /// rows 1022 to 1079 turn black. It works pixel by pixel through GetPixel and SetPixel.
        /// </summary>
        private System.Drawing.Bitmap PictureHandler(System.Drawing.Bitmap Image)
        {
            var BitTemp = Image;
            for (int X = 0; X < BitTemp.Width; X++)
                for (int Y = 0; Y < BitTemp.Height; Y++)
                {
                    if (Y <= BalckHeight)
                    {
                        var aa = BitTemp.GetPixel(X, Y);
                        int alpha = 0;
                        BitTemp.SetPixel(X, Y, System.Drawing.Color.FromArgb(alpha, alpha, alpha));
                    }
                    else if (Y >= BitTemp.Height - BalckHeight)
                    {
                        var aa = BitTemp.GetPixel(X, Y);
                        int alpha = 0;
                        BitTemp.SetPixel(X, Y, System.Drawing.Color.FromArgb(alpha, alpha, alpha));
                    }
                }
            return BitTemp;

        }
        /// <summary>
        /// Capturing the mouse makes Back_MouseUp arrive even if the pointer is released outside
        /// the button. Interupt is raised at once so a countdown that ends now does not save a
        /// photo.
        /// </summary>
        private void Back_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BackSP.CaptureMouse();
            Interupt = true;
        }
        /// <summary>
        /// Leaves the camera window. While recording, the warning is shown and the window stays,
        /// with Interupt cleared again. Otherwise the receive socket is closed, which ends
        /// ReceiveData, the recorder and the AForge device are stopped, and the window closes.
        /// BackSP is enabled again in every case.
        /// </summary>
        private void Back_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().Visibility = Visibility.Visible;

            CommonMethods.SetDisable(BackSP);
            Interupt = true;
            BackSP.ReleaseMouseCapture();
            try
            {
                if (RecordingWarning())
                {
                    Interupt = false;
                    return;
                }
                try
                {
                    recThread.Interrupt();
                    recThread = null;
                }
                catch { }
 

                // Closing the socket makes the blocked ReceiveFrom throw ObjectDisposedException,
                // which is the branch that ends the receive loop.
                client.Close();





                killProcess("obs64");
                this.Topmost = false;
                if (videoDevice != null)
                {
                    videoDevice.Stop();
                    videoDevice = null;
                }
                this.Close();


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Back_MouseUp" + ex.ToString());
            }
            finally
            {
                CommonMethods.SetEnable(BackSP);
            }
        }
        /// <summary>
        /// Returns true only when Cmode is Recording. It also shows the recording warning for two
        /// seconds. Callers use a true result to drop the action the user asked for, so nothing can
        /// leave the recording by accident.
        /// </summary>
        private bool RecordingWarning()
        {
            if (CameraMode.Recording == Cmode)
            {
                RecordingWarningPanel.Visibility = Visibility.Visible;
                ErrorTimer = new System.Timers.Timer(2000);
                ErrorTimer.AutoReset = false;
                // The System.Timers Elapsed event runs on a pool thread, so hiding the panel is
                // marshalled with Dispatcher.Invoke.
                ErrorTimer.Elapsed += (o, e) =>
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            ErrorTimer.Stop();
                            RecordingWarningPanel.Visibility = Visibility.Hidden;

                        }));
                    };
                ErrorTimer.Start();
                return true;
            }
            else
                return false;
        }


        //获取摄像头
        public DirectShowLib.DsDevice[] GetVideoDevices()
        {
            var devices = GetDevices(DirectShowLib.FilterCategory.VideoInputDevice);
            return devices;
        }

        //获取设备的USBControllerDevice
        public void USBEventHandler(object sender, System.Management.EventArrivedEventArgs e)
        {
            USBOpertaion UOP = USBOpertaion.MAX;
            if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
            {
                UOP = USBOpertaion.INSERT;
            }
            else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
            {
                UOP = USBOpertaion.REMOVE;
            }
            else
            {
                UOP = USBOpertaion.NONE;
            }
            USBControllerDevice[] USBCControllerDevice = USBWatcher.WhoUSBControllerDevice(e);
            for (int i = 0; i < USBCControllerDevice.Length; i++)
            {
                var UC_Dev = USBCControllerDevice[i];
                USBVideoDevice UV_Dev = GetCamDev(UC_Dev, UOP);
                if (UV_Dev != null && UOP == USBOpertaion.INSERT)
                {
                    USBDeviceList.Add(UV_Dev);
                    break;
                }
                else if (UV_Dev != null && UOP == USBOpertaion.REMOVE)
                {
                    // The object built from the event is new, so the entry to remove is found by
                    // comparing DeviceID with the entries already in the list.
                    USBVideoDevice UV_Old = GetUSBVideoDeviceFromList(USBDeviceList, UV_Dev);
                    USBDeviceList.Remove(UV_Old);
                    break;
                }
            }
        }
        /// <summary>
        /// Resolves a USB controller link to a camera record. The first three segments of
        /// Dependent, after collapsing doubled backslashes, are opened under
        /// HKLM\SYSTEM\CurrentControlSet\Enum, and only a Service of usbvideo or lvuvc64 counts.
        /// Any exception, such as a missing key or too few segments, returns null, as does an
        /// operation of MAX or above.
        /// </summary>
        public USBVideoDevice GetCamDev(USBControllerDevice usbCtrlDev, USBOpertaion opType)
        {
            try
            {
                if (opType >= USBOpertaion.MAX || usbCtrlDev.Dependent == null)
                {
                    return null;
                }
                var Dependent = usbCtrlDev.Dependent.Replace("\\\\", "\\");
                var DependentPath = Dependent.Split('\\');
                var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum");
                var regPath = DependentPath[0] + "\\" + DependentPath[1] + "\\" + DependentPath[2];
                var regsub = regKey.OpenSubKey(regPath);
                // The Service value is lower-cased before the comparison, so the registry's casing
                // does not matter. A missing value becomes "" and the method returns null.
                var service = regsub.GetValue("Service") == null ? "" : regsub.GetValue("Service").ToString().ToLower();
                if (service == "usbvideo" || service == "lvuvc64")
                {
                    USBVideoDevice uvd = new USBVideoDevice();
                    var FriendlyName = regsub.GetValue("FriendlyName") == null ? "USB Video Device" : regsub.GetValue("FriendlyName").ToString();
                    uvd.DeviceName = FriendlyName;
                    // A FriendlyName containing ';' keeps only its second segment; for example
                    // "x;My Cam" gives "My Cam", and "a;b;c" gives "b".
                    if (uvd.DeviceName.Contains(";"))
                    {
                        uvd.DeviceName = uvd.DeviceName.Split(';')[1].ToString();
                    }
                    // Builds the DeviceID from the registry path: lower-cased, with backslashes
                    // turned into '#', wrapped in a fixed prefix and suffix, and with every '#'
                    // then written as "#22". It must match the DeviceID GetAllCamDev built from
                    // the DirectShow path for the same camera, or the removal lookup finds
                    // nothing.
                    uvd.DeviceID = uvd.DeviceName + (@":\\?\" + Dependent.ToLower().Replace('\\', '#') + @"#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\global").Replace("#", "#22");
                    uvd.uo = opType;
                    return uvd;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// The same registry test as the overload above, starting from a USB\...\... key string. An
        /// empty string returns null. A missing FriendlyName gives "" so callers can put in the
        /// DirectShow name, and DeviceID is left for the caller to fill in.
        /// </summary>
        public USBVideoDevice GetCamDev(string DeviceInstancePath, USBOpertaion opType)
        {
            try
            {
                if (DeviceInstancePath == "")
                {
                    return null;
                }
                var Dependent = DeviceInstancePath.Replace("\\\\", "\\");
                var DependentPath = Dependent.Split('\\');
                var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum");
                var regPath = DependentPath[0] + "\\" + DependentPath[1] + "\\" + DependentPath[2];
                var regsub = regKey.OpenSubKey(regPath);
                var service = regsub.GetValue("Service") == null ? "" : regsub.GetValue("Service").ToString().ToLower();
                if (service == "usbvideo" || service == "lvuvc64")
                {
                    USBVideoDevice uvd = new USBVideoDevice();
                    var FriendlyName = regsub.GetValue("FriendlyName") == null ? "" : regsub.GetValue("FriendlyName").ToString();
                    uvd.DeviceName = FriendlyName;
                    if (uvd.DeviceName.Contains(";"))
                    {
                        uvd.DeviceName = uvd.DeviceName.Split(';')[1].ToString();
                    }
                    uvd.uo = opType;
                    return uvd;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Plain record passed through the device list. DeviceID is both a radio button's Tag and
        /// the key used to match devices, and DeviceName is the radio's caption.
        /// </summary>
        public class USBVideoDevice
        {
            public string DeviceID = "";
            public USBOpertaion uo = USBOpertaion.NONE;
            public string DeviceName = "";

        }
        /// <summary>
        /// Checks the radio that follows the currently checked one in the group, wrapping around.
        /// With three radios and index 2 checked, (2 + 1 + 3) % 3 gives 0. It does nothing and
        /// returns false when fe is null or not checked, or when the group has no checked radio.
        /// Every child of FatherElement must be a RadioButton, or the Cast throws.
        /// </summary>
        public bool SetCycleChecked(RadioButton fe, string GroupName, FrameworkElement FatherElement)
        {
            var rb = CommonMethods.GetCheckRadioButton<RadioButton>(GroupName, FatherElement);
            if (rb == null)
            {
                return false;
            }
            if (fe == null || fe.IsChecked == false)
            {
                return false;
            }
            var childs = LogicalTreeHelper.GetChildren(FatherElement).Cast<RadioButton>().ToList();
            int index = childs.FindIndex(o => o == rb);
            int nextIndex = (index + 1 + childs.Count) % childs.Count;
            var curteenRadio = childs[nextIndex];
            curteenRadio.IsChecked = true;
            return true;
        }

        /// <summary>
        /// Returns the first child whose Tag text equals the device's DeviceID, or null. A child
        /// without a Tag throws, and the catch also returns null.
        /// </summary>
        public RadioButton GetChildOfGrid(Panel panel, USBVideoDevice usb)
        {
            try
            {
                var childs = LogicalTreeHelper.GetChildren(panel);
                foreach (var child in childs)
                {
                    if (child is FrameworkElement)
                    {
                        if (((FrameworkElement)child).Tag.ToString() == usb.DeviceID)
                        {
                            return (RadioButton)child;
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Linear search by DeviceID; returns the first match or null.
        /// </summary>
        public USBVideoDevice GetUSBVideoDeviceFromList(MyList<USBVideoDevice> USBDeviceList, USBVideoDevice usb)
        {
            foreach (var child in USBDeviceList)
            {
                if (child.DeviceID == usb.DeviceID)
                {
                    return child;
                }
            }
            return null;
        }


        /// <summary>
        /// The shared GroupName makes WPF uncheck the other device radios when one is checked, and
        /// it is the name GetCheckRadioButton searches. AddInform replaces this margin right after
        /// creating the radio.
        /// </summary>
        public RadioButton CreateChildOfGrid(USBVideoDevice usb)
        {
            RadioButton newChild = new RadioButton
            {
                Margin = new System.Windows.Thickness(5, 5, 2, 5),
                GroupName = "DeviceGroup",
                FontSize = 18,
                Content = usb.DeviceName,

                Tag = usb.DeviceID,
            };

            return newChild;
        }


        /// <summary>
        /// Points the preview at the device whose DeviceID equals DevicePath (compared without
        /// regard to case). After one second it starts playing, switches to crop mode and rebuilds
        /// the resolution list. If no device matches, an error notice is shown and the preview is
        /// left untouched; an exception closes the window.
        /// </summary>
        private void RestartPhotoCamera(string DevicePath)
        {
            lock (RestartAndStopLocker)
            {
                try
                {
                    string[] InputDevicePath = WPFMediaKit.DirectShow.Controls.MultimediaUtil.VideoInputsDevicePaths;
                    //获取设备
                    DirectShowLib.DsDevice[] InputDevices = null;
                    // Polls with no delay until DirectShow reports at least one video input. On
                    // the UI thread this holds the window until a camera is there.
                    do
                    {
                        InputDevices = GetDevices(DirectShowLib.FilterCategory.VideoInputDevice);
                    } while (InputDevices.Length <= 0);


                    int SeleIndex = -1;
                    var USB_VideoDevices = new List<USBVideoDevice>();
                    //创建设备
                    int i = 0;
                    // DeviceIDs are rebuilt exactly as in GetAllCamDev. A null is kept for every
                    // input that is not a camera, so an index into USB_VideoDevices is also an
                    // index into InputDevices.
                    foreach (var dev in InputDevices)
                    {
                        var RegKeyPath = dev.DevicePath.Split('#').Length > 2 ? DevicePathToRegisterKey(dev.DevicePath) : "";
                        var HIDvideo = GetCamDev(RegKeyPath, USBOpertaion.NONE);
                        if (HIDvideo != null && HIDvideo.DeviceName == "")
                        {
                            HIDvideo.DeviceName = dev.Name;
                        }
                        if (HIDvideo != null)
                            HIDvideo.DeviceID = HIDvideo.DeviceName + ":" + dev.DevicePath.Replace("#", "#22").Split(':').Last();
                        USB_VideoDevices.Add(HIDvideo);
                        i++;
                    }
                    if (USB_VideoDevices.Count > 0)
                    {

                        for (int j = 0; j < USB_VideoDevices.Count; j++)
                        {
                            if (USB_VideoDevices[j] != null)
                            {
                                if (DevicePath.ToUpper() == USB_VideoDevices[j].DeviceID.ToUpper())
                                {
                                    SeleIndex = j;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        SeleIndex = 0;
                    }

                    if (SeleIndex == -1)
                    {
                        MyNotification.getInstence().showErrorMessage("未检测到设备，请重新打开相机", this);
                        return;
                    }

                    maskpanel.Visibility = Visibility.Hidden;
                    // Setting VideoCaptureDevice on the WPFMediaKit element picks the source;
                    // playback starts one second later from the timer.
                    captureDevice.VideoCaptureDevice = InputDevices[SeleIndex];
                    captureDeviceBG.Visibility = Visibility.Visible;
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromMilliseconds(1000);
                    timer.Tick += (s, e1) =>
                        {
                            timer.Stop();
                            captureDevice.Play();
                            captureDevice.Visibility = Visibility.Visible;
                            // Called directly with null arguments, which the handler does not use,
                            // so each restart returns to crop mode.
                            CropScreenImage_MouseDown(null, null);
                            Resolution_SP.Children.Clear();

                            var DefDevicePath = captureDevice.VideoCaptureDevice.DevicePath;
                            videoDevice = new AForge.Video.DirectShow.VideoCaptureDevice(DefDevicePath);
                            // Capabilities are sorted by width and then height, so the first entry
                            // is the smallest. One radio is created for each entry, with "WxH"
                            // text that ResolutionChild_Checked parses later.
                            var VideoSizes = videoDevice.VideoCapabilities.OrderBy((x) => x.FrameSize.Width).ThenBy(x => x.FrameSize.Height).ToArray();
                            bool isset = false;
                            if (videoDevice != null)
                            {
                                int count = 0;
                                foreach (var res in VideoSizes)
                                {

                                    RadioButton child = new RadioButton();
                                    // A 1920x1080 radio is checked before its Checked handler is
                                    // attached, so no handler runs for it; SetDefaultResolution
                                    // applies the size to the device afterwards.
                                    if (res.FrameSize.Width == 1920 && res.FrameSize.Height == 1080)
                                    {
                                        child.IsChecked = true;
                                        isset = true;
                                    }

                                    child.Margin = new System.Windows.Thickness(5, 5, 2, 5);
                                    child.GroupName = "ResolutionGroup";
                                    child.FontSize = 18;
                                    child.Content = res.FrameSize.Width + "x" + res.FrameSize.Height;

                                    child.SetResourceReference(Control.TemplateProperty, "CommonRadioButton");
                                    child.Margin = new Thickness(20, 5, 20, 5);
                                    child.Checked += ResolutionChild_Checked;
                                    Resolution_SP.Children.Add(child);

                                    count++;
                                }
                                // Without 1920x1080 the first (smallest) radio is checked after
                                // its handler is attached, so ResolutionChild_Checked runs for it.
                                // An empty list makes Children[0] throw, and that error is only
                                // logged.
                                if (!isset)
                                {
                                    try
                                    {
                                        ((RadioButton)Resolution_SP.Children[0]).IsChecked = true;


                                    }
                                    catch (Exception er)
                                    {
                                        LogHelper.WriteLog(er.Message);
                                    }
                                }



                                SetDefaultResolution();

                            }
                        };
                    timer.Start();
                }

                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex.Message);
                    this.Close();
                }
            }

        }
        /// <summary>
        /// Applies the size chosen in the resolution list and fits the preview into a 1920 by 1080
        /// box while keeping the aspect ratio. For example, 640x480 gives ratios 0.333 and 0.444,
        /// and dividing by 0.444 gives 1440x1080. 2560x1080 gives ratios 1.333 and 1, so the result
        /// is 1920x810. The device is then assigned again so the element reopens at the new size.
        /// </summary>
        private void ResolutionChild_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                captureDevice.Stop();
                string CurrentDevicePath = captureDevice.VideoCaptureDevice.DevicePath;
                var child = (RadioButton)sender;
                var content = child.Content.ToString();
                // The radio's text is expected to be "WxH" as built in RestartPhotoCamera; any
                // other text throws during parsing, and the catch only logs it.
                var width = content.Split('x')[0];
                var height = child.Content.ToString().Split('x')[1];
                captureDevice.DesiredPixelWidth = int.Parse(width);
                captureDevice.DesiredPixelHeight = int.Parse(height);
                captureDevice.Width = int.Parse(width);
                captureDevice.Height = int.Parse(height);
                double W_Num = double.Parse(width);
                double H_Num = double.Parse(height);
                double X = W_Num / 1920;
                double Y = H_Num / 1080;
                double Big = X > Y ? X : Y;
                if (X > Y)
                {
                    W_Num = 1920;
                    H_Num = H_Num / Big;

                }
                else
                {
                    W_Num = W_Num / Big;
                    H_Num = 1080;
                }

                vwvideo.Width = W_Num;
                vwvideo.Height = H_Num;

                // Finds the same device again in a fresh enumeration by its exact DevicePath,
                // falling back to index 0 if it is gone.
                var index = SelectCameraDependOnDevicePath(CurrentDevicePath);
                captureDevice.VideoCaptureDevice = GetDevices(DirectShowLib.FilterCategory.VideoInputDevice)[index];
            }
            catch (Exception er)
            {
                LogHelper.WriteLog(er.Message);
            }
        }

        /// <summary>
        /// Returns the index of the first DirectShow input whose DevicePath equals the argument
        /// exactly (case-sensitive), or 0 when none does, so a missing device silently falls back
        /// to the first one.
        /// </summary>
        public int SelectCameraDependOnDevicePath(string DevicePath)
        {
            int index = 0;
            var InputDevice = GetDevices(DirectShowLib.FilterCategory.VideoInputDevice);
            for (int i = 0; i < InputDevice.Length; i++)
            {
                if (DevicePath == InputDevice[i].DevicePath)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Opens the current device in AForge only to read its capabilities. It then applies
        /// 1920x1080 if that size is listed, and otherwise the smallest size. Each path stops the
        /// element and assigns the device again so the new size takes effect. An empty capability
        /// list makes the index throw, and the catch only logs it.
        /// </summary>
        private void SetDefaultResolution()
        {
            var CurrentDevicePath = captureDevice.VideoCaptureDevice.DevicePath;
            videoDevice = new AForge.Video.DirectShow.VideoCaptureDevice(CurrentDevicePath);
            var VideoSizes = videoDevice.VideoCapabilities.OrderBy((x) => x.FrameSize.Width).ThenBy(x => x.FrameSize.Height).ToArray();
            bool isset = false;
            if (videoDevice != null)
            {
                foreach (var res in VideoSizes)
                {
                    if (res.FrameSize.Width == 1920 && res.FrameSize.Height == 1080)
                    {
                        try
                        {
                            captureDevice.Stop();
                            captureDevice.DesiredPixelWidth = 1920;
                            captureDevice.DesiredPixelHeight = 1080;
                            captureDevice.Width = 1920;
                            captureDevice.Height = 1080;
                            captureDevice.VideoCaptureDevice = GetDevices(DirectShowLib.FilterCategory.VideoInputDevice)[SelectCameraDependOnDevicePath(CurrentDevicePath)];
                            isset = true;
                        }
                        catch (Exception er)
                        {
                            LogHelper.WriteLog("SetDefaultResolution:" + er.Message);
                        }
                    }
                }

                if (isset == false)
                {
                    try
                    {
                        captureDevice.Stop();

                        captureDevice.DesiredPixelWidth = VideoSizes[0].FrameSize.Width;
                        captureDevice.DesiredPixelHeight = VideoSizes[0].FrameSize.Height;
                        captureDevice.Width = VideoSizes[0].FrameSize.Width;
                        captureDevice.Height = VideoSizes[0].FrameSize.Height;
                        captureDevice.VideoCaptureDevice = GetDevices(DirectShowLib.FilterCategory.VideoInputDevice)[SelectCameraDependOnDevicePath(CurrentDevicePath)];

                    }
                    catch (Exception er)
                    {
                        LogHelper.WriteLog(er.Message);
                    }

                }
            }
        }

        /// <summary>
        /// Stops the preview. With Mask true the loading mask is shown and Back and Snap are
        /// locked; with false they are enabled. The background placeholder is shown while the
        /// element is hidden, and the element is closed only if it is playing.
        /// </summary>
        private void StopPhotoCamera(bool Mask)
        {
            lock (RestartAndStopLocker)
            {
                if (Mask)
                {
                    maskpanel.Visibility = Visibility.Visible;
                    CommonMethods.SetDisable(BackSP);
                    CommonMethods.SetDisable(Snap);
                }
                else
                {
                    maskpanel.Visibility = Visibility.Hidden;
                    CommonMethods.SetEnable(BackSP);
                    CommonMethods.SetEnable(Snap);
                }
                captureDeviceBG.Visibility = Visibility.Visible;

                if (captureDevice.IsPlaying)
                {
                    captureDevice.Close();
                }
                captureDevice.VideoCaptureSource = null;
                captureDevice.Visibility = Visibility.Hidden;
            }
        }



        /// <summary>
        /// Ignored while the loading mask or the saving panel is up. In either video mode it goes
        /// straight to TakeAPhoto, which starts or stops the recording. In photo mode it reads the
        /// checked delay radio and either starts a countdown or takes the photo at once.
        /// </summary>
        private void Snap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (maskpanel.Visibility == Visibility.Visible || Savingpanel.Visibility == Visibility.Visible) return;
            CommonMethods.SetStoryboard(Snap, "/drawable/Album_SnapMDown.png", snapcontainer, null);
            if (Cmode == CameraMode.VideoRecordMode || Cmode == CameraMode.Recording)
            {
                TakeAPhoto(null, null);
            }
            else
            {
                string DelayTime = "无";
                var childs = LogicalTreeHelper.GetChildren(RButton);
                foreach (var child in childs)
                {
                    if (child is RadioButton)
                    {
                        if (((RadioButton)child).GroupName == "DelayGroup")
                        {
                            if (((RadioButton)child).IsChecked == true)
                            {
                                // string.Concat turns the radio's Content into its text, or "" for
                                // null, so a missing content falls into the default case.
                                DelayTime = string.Concat(((RadioButton)child).GetValue(ContentProperty));
                            }
                        }
                    }
                }
                // Only the exact texts 5S, 10S and 20S start a countdown; any other text,
                // including the 无 default, takes the photo at once.
                switch (DelayTime)
                {
                    case "5S":
                        {
                            setDisableWhenDelayPhoto();
                            ReverseNum(5);
                            break;
                        }
                    case "10S":
                        {
                            setDisableWhenDelayPhoto();
                            ReverseNum(10);
                            break;
                        }
                    case "20S":
                        {
                            setDisableWhenDelayPhoto();
                            ReverseNum(20);
                            break;
                        }
                    default:
                        TakeAPhoto(null, null);
                        break;
                }
            }
        }
        /// <summary>
        /// A System.Timers countdown that ticks every second on a pool thread. The label updates
        /// are dispatched, and the counter is decremented inside that dispatched action. With
        /// StartNum 5 the label starts at 5 and the ticks show 5, 4, 3, 2 and 1. The tick that
        /// finds 0 stops the timer, hides the label and raises TimeOver.
        /// </summary>
        private void ReverseNum(int StartNum)
        {
            int a = StartNum;
            var timer = new System.Timers.Timer(1000);
            ReverseCountNum.Text = a.ToString();
            ReverseCountNum.Visibility = Visibility.Visible;
            timer.Elapsed += (o, e) =>
            {
                if (a == 0)
                {
                    timer.Stop();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ReverseCountNum.Visibility = Visibility.Hidden;
                    }));
                    TimeOver.Invoke(null, null);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ReverseCountNum.Text = (a--).ToString();

                        }
                        ));
            };
            timer.Start();
        }
        /// <summary>
        /// Mirrors a bitmap in place by swapping four-byte pixels: direction 0 swaps left and
        /// right, and any other value swaps top and bottom. The byte count assumes 4 bytes per
        /// pixel with rows exactly width * 4 bytes long, which holds for a 32 bpp bitmap such as
        /// the one ImageSourceToBitmap returns.
        /// </summary>
        private void BitmapMirror(System.Drawing.Bitmap curBitmap, int width, int height, int direction)
        {
            // 读取数据
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);
            System.Drawing.Imaging.BitmapData curBmpData = curBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);
            IntPtr ptr = curBmpData.Scan0;
            int bytes = width * height * 4;
            byte[] rgbValues = new byte[bytes];
            //将数据读入RGB数组
            Marshal.Copy(ptr, rgbValues, 0, bytes);
            int firstOffset = width / 2;
            int secondOffset = height / 2;
            byte value;
            // 数据翻转
            switch (direction)
            {
                case 0:// 水平翻转
                    // Pixel j of row i is swapped with pixel width - 1 - j. With width 4, j = 0
                    // swaps byte 0 with byte 12 and j = 1 swaps byte 4 with byte 8. With an odd
                    // width, only width / 2 pairs are swapped, so the middle pixel stays in place.
                    for (int i = 0; i < height; i++)
                    {
                        for (int j = 0; j < firstOffset; j++)
                        {
                            //交换r分量
                            var FromIndex = i * width * 4 + 4 * j;
                            var ToIndex = (i + 1) * width * 4 - (1 + j) * 4;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                            //交换g分量
                            FromIndex = i * width * 4 + 4 * j + 1;
                            ToIndex = (i + 1) * width * 4 - (1 + j) * 4 + 1;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                            //交换b分量
                            FromIndex = i * width * 4 + 4 * j + 2;
                            ToIndex = (i + 1) * width * 4 - (1 + j) * 4 + 2;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                            //交换a分量
                            FromIndex = i * width * 4 + 4 * j + 3;
                            ToIndex = (i + 1) * width * 4 - (1 + j) * 4 + 3;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                        }
                    }
                    break;
                default:// 垂直翻转

                    // Row j is swapped with row height - 1 - j for every column. With height 3,
                    // only row 0 and row 2 trade places, and the middle row is left alone.
                    for (int i = 0; i < width; i++)
                    {
                        for (int j = 0; j < secondOffset; j++)
                        {
                            var FromIndex = j * width * 4 + i * 4;
                            var ToIndex = (height - j - 1) * width * 4 + i * 4;
                            //交换r分量
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                            //交换g分量
                            FromIndex = j * width * 4 + i * 4 + 1;
                            ToIndex = (height - j - 1) * width * 4 + i * 4 + 1;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                            //交换b分量
                            FromIndex = j * width * 4 + i * 4 + 2;
                            ToIndex = (height - j - 1) * width * 4 + i * 4 + 2;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                            //交换a分量
                            FromIndex = j * width * 4 + i * 4 + 3;
                            ToIndex = (height - j - 1) * width * 4 + i * 4 + 3;
                            value = rgbValues[FromIndex];
                            rgbValues[FromIndex] = rgbValues[ToIndex];
                            rgbValues[ToIndex] = value;
                        }
                    }
                    break;
            }
            // RGB数组拷贝进位图
            System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);
            // 解锁位图
            curBitmap.UnlockBits(curBmpData);
        }
        /// <summary>
        /// Copies a WPF bitmap into a new 32 bpp premultiplied GDI+ bitmap. Int32Rect.Empty copies
        /// the whole source, and the buffer size is height times stride. CopyPixels writes the
        /// bytes in the source's own pixel format without converting them.
        /// </summary>
        private System.Drawing.Bitmap ImageSourceToBitmap(ImageSource imageSource)
        {
            BitmapSource bmpSource = (BitmapSource)imageSource;
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bmpSource.PixelWidth, bmpSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            bmpSource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }
        /// <summary>
        /// Goes through PNG in memory. OnLoad reads the whole stream during EndInit, so the stream
        /// can be disposed when the using block ends, and Freeze makes the result usable from other
        /// threads.
        /// </summary>
        private BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }
        /// <summary>
        /// Does the Snap action for the current mode. PhotoMode saves a frame, optionally mirrored.
        /// Recording stops the recorder. VideoRecordMode starts the recorder and moves to
        /// Recording. Nothing happens while Interupt is set. Any exception stops the preview with
        /// the mask hidden, and PhotoTaking is cleared at the end either way.
        /// </summary>
        public void TakeAPhoto(object obj, EventArgs e)
        {
            PhotoTaking = true;
            try
            {
                if (!Interupt)
                {
                    // The DCIM folder is created on first use and its creation time is set to a
                    // fixed value; photos themselves go to MainWindow.saveFilePath.
                    if (!Directory.Exists(GlobalConst.DEFAULT_DCIM_PATH))
                    {
                        var di = Directory.CreateDirectory(GlobalConst.DEFAULT_DCIM_PATH);
                        di.CreationTime = new DateTime(2099, 12, 12);
                    }

                    if (Cmode == CameraMode.PhotoMode)
                    {
                        #region 拍照模式
                        // The name is a whole new GUID in "N" format, so names do not
                        // repeat.
                        var SavePhotoPath = MainWindow.saveFilePath + "\\" + Guid.NewGuid().ToString("N") + ".jpg";
                        SavePicture(captureDevice, SavePhotoPath, GlobalConst.isMirrorMode, CurrenScreenMode);
                        // In mirror mode the saved file is read back, flipped horizontally and
                        // saved under a second new name, and the first file is deleted. A failed
                        // delete is only logged.
                        if (GlobalConst.isMirrorMode)
                        {
                            var Image = new BitmapImage();

                            Image.BeginInit();
                            byte[] buffer = File.ReadAllBytes(SavePhotoPath);
                            if (buffer.Length == 0)
                            {
                            }
                            else
                            {
                                MemoryStream sr = new MemoryStream(buffer);
                                Image.StreamSource = sr;
                                Image.EndInit();
                                Image.Freeze();
                            }
                            var BitMap = ImageSourceToBitmap(Image);
                            BitmapMirror(BitMap, BitMap.Width, BitMap.Height, 0);
                            var newImage = BitmapToBitmapImage(BitMap);
                            var oldpath = SavePhotoPath;
                            SavePhotoPath = MainWindow.saveFilePath + "\\" + Guid.NewGuid().ToString("N") + ".jpg";
                            BitMap.Save(SavePhotoPath);

                            try
                            {
                                File.Delete(oldpath);
                            }
                            catch (Exception er)
                            {
                                LogHelper.WriteLog("-----" + er.Message);
                            }

                        }

                        // Refreshes the thumbnail and path, and re-enables the controls.
                        // setEnableAfterDelayPhoto also sets AREvent, which lets a waiting
                        // voice-command thread go on.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            RecordIcon.Visibility = Visibility.Hidden;
                            ThumbnailPic.Source = FileUtils.getThumbnailImg(SavePhotoPath);
                            ImageSourcePath = SavePhotoPath;
                            setEnableAfterDelayPhoto();
                        }));
                        frameworktype = FrameWorkType.Photo;

                        #endregion
                    }
                    else
                    {
                        if (Cmode == CameraMode.Recording)
                        {
                            // Stops a recording. On a background thread it shows the saving panel,
                            // kills the recorder, waits another second, and then restores
                            // VideoRecordMode on the UI thread. Together with the sleep inside
                            // killProcess, that is about two seconds.
                            new Thread(() =>
                                {
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                        {

                                            Savingpanel.Visibility = Visibility.Visible;
                                            CommonMethods.SetDisable(BackSP);
                                            CommonMethods.SetDisable(Snap);
                                            captureDeviceBG.Visibility = Visibility.Visible;
                                            RecordingHint.Visibility = Visibility.Hidden;

                                        }
                                        ));
                                    //先停止进程 发出停止信息
                                    killProcess("obs64");
                                    Thread.Sleep(1000);
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        RecordingConvertToVideoRecordMode();
                                        SetAutoScreen();


                                    }));

                                })
                            { IsBackground = true }.Start();

                            // The saving panel and the mask are hidden and Back and Snap unlocked
                            // after four seconds, whether or not the stop thread has finished by
                            // then.
                            var timer2 = new System.Timers.Timer(4000);
                            timer2.Elapsed += (o, e1) =>
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    maskpanel.Visibility = Visibility.Hidden;
                                    Savingpanel.Visibility = Visibility.Hidden;
                                    CommonMethods.SetEnable(BackSP);
                                    CommonMethods.SetEnable(Snap);
                                }));
                            };
                            timer2.AutoReset = false;
                            timer2.Start();
                            try
                            {
                                // Restores the 内置摄像头 label that the start branch replaced with the
                                // configured camera name. Only the last radio in the panel is
                                // checked, which is where GetAllCamDev's ordering places the
                                // default camera.
                                if (string.Concat((((RadioButton)DevicesSP.Children[DevicesSP.Children.Count - 1])).Content) == CommonMethods.GetAppSettings("DefaultCameraName"))
                                {
                                    ((RadioButton)DevicesSP.Children[DevicesSP.Children.Count - 1]).Content = "内置摄像头";
                                }
                            }
                            catch (Exception er)
                            {
                                LogHelper.WriteLog(er.Message);
                            }
                        }
                        else if (Cmode == CameraMode.VideoRecordMode)
                        {
                            // Cmode becomes Recording before setDisableWhenDelayPhoto runs, so
                            // Snap stays enabled and can be pressed again to stop.
                            Snap.Source = new BitmapImage(new Uri("/drawable/Recording.png", UriKind.Relative));
                            Cmode = CameraMode.Recording;
                            setDisableWhenDelayPhoto();
                            maskpanel.Visibility = Visibility.Visible;


                            // The preview element is stopped and hidden before obs64 starts; the
                            // three-second timer then clears the mask and the placeholder.
                            captureDevice.Stop();
                            captureDevice.Visibility = Visibility.Hidden;

                            var timer = new System.Timers.Timer(3000);
                            timer.Elapsed += (o, e1) =>
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    maskpanel.Visibility = Visibility.Hidden;
                                    captureDeviceBG.Visibility = Visibility.Hidden;
                                }));
                            };
                            timer.AutoReset = false;
                            timer.Start();


                            // Any recorder already running is killed first, so only the process
                            // started below is recording.
                            killProcess("obs64");



                            System.Diagnostics.Process pp = new System.Diagnostics.Process();
                            pp.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath + @"\Recorder\bin\64bit";
                            pp.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + @"\Recorder\bin\64bit\obs64.exe";
                            var RadioButton = CommonMethods.GetCheckRadioButton<RadioButton>("DeviceGroup", DevicesSP);
                            // For the recording the 内置摄像头 caption is swapped back to the
                            // configured device name; the stop branch puts the label back.
                            if (string.Concat(RadioButton.Content) == "内置摄像头")
                            {
                                RadioButton.Content = CommonMethods.GetAppSettings("DefaultCameraName");
                            }
                            var resolution = captureDevice.DesiredPixelWidth + "x" + captureDevice.DesiredPixelHeight;
                            // The camera is named by the radio's Tag (its DeviceID), with double
                            // quotes escaped as \" so it stays one quoted argument.
                            var cameraName = string.Concat(RadioButton.Tag).Replace("\"", "\\\"");
                            // For example, full screen at 1920x1080 gives " -m --recordpath <DCIM>
                            // --resolution 1920x1080 --cameraname \"<id>\"". Crop mode adds "
                            // --cropenable true", and the crop bars are hidden either way while
                            // recording.
                            if (CurrenScreenMode == ScreenMode.FullScreen)
                            {
                                pp.StartInfo.Arguments = " -m --recordpath " + GlobalConst.DEFAULT_DCIM_PATH + " --resolution " + resolution + " --cameraname \"" + cameraName + "\"";
                            }
                            else
                            {
                                pp.StartInfo.Arguments = " -m --recordpath " + GlobalConst.DEFAULT_DCIM_PATH + " --resolution " + resolution + " --cameraname \"" + cameraName + "\"" + " --cropenable true";

                            }
                            TopCrop.Visibility = Visibility.Hidden;
                            BottomCrop.Visibility = Visibility.Hidden;

                            pp.Start();
                            frameworktype = FrameWorkType.Video;

                            // Two one-shot timers, at 3 seconds and 3.5 seconds, bring the
                            // recorder's main window to the foreground by its process id. The
                            // first one also shows the recording hint.
                            var timer1 = new System.Timers.Timer(3000);
                            timer1.Elapsed += (o, e1) =>
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    RecordingHint.Visibility = Visibility.Visible;
                                    int processID = pp.Id;
                                    IntPtr hwnd = TopMostTool.GetMainWindowHandle(processID);
                                    TopMostTool.SetForeground(hwnd);
                                }));
                            };
                            timer1.AutoReset = false;
                            timer1.Start();
                            var timer2 = new System.Timers.Timer(3500);
                            timer2.Elapsed += (o, e1) =>
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    int processID = pp.Id;
                                    IntPtr hwnd = TopMostTool.GetMainWindowHandle(processID);
                                    TopMostTool.SetForeground(hwnd);
                                }));
                            };
                            timer2.AutoReset = false;
                            timer2.Start();

                            LogHelper.WriteLog("567" + DateTime.Now.ToString());
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                StopPhotoCamera(false);
            }
            PhotoTaking = false;
        }
        /// <summary>
        /// Called on the UI thread after the recorder is killed. It resumes the preview if it is
        /// not playing, sets Cmode back to VideoRecordMode and shows the newest video as the
        /// thumbnail. Because the caller is already on the UI thread, the Invoke runs inline.
        /// </summary>
        private void RecordingConvertToVideoRecordMode()
        {
            setEnableAfterDelayPhoto();
            Snap.Source = new BitmapImage(new Uri("/drawable/Recorder.png", UriKind.Relative));
            LogHelper.WriteLog(DateTime.Now + ":重启拍照摄像头");

            maskpanel.Visibility = Visibility.Hidden;
            if (!captureDevice.IsPlaying)
                captureDevice.Play();
            captureDevice.Visibility = Visibility.Visible;
            Cmode = CameraMode.VideoRecordMode;
            var Finfo = FileUtils.MygetLastCreatedFile(GlobalConst.DEFAULT_DCIM_PATH, GlobalConst.videoType);
            Bitmap bim = null;
            try
            {
                // With no video found, Finfo is null and this throws; the catch logs it and the
                // video icon is shown instead.
                bim = WindowsThumbnailProvider.GetThumbnail(Finfo.FullName, 200, 160, ThumbnailOptions.ThumbnailOnly);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (bim != null)
                {
                    ThumbnailPic.Source = CommonMethods.BitmapToImageSource(bim);
                }
                else
                {
                    ThumbnailPic.Source = new BitmapImage(new Uri("/drawable/file_detail_video_icon.png", UriKind.Relative));
                }
                if (Finfo != null)
                    ImageSourcePath = Finfo.FullName;
                RecordIcon.Visibility = Visibility.Visible;
            }));
        }
        /// <summary>
        /// Used when the last camera disappears during a recording. Snap stays disabled because
        /// there is nothing to record with. The kill plus the extra sleep hold the UI thread for
        /// about two seconds before the mode and thumbnail are restored.
        /// </summary>
        private void RecordingInterupted()
        {
            CommonMethods.SetDisable(Snap);
            Snap.Source = new BitmapImage(new Uri("/drawable/Recorder.png", UriKind.Relative));
            //先停止进程 发出停止信息
            killProcess("obs64");
            Thread.Sleep(1000);
            
            Cmode = CameraMode.VideoRecordMode;
            var Finfo = FileUtils.MygetLastCreatedFile(GlobalConst.DEFAULT_DCIM_PATH, GlobalConst.videoType);
            Bitmap bim = null;
            try
            {
                bim = WindowsThumbnailProvider.GetThumbnail(Finfo.FullName, 200, 160, ThumbnailOptions.ThumbnailOnly);
            }
            catch
            {
            }
            if (bim != null)
            {
                ThumbnailPic.Source = CommonMethods.BitmapToImageSource(bim);
            }
            else
            {
                ThumbnailPic.Source = new BitmapImage(new Uri("/drawable/file_detail_video_icon.png", UriKind.Relative));
            }
            if (Finfo!=null)
                ImageSourcePath = Finfo.FullName;
            RecordIcon.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Locks the controls while a countdown or a recording runs. Snap is left enabled while
        /// recording so the recording can be stopped. PhotoTaking is raised here so voice commands
        /// are ignored until TakeAPhoto finishes.
        /// </summary>
        public void setDisableWhenDelayPhoto()
        {
            CommonMethods.SetDisable(Preview);
            CommonMethods.SetDisable(PhotoText);
            CommonMethods.SetDisable(VideoRecorderText);
            CommonMethods.SetDisable(ControlBar);
            if (Cmode != CameraMode.Recording)
                CommonMethods.SetDisable(Snap);
            CommonMethods.SetDisable(DelaySP);
            CommonMethods.SetDisable(ResolutionSP);
            CommonMethods.SetDisable(DeviceSeleSP);
            CommonMethods.SetDisable(ScreenModeSP);
            PhotoTaking = true;
            PhotoHint.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Counterpart of setDisableWhenDelayPhoto. The delay selector stays locked while
        /// recording. AREvent.Set lets the receive thread take the next command; callers in video
        /// mode disable the photo-only controls again afterwards.
        /// </summary>
        public void setEnableAfterDelayPhoto()
        {
            CommonMethods.SetEnable(Preview);
            CommonMethods.SetEnable(PhotoText);
            CommonMethods.SetEnable(VideoRecorderText);
            CommonMethods.SetEnable(ControlBar);
            CommonMethods.SetEnable(Snap);
            if (Cmode != CameraMode.Recording)
                CommonMethods.SetEnable(DelaySP);
            CommonMethods.SetEnable(DeviceSeleSP);
            CommonMethods.SetEnable(ResolutionSP);
            CommonMethods.SetEnable(ScreenModeSP);
            AREvent.Set();
            PhotoHint.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Renders vwvideo into a bitmap the size of the primary screen at 96 DPI and writes it as
        /// JPEG to FilePath. The vce argument is not read.
        /// </summary>
        private void SavePic(WPFMediaKit.DirectShow.Controls.VideoCaptureElement vce, string FilePath)
        {
            RenderTargetBitmap target = new RenderTargetBitmap((int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight, 96, 96, PixelFormats.Default);
            target.Render(vwvideo);
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(target));

            using (MemoryStream stm = new MemoryStream())
            {
                encoder.Save(stm);
                byte[] bArr = stm.ToArray();
                File.WriteAllBytes(FilePath, bArr);
            }
        }
        /// <summary>
        /// Same capture as SavePic, but the JPEG bytes are decoded to a GDI+ bitmap and passed
        /// through PictureHandler, which blacks out the top and bottom bands before saving.
        /// </summary>
        private void SavePicAndHandle(WPFMediaKit.DirectShow.Controls.VideoCaptureElement vce, string FilePath)
        {
            RenderTargetBitmap target = new RenderTargetBitmap((int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight, 96, 96, PixelFormats.Default);
            target.Render(vwvideo);
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(target));

            using (MemoryStream stm = new MemoryStream())
            {
                encoder.Save(stm);
                byte[] bArr = stm.ToArray();
                var SourceImg = CommonMethods.ByteArrayToBitmap(bArr);



                var BitTemp = PictureHandler(SourceImg);
                BitTemp.Save(FilePath);
            }
        }

        /// <summary>
        /// Renders vwvideo at the primary screen size and JPEG-encodes it. In FullScreen mode the
        /// decoded frame is saved as it is; in any other mode the top and bottom BalckHeight bands
        /// are blacked out first. On a 1080-pixel-high screen those are rows 0 to 58 and 1022 to
        /// 1079.
        /// </summary>
        private void SavePicture(WPFMediaKit.DirectShow.Controls.VideoCaptureElement vce, string FilePath, bool isMirrorMode, ScreenMode sMode)
        {
            RenderTargetBitmap target = new RenderTargetBitmap((int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight, 96, 96, PixelFormats.Default);
            target.Render(vwvideo);
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(target));

            using (MemoryStream stm = new MemoryStream())
            {
                encoder.Save(stm);
                byte[] bArr = stm.ToArray();
                var SourceImg = CommonMethods.ByteArrayToBitmap(bArr);

                if (sMode == ScreenMode.FullScreen)
                {
                    SourceImg.Save(FilePath);
                }
                else
                {
                    var BitTemp = PictureHandler(SourceImg);
                    BitTemp.Save(FilePath);
                }
            }
        }
        /// <summary>
        /// Newest frame from the AForge device; the previous frame is disposed before it is
        /// replaced.
        /// </summary>
        private System.Drawing.Bitmap img;
        /// <summary>
        /// AForge NewFrame handler. The frame is cloned so the copy outlives the callback, and
        /// while Recording a further clone is passed to the writer, so img itself is never handed
        /// away.
        /// </summary>
        void Cam_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs)
        {
            if (img != null)
            {
                img.Dispose();
            }
            img = (System.Drawing.Bitmap)eventArgs.Frame.Clone();
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
            if (Cmode == CameraMode.Recording)
            {
                writer.WriteVideoFrame((Bitmap)img.Clone());
                if (Cmode == CameraMode.VideoRecordMode)
                {
                    writer.Close();

                    var filename = GlobalConst.DEFAULT_DCIM_PATH + "\\" + Guid.NewGuid().ToString().Substring(0, 5) + ".avi";

                    if (mergeFileInfo.Count == 1)
                    {
                        mergefile(mergeFileInfo.ElementAt(0).Key, mergeFileInfo.ElementAt(0).Value, filename);
                    }
                }
            }
        }
        /// <summary>
        /// Copies a bitmap into a new 24 bpp RGB bitmap of the same size, which drops the alpha
        /// channel. Copying the source DPI keeps DrawImage at (0, 0) from scaling the image,
        /// because GDI+ draws by physical size. The settings below choose the fastest drawing path.
        /// </summary>
        public Bitmap Convert32bppTo24bpp(Bitmap bmpSource)
        {
            Bitmap bmpDest = null;
            bmpDest = new Bitmap(bmpSource.Width, bmpSource.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            bmpDest.SetResolution(bmpSource.HorizontalResolution, bmpSource.VerticalResolution);

            using (Graphics g = Graphics.FromImage(bmpDest))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighSpeed;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

                g.DrawImage(bmpSource, 0, 0);
            }

            return bmpDest;
        }
        /// <summary>
        /// Closes the delay, device and resolution popups when a click does not land on them.
        /// HitTest returns null when the point is not on any visual of that element.
        /// </summary>
        private void Photo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The delay popup stays open if the click hits either its panel or its toggle button;
            // the other popups check only their selector panel.
            var isDelayPhotoGridVisible = VisualTreeHelper.HitTest(DelayPhoto, e.GetPosition(DelayPhoto));
            var isDelayPhotoSPGridVisible = VisualTreeHelper.HitTest(DelaySP, e.GetPosition(DelaySP));
            if (isDelayPhotoGridVisible == null && isDelayPhotoSPGridVisible == null)
            {
                DelayPhoto.Visibility = Visibility.Collapsed;
            }
            var isDeviceListGridVisible = VisualTreeHelper.HitTest(DeviceSeleSP, e.GetPosition(DeviceSeleSP));
            if (isDeviceListGridVisible == null)
            {
                DevList.Visibility = Visibility.Collapsed;
            }
            var isResListGridVisible = VisualTreeHelper.HitTest(ResolutionSP, e.GetPosition(ResolutionSP));
            if (isResListGridVisible == null)
            {
                ResoList.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Plays the pressed-look animation, then toggles the delay popup between visible and
        /// hidden.
        /// </summary>
        private void DelayKind_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CommonMethods.SetStoryboard(DelayKind, "/drawable/DelaySnapMDown.png", this, null);
            if (DelayPhoto.Visibility != Visibility.Visible)
                DelayPhoto.Visibility = Visibility.Visible;
            else
                DelayPhoto.Visibility = Visibility.Hidden;

        }
        /// <summary>
        /// Switches the controls to video. The photo-only controls are disabled and the label is
        /// highlighted. Cmode becomes VideoRecordMode with the record icon, unless a recording is
        /// already running, in which case the mode is left alone.
        /// </summary>
        private void VideoRecorderText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PhotoHint.Visibility = Visibility.Hidden;
            record.Visibility = Visibility.Visible;
            VideoRecorderText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00AAA6"));
            CommonMethods.SetDisable(DelaySP);
            CommonMethods.SetDisable(ResolutionSP);
            CopeModeImg.Source = new BitmapImage(new Uri("/drawable/coreMode.png", UriKind.RelativeOrAbsolute));
            CommonMethods.SetDisable(CopeMode);
            photo.Visibility = Visibility.Collapsed;

            PhotoText.Foreground = new SolidColorBrush(Colors.White);

            if (Cmode == CameraMode.Recording)
            {
                return;
            }
            Cmode = CameraMode.VideoRecordMode;
            Snap.Source = new BitmapImage(new Uri("/drawable/Recorder.png", UriKind.Relative));
        }
        /// <summary>
        /// Switches back to photo mode. It is refused during a recording, with the warning shown,
        /// and while the loading mask is up. It restores the photo-only controls and sets Cmode to
        /// PhotoMode with the shutter icon.
        /// </summary>
        private void PhotoText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (RecordingWarning())
            {
                return;
            }
            if (maskpanel.Visibility == Visibility.Visible)
                return;
            PhotoHint.Visibility = Visibility.Visible;
            photo.Visibility = Visibility.Visible;
            PhotoText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00AAA6"));
            record.Visibility = Visibility.Hidden;
            CommonMethods.SetEnable(DelaySP);
            CommonMethods.SetEnable(ResolutionSP);
            CopeModeImg.Source = new BitmapImage(new Uri("/drawable/coreMode.png", UriKind.RelativeOrAbsolute));
            CommonMethods.SetEnable(CopeMode);

            VideoRecorderText.Foreground = new SolidColorBrush(Colors.White);

            if (Cmode == CameraMode.Recording)
            {
                killProcess("obs64");
                maskpanel.Visibility = Visibility.Visible;
                captureDeviceBG.Visibility = Visibility.Visible;
                if (!captureDevice.IsPlaying)
                    captureDevice.Play();
                captureDevice.Visibility = Visibility.Visible;
                captureDeviceBG.Visibility = Visibility.Visible;
                var Finfo = FileUtils.MygetLastCreatedFile(GlobalConst.DEFAULT_DCIM_PATH, GlobalConst.videoType);
                Bitmap bim = null;
                try
                {
                    bim = WindowsThumbnailProvider.GetThumbnail(Finfo.FullName, 200, 160, ThumbnailOptions.ThumbnailOnly);
                }
                catch
                {
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (bim != null)
                    {
                        ThumbnailPic.Source = CommonMethods.BitmapToImageSource(bim);
                    }
                    else
                    {
                        ThumbnailPic.Source = new BitmapImage(new Uri("/drawable/file_detail_video_icon.png", UriKind.Relative));
                    }
                    if (Finfo != null)
                        ImageSourcePath = Finfo.FullName;
                    RecordIcon.Visibility = Visibility.Visible;
                }));
            }
            Snap.Source = new BitmapImage(new Uri("/drawable/SnapPic.png", UriKind.Relative));
            Cmode = CameraMode.PhotoMode;
        }
        /// <summary>
        /// Runs ffmpeg.exe from the current directory to join the first video stream of the video
        /// file (copied as it is) with the first audio stream of the second file (encoded as AAC)
        /// into TargetFilePath. It reads all of standard output and then all of standard error, and
        /// waits for the process to exit in finally.
        /// </summary>
        private void mergefile(string videofilepath, string wavefilepath, string TargetFilePath)
        {
            string ffmpegFilePath = Environment.CurrentDirectory + "\\ffmpeg.exe";
            string videopath = videofilepath;
            string wavepath = wavefilepath;
            Process process = new Process();
            try
            {

                process.StartInfo.Arguments = string.Format(" -i \"{0}\" -i \"{1}\" -c:v copy -c:a aac -strict experimental -map 0:v:0 -map 1:a:0 \"{2}\"", videopath, wavepath, TargetFilePath);
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.FileName = ffmpegFilePath;

                process.Start();

                string standout = process.StandardOutput.ReadToEnd();
                string standerr = process.StandardError.ReadToEnd();


            }
            catch (Exception) { }
            finally
            {
                process.WaitForExit();
                process.Close();
            }
        }

        /// <summary>
        /// Opens the files in one external viewer. Every item that is not FILE_MEDIA counts as a
        /// picture, so a mix of media and anything else is refused. Spaces in paths become '*' and
        /// the paths are joined with CRLF. For example, "a b.jpg" and "c.jpg" give
        /// "a*b.jpg\r\nc.jpg". Pictures go to the image viewer and videos to the media player, both
        /// by paths relative to the working directory.
        /// </summary>
        private void OpenProcess(List<MyItem> _list)
        {

            List<MyItem> fileList = _list;
            List<string> filepath = new List<string>();
            string path = "";
            #region 判断文件类型是否相同
            int videoCount = 0;
            int pictureCount = 0;
            int totalCount = 0;
            for (int i = 0; i < fileList.Count; i++)
            {

                if (fileList[i].fileType == customEnum.FileType.FILE_MEDIA)
                {
                    videoCount++;
                }
                else
                {
                    pictureCount++;
                }
                totalCount++;
            }
            // With an empty list both counts equal the total of 0, so this check passes and the
            // empty-selection message below is the one shown.
            if (videoCount != totalCount && pictureCount != totalCount)
            {
                MyNotification.getInstence().showErrorMessage("图片或视频只能选择同一种类型打开", this);
                return;
            }
            if (totalCount == 0)
            {
                MyNotification.getInstence().showErrorMessage("当前没有选中的对象", this);
                return;
            }
            else
            {

                for (int i = 0; i < fileList.Count; i++)
                {

                    filepath.Add(fileList[i].fileInfo.FullName.Replace(" ", "*"));
                    path += fileList[i].fileInfo.FullName.Replace(" ", "*") + "\r\n";
                }
            }
            #endregion

            #region 打开播放器播放视频
            if (path.Length > 0)
            {
                // Drops the trailing CRLF, which is two characters, after the last path.
                path = path.Substring(0, path.Length - 2);
            }
            if (pictureCount == totalCount)
                Process.Start("ImageViewer\\HiImageViewer.exe", path);
            else
                Process.Start("MediaVideo\\MediaVideo.exe", path);
            #endregion

        }

        /// <summary>
        /// Opens the file behind the thumbnail in the matching viewer. This is refused while
        /// recording, and nothing is opened when the path is empty or the file type is not
        /// recognised.
        /// </summary>
        private void ThumbnailPic_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (RecordingWarning())
            {
                return;
            }
            MyItem item = new MyItem();
            string path = ImageSourcePath;
            if (!string.IsNullOrEmpty(path))
            {
                item.fileInfo = new FileInfo(path);
                FrameWorkType f_Type = CommonMethods.getMediaType(item.fileInfo);
                if (f_Type == FrameWorkType.Photo)
                {
                    item.fileType = customEnum.FileType.FILE_PIC;
                }
                else if (f_Type == FrameWorkType.Video)
                    item.fileType = customEnum.FileType.FILE_MEDIA;
                if (f_Type != FrameWorkType.Null)
                    OpenProcess(new List<MyItem>() { item });
            }
        }

        /// <summary>
        /// Plays the pressed animation before the recording check, so the button reacts visually
        /// even when the list stays closed.
        /// </summary>
        private void DeviceSele_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CommonMethods.SetStoryboard(DeviceSele, "/drawable/cameraMDown.png", this, null);
            if (RecordingWarning())
            {
                return;
            }
            if (DevList.Visibility != Visibility.Visible)
            {
                DevList.Visibility = Visibility.Visible;
            }
            else
            {
                DevList.Visibility = Visibility.Hidden;
            }

        }
        private void rel_Click(object sender, RoutedEventArgs e)
        {
            StopPhotoCamera(false);
        }
        private void start_Click(object sender, RoutedEventArgs e)
        {
            SetCycleChecked(null, "DeviceGroup", DevicesSP);


        }
        /// <summary>
        /// Selects full-screen capture. The crop bars are hidden, and the new CurrenScreenMode
        /// updates both bound button images and makes SavePicture skip the band blackout.
        /// </summary>
        private void FullScreenImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TopCrop.Visibility = Visibility.Hidden;
            BottomCrop.Visibility = Visibility.Hidden;
            CurrenScreenMode = ScreenMode.FullScreen;


        }
        /// <summary>
        /// Selects crop capture: the bars are shown, and photos get their top and bottom bands
        /// blacked out. RestartPhotoCamera also calls this so every new preview starts in this
        /// mode.
        /// </summary>
        private void CropScreenImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TopCrop.Visibility = Visibility.Visible;
            BottomCrop.Visibility = Visibility.Visible;
            CurrenScreenMode = ScreenMode.Crop;

        }

        private void Resolution_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Compares the list with the window's own Visibility; while the window is visible this
            // acts as a show or hide toggle.
            if (ResoList.Visibility != this.Visibility)
                ResoList.Visibility = Visibility.Visible;
            else ResoList.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Toggles the mirror flag in GlobalConst and the button icon. The flag lives outside this
        /// window, so the choice stays set for later photos and other Photo windows.
        /// </summary>
        private void CopeMode_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (!GlobalConst.isMirrorMode)
            {
                CopeModeImg.Source = new BitmapImage(new Uri("pack://application:,,,/drawable/MirrorMode.png", UriKind.RelativeOrAbsolute));
                GlobalConst.isMirrorMode = true;
            }
            else
            {
                CopeModeImg.Source = new BitmapImage(new Uri("pack://application:,,,/drawable/coreMode.png", UriKind.RelativeOrAbsolute));
                GlobalConst.isMirrorMode = false;
            }

        }

        /// <summary>
        /// Background loop that reads datagrams of up to 1024 bytes from port 12881 and decodes
        /// them as UTF-8. Blank messages are ignored. Closing client raises ObjectDisposedException
        /// and ends the loop; any other exception is swallowed and the loop keeps reading.
        /// </summary>
        public void ReceiveData()
        {
            EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            byte[] Rece = new byte[1024];

            while (true)
            {

                try
                {
                    int size = client.ReceiveFrom(Rece, ref remote);
                    string rec = Encoding.UTF8.GetString(Rece, 0, size);

                    if (rec == string.Empty || rec.Trim().Length == 0)
                    { }
                    else
                    {
                        #region 语音助手对应操作


                        // A 拍照 message while in photo mode and not already shooting presses Snap
                        // on the UI thread, then blocks this thread until setEnableAfterDelayPhoto
                        // sets AREvent. That keeps a burst of commands from starting overlapping
                        // shots.
                        if (rec == "拍照" && Cmode == CameraMode.PhotoMode && !PhotoTaking)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                              {

                                  Snap_MouseDown(null, null);
                              })
                              );
                            AREvent.WaitOne();



                        }



                        #endregion
                    }
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Minimises the window, hides the main window, and sends "minScreen" as UTF-8 from local
        /// port 12883 to port 12882. The bind throws if 12883 is already taken.
        /// </summary>
        private void ExitScreenImage_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            MainWindow.GetInstance().Visibility = Visibility.Hidden;
            serverObs = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            serverObs.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 12883));
            //实例化发送数据地址  
            EndPoint point = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 12882);
            string str = "minScreen";
            // 发送数据  
            serverObs.SendTo(Encoding.UTF8.GetBytes(str), point);
            LogHelper.WriteLog("最小化窗口UDP消息发出");
            serverObs.Close();
        }

        /// <summary>
        /// Sends "maxScreen" to local port 12882 each time the window becomes maximized, using a
        /// fresh socket bound to port 12883 that is closed right after the send.
        /// </summary>
        private void PhotoWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                serverObs = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                serverObs.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 12883));
                //实例化发送数据地址  
                EndPoint point = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 12882);
                string str = "maxScreen";
                // 发送数据  
                serverObs.SendTo(Encoding.UTF8.GetBytes(str), point);
                LogHelper.WriteLog("最大化窗口UDP消息发出");
                serverObs.Close();
            }
        }
        #endregion
    }
}
