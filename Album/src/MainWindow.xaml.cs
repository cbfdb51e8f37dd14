/*
 * Main window of a photo album and file browser, and the hub for its Android link. The selection
 * setter and SetEditBar* methods decide which edit-bar buttons are enabled. Window_Loaded starts
 * the update helper, runs initAlbum and wires the edit bar and layout buttons. It then starts
 * three one-shot one-second timers (Android IP lookup, local IP lookup, share script) and a
 * background receive thread. sendToAndroid sends UDP text to GlobalConst.g_remote_ip and
 * g_remote_port, waiting briefly for that address if it is still unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.IO;
using System.Windows.Input;
using Album.UI;
using Microsoft.Surface.Presentation.Controls;  //Surface Touch enable
using Microsoft.Surface;
using System.Windows.Media.Animation;
using Album.customXaml;
using Album.customEnum;
using Album.common;
using Album.util;
using System.Diagnostics;
using System.Net;
using System.Windows.Threading;
using System.Timers;
using static Album.util.InheritClass;
using System.ComponentModel;

using System.Windows.Controls.Primitives;
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO.Compression;
using System.Web.Script.Serialization;

using System.Windows.Converters;

namespace Album
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IMailShareCallback
    {
        private Album.customEnum.FileType fileType = Album.customEnum.FileType.FILE_ALL_ALBUM;
        private Album.customEnum.LayoutType lastAlubmlayoutType = Album.customEnum.LayoutType.ALBUM_TIME_LINE;
        private Album.customEnum.MoveType moveType = Album.customEnum.MoveType.FILE_CUT;
        /// <summary>
        /// The window starts in the album timeline layout.
        /// </summary>
        private Album.customEnum.LayoutType _layoutType = Album.customEnum.LayoutType.ALBUM_TIME_LINE;
        private int driverElement;
        int clickTimes = 0;
        private object _currentSelectItem;
        /// <summary>
        /// The setter updates the edit bar before it stores the value. Null disables every edit
        /// button. Any non-null value, of whatever type, gets the album state.
        /// </summary>
        public dynamic currentSelectItem
        {

            set
            {
                if (value == null)
                {
                    SetEditBarFrom_NoSelect();
                }
                else SetEditBarFromSelectAlbum();
                // Stored after the buttons change, so the setter never compares old and new
                // values; assigning the same item again just reapplies the button state.
                _currentSelectItem = value;
            }
            get
            {
                return _currentSelectItem;
            }

        }

        private object tempSelectItem;

        private string currentFile;

        private Album.customXaml.DeleteDialog deleteDialog;
        private Album.customXaml.ProgressDialog progressDialog;
        private Album.customXaml.SearchTypeFile searchByFileTypeDialog;
        /// <summary>
        /// 键盘搜索线程
        /// </summary>
        private Thread keywordSearchThread;
        /// <summary>
        /// 键盘搜索实例
        /// </summary>
        private Album.util.SearchUtils keywordSearch;
        private List<DirectoryInfo> allAlbums; //所有的相册file列表


        private bool _SigSelectState = true;
        public bool SigSelectState
        {
            get { return _SigSelectState; }
            set { _SigSelectState = value; }
        }
        //单选或者多选
        public MyList<MyItem> CurrentMultSelectItem { get; set; }

        private string strCurrentAlbumLayout;

        /// <summary>
        /// Callback shape that takes a file path and the serializer to use on it; jw stays null
        /// until something assigns it.
        /// </summary>
        public delegate void DoWork(string filePath, JavaScriptSerializer js);
        DoWork jw = null;


        private MyList<DriveInfo> _USBDevicesList;
        public MyList<DriveInfo> USBDevicesList
        {
            set => _USBDevicesList = value;
            get => _USBDevicesList;
        }

        /// <summary>
        /// One handler, CurrentMultSelectItem_PropertyChanged, is attached to PropertyChanged,
        /// AddInform and RemoveInform. Adding, removing or changing items in the multi-select list
        /// all reach the same code.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            CurrentMultSelectItem = new MyList<MyItem>();
            CurrentMultSelectItem.PropertyChanged += CurrentMultSelectItem_PropertyChanged;

            CurrentMultSelectItem.AddInform += CurrentMultSelectItem_PropertyChanged;
            CurrentMultSelectItem.RemoveInform += CurrentMultSelectItem_PropertyChanged;


            lastAlubmlayoutType = Album.customEnum.LayoutType.ALBUM_TIME_LINE;

            // Storing this lets GetInstance return the window WPF created rather than building a
            // second one.
            _instance = this;
        }

        /// <summary>
        /// Disables every selection-dependent edit button. editPaste and editNewFile are left alone
        /// by this method and by SetEditBarFromSelectAlbum.
        /// </summary>
        private void SetEditBarFrom_NoSelect()
        {
            editClip.IsEnabled = false;
            editCopy.IsEnabled = false;
            editRename.IsEnabled = false;
            editDelete.IsEnabled = false;
            editOpen.IsEnabled = false;
            editCode.IsEnabled = false;
            editMail.IsEnabled = false;
        }

        /// <summary>
        /// With an album selected, only rename, delete and open are enabled; clip, copy, code and
        /// mail stay disabled.
        /// </summary>
        private void SetEditBarFromSelectAlbum()
        {
            editClip.IsEnabled = false;
            editCopy.IsEnabled = false;
            editRename.IsEnabled = true;
            editDelete.IsEnabled = true;
            editOpen.IsEnabled = true;
            editCode.IsEnabled = false;
            editMail.IsEnabled = false;
        }

        /// <summary>
        /// Returns the window stored by the constructor and creates one only when none has been
        /// constructed yet.
        /// </summary>
        public static MainWindow GetInstance()
        {//单例模式  
            if (_instance == null)
            {
                _instance = new MainWindow();
            }
            return _instance;
        }

        bool currentShowCb = false;
        bool currentSearch = false;//是不是上一次搜索
        bool isBackLauncher = false;
        List<DriverItem> drivers = new List<DriverItem>();

        List<FileInfoBean> currentAllFile = new List<FileInfoBean>(); //所有文件列表
        List<DirectoryInfoBean> currentAllDirectory = new List<DirectoryInfoBean>(); //所有文件夹列表

        //拷贝文件所用的变量
        List<string> tempCopyFilepath = new List<string>();
        List<MyItem> tempCopyMyItem = new List<MyItem>();

        //search thread
        DispatcherTimer textCahngeTimer = null;
        //share mail
        DispatcherTimer shareMailTimer = null;
        DispatcherTimer timerUpdateType = null;
        DispatcherTimer timerUpdateLeft = null;
        DispatcherTimer timerScroll = null;
        DispatcherTimer timerFileTypeSearchFinish = null;

        //search
        private string changeText = "";
        public string selectFolder = "";
        public dynamic Current_PageType = null;

        public double AlbumTimeLine_XOffset { set; get; }

        bool shareFinised = true;

        public int ConnectPort = 12001;


        /// <summary>
        /// 内存卡路径列表
        /// </summary>
        private List<string> usbDevices = new List<string>();

        private Orientation ori = Orientation.Horizontal;
        /// <summary>
        /// 初始化windows和加载数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // start up the OtaUpgradeProcess.exe 
            try
            {
                // The upgrade helper is started only if its executable exists, and it receives
                // "QuareFen" as its argument. A failure to start it is logged and loading
                // continues.
                if (File.Exists("C:\\Program Files (x86)\\OtaUpgradeProcess\\OtaUpgradeProcess.exe"))
                {
                    Process process = new System.Diagnostics.Process();
                    string strWorkingDirectory = @"C:\Program Files (x86)\OtaUpgradeProcess\";
                    string fileName = "QuareFen";

                    process.StartInfo.WorkingDirectory = strWorkingDirectory;
                    process.StartInfo.FileName = @"C:\Program Files (x86)\OtaUpgradeProcess\" + "OtaUpgradeProcess.exe";
                    process.StartInfo.Arguments = fileName;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                Album.util.LogHelper.WriteLog(ex.Message);
            }

            // Albums are initialised before any edit-bar or timer handlers are attached.
            initAlbum();

            //EditBar的初始化

            editRename.MouseDown += editRename_TouchUp;
            editDelete.MouseDown += editDelete_TouchUp;
            editCopy.MouseDown += editCopy_TouchUp;
            editClip.MouseDown += editShear_TouchUp;
            editPaste.MouseDown += editPaste_TouchUp;

            editMail.MouseDown += editMail_TouchUp;
            editNewFile.MouseDown += editNewFile_TouchUp;

            editCode.MouseDown += editCode_TouchUp;


            // Both layout buttons share one handler, which tells them apart by their Name.
            ShowTimeLine_Button.Checked += RadioGroupCheckChanged;
            ShowWaterFall_Button.Checked += RadioGroupCheckChanged;
            // U盘插拔（WM_DEVICECHANGE）
            System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle).AddHook(DeveiceChanged);


            // A two-way binding through VisibilityToBoolean. The toggle shows whether
            // PopControlMenu is visible, and checking or unchecking it shows or hides the menu.
            ShowEditBar_Button.SetBinding(
                ToggleButton.IsCheckedProperty,
                new Binding("Visibility")
                {
                    Source = PopControlMenu,
                    Converter = new VisibilityToBoolean(),
                    Mode = BindingMode.TwoWay
                });
            ///////////edit控制面板
            EditControlPanelInit();


            // System.Timers timers raise Elapsed on thread-pool threads, not the UI thread. Each
            // handler stops its own timer, so each of these runs once, about one second after
            // loading.
            System.Timers.Timer androidIPTimer = new System.Timers.Timer();
            androidIPTimer.Interval = 1000;
            androidIPTimer.Elapsed += AndroidIP_Tick;
            androidIPTimer.Start();

            Thread receiveThread = new Thread(ReceiveData);
            // As a background thread it does not keep the process alive once the window closes.
            receiveThread.IsBackground = true;
            receiveThread.Start();
            //*********************************获取本机IP地址
            System.Timers.Timer localIPTimer = new System.Timers.Timer();
            localIPTimer.Interval = 1000;
            localIPTimer.Elapsed += new ElapsedEventHandler(localIPTimer_Elapsed);
            localIPTimer.Start();

            System.Timers.Timer shareTimer = new System.Timers.Timer(1000);
            shareTimer.Elapsed += new ElapsedEventHandler(shareTimer_Elapsed);
            shareTimer.Start();

        }
        /// <summary>
        /// 获取本机IP地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void localIPTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            // Stopping on the first tick makes this a one-shot lookup.
            timer.Stop();
            string s = GetLocalIP();
            // GetLocalIP can return null, in which case localNetIp is set to null.
            GlobalConst.localNetIp = s;
        }
        private string GetLocalIP()
        {
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface ni in interfaces)
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        //如果是回环接口，则忽略
                        continue;
                    }
                    if (ni.OperationalStatus != OperationalStatus.Up)
                    {
                        //如果网卡不是正常连接状态,则忽略
                        continue;
                    }
                    // ToLower makes the adapter-name check case-insensitive.
                    if (ni.Description.ToLower().Contains("vmware") || ni.Description.ToLower().Contains("virtualbox"))
                    {
                        //虚拟机网卡
                        continue;
                    }

                    UnicastIPAddressInformation[] addresses = ni.GetIPProperties().UnicastAddresses.ToArray();
                    foreach (UnicastIPAddressInformation ip in addresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            LogHelper.WriteLog("获取本地IP:" + ip.Address.ToString());
                            return ip.Address.ToString();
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
        private void shareTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            // One-shot: startShareBat runs once, about a second after loading.
            timer.Stop();
            startShareBat();
        }

        private void sendToAndroid_Tick(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            timer.Stop();
            // A fixed JSON command sent as-is; nothing is filled in from state.
            string str = "{ \"sequence\": 10014, \"sourceApp\": \"wifi\", \"commandType\": 10014, \"commandTypeStr\": \"wifiApInfo\", \"Message\": \"\"}";
            sendToAndroid(str);
        }

        /// <summary>
        /// Blank or whitespace text returns at once. Text is sent as UTF-8 in a single datagram. A
        /// failed address parse or send throws inside the try and is discarded, so callers get no
        /// error signal.
        /// </summary>
        public void sendToAndroid(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return;
            UdpClient udpClient = null;
            Byte[] sendBytes = Encoding.UTF8.GetBytes(str);

            // Without a remote address, getAndroidIP is asked for one and the calling thread
            // blocks while polling for it.
            if (GlobalConst.g_remote_ip == null || GlobalConst.g_remote_ip == "")  // 获取IP
            {
                getAndroidIP();
                int nRetryCount = 0;
                while (GlobalConst.g_remote_ip == null || GlobalConst.g_remote_ip == "")
                {
                    Thread.Sleep(10);
                    nRetryCount++;
                    // 100 polls of 10 ms give up after about one second without sending anything.
                    if (nRetryCount == 100)
                    {
                        return;
                    }
                }
            }

            try
            {
                udpClient = new UdpClient();
                IPAddress ran_IP = IPAddress.Parse(GlobalConst.g_remote_ip);
                // The port is kept in GlobalConst in a form Convert.ToInt32 can read.
                IPEndPoint IpEndPoint = new IPEndPoint(ran_IP, Convert.ToInt32(GlobalConst.g_remote_port));
                udpClient.Send(sendBytes, sendBytes.Length, IpEndPoint);
            }
            catch (Exception)
            {
            }

            //关闭通道信息
            udpClient.Close(); //关闭连接对象

        }


        private void AndroidIP_Tick(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            // One-shot: the Android IP lookup is requested once, about a second after loading.
            timer.Stop();
            AndriodInteraction.GetAndroidIP();
        }

        /// <summary>
        /// Checked fires only when a button becomes checked. The timeline button moves album
        /// waterfall to album timeline and media waterfall to media time. The waterfall button does
        /// the reverse. Any other current layout leaves the layout unchanged.
        /// </summary>
        private void RadioGroupCheckChanged(object sender, RoutedEventArgs e)
        {
            string strName = ((MyImageRadioButton)sender).Name;
            switch (strName)
            {
                case "ShowTimeLine_Button":
                    if (layoutType == Album.customEnum.LayoutType.ALBUM_WATERFALL)
                    {
                        albumTimeLine_Click(null, null);
                    }
                    else if (layoutType == LayoutType.MEDIA_WATERFALL)
                    {
                        mediaTime_Click(null, null);
                    }
                    // Unchecking the toggle hides PopControlMenu through the two-way binding set
                    // in Window_Loaded, so switching layout closes the edit bar.
                    ShowEditBar_Button.IsChecked = false;
                    break;
                case "ShowWaterFall_Button":
                    if (layoutType == Album.customEnum.LayoutType.ALBUM_TIME_LINE)
                    {
                        albumWaterFall_Click(null, null);
                    }
                    else if (layoutType == LayoutType.MEDIA_TIME)
                    {
                        mediaWaterFall_Click(null, null);
                    }
                    ShowEditBar_Button.IsChecked = false;
                    break;

            }
        }
    }
}
