/*
 * Hosts the whiteboard window: a stack of 1920×1080 PathGrid pages in inkCanvasGrid, shown one at
 * a time through mainInkCanvas.currPathGrid, with a thumbnail strip (PreviewList_View) and a
 * bottom toolbar. Window_Loaded reads JalteLor.exe.config, sets up the canvas and the classroom
 * proxy, and starts one-shot timers, a UDP receiver thread and helper processes. Three page lists
 * must move together: inkCanvasGrid.Children, inkNames (thumbnail paths) and the numbered
 * NN.thmf/NN.txt cache in WBPageThmfTemp, all matched to the 1-based currentGridNum. Each page
 * switch writes the page left to the cache, the save methods pack pages into an .hmf archive, and
 * loadHmfFile unpacks one. ProcessFirstOpenWB keeps a minute-by-minute .hmf copy for power-loss
 * recovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZalvaLor;
using ZalvaLor.Utils;
using System.IO;
using Common;
using System.Windows.Interop;
using System.Net;
using System.Net.Sockets;
using JalteLor.ToastXaml;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Xml;
using Spire.Pdf;
namespace JalteLor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow : Window, IMailShareCallback
    {
        /// <summary>
        /// Singleton slot. The constructor also sets it, so a window built from XAML or by
        /// GetInstance is the one every GetInstance() call returns until CloseWhiteBoard sets it
        /// back to null.
        /// </summary>
        internal static MainWindow _instance = null;

        /// <summary>
        /// Counter for thumbnail file numbers. It only grows until loadHmfFile or ClearAllContent
        /// resets it to 1, so names need not match page numbers: with thumbnails wb_01, wb_02 and
        /// wb_03, deleting page 2 and adding a page gives wb_04 rather than a reused wb_02.
        /// </summary>
        private static int inkCount = 1;

        /// <summary>
        /// Returns the current window and builds one on first use. After CloseWhiteBoard has
        /// cleared _instance, the next call builds and logs a fresh window.
        /// </summary>
        public static MainWindow GetInstance()
        {
            if (_instance == null)
            {
                GlobalConst.SAGER_REC_LOG("New MainWindow Start!", GlobalConst.DebugLevelType.tlINFO);
                _instance = new MainWindow();
            }
            return _instance;
        }

        /// <summary>
        ///时间水印
        /// </summary>
        public bool showclock = false;

        /// <summary>
        /// Read from config in Window_Loaded. When graphic mode is on,
        /// GardeFenInkCanvas.SingleWriteModeFlag is forced true whatever this field holds, so the
        /// field alone does not decide the writing mode.
        /// </summary>
        public bool isSingleWriteMode = false;
        /// <summary>
        ///笔锋效果
        /// </summary>
        public bool penPointEffectFlag = true;

        //图形模式
        public bool graphicModeFlag = true;

        /// <summary>
        /// 邮件分享--用户邮箱
        /// </summary>
        public string mailAddress;

        /// <summary>
        /// 邮件分享--用户邮箱密码
        /// </summary>
        public string mailPassword;

        /// <summary>
        /// This field and the string fields below down to wbSaveType stay null until Window_Loaded
        /// fills them from JalteLor.exe.config keys of nearly the same names (MailSendServer, Port,
        /// serviceBaseUrl, WBSavePath and so on).
        /// </summary>
        public string mailSendServer;

        public string port;

        public string serviceBaseUrl;

        public string mailServiceBaseUrl;

        /// <summary>
        /// The text form of a bool; ProcessFirstOpenWB parses the same config key again to decide
        /// whether to offer power-loss recovery.
        /// </summary>
        public string whiteboardSaveStat;

        /// <summary>
        /// 白板默认保存位置也即白板缓存位置
        /// </summary>
        /// 
        public string whiteboardSavePath;

        public string wbSavePath;

        public string wbSaveName;

        public string wbSaveType;

        /// <summary>
        /// 保存PDF图片路径
        /// </summary>
        public string exportTempdirname = System.Windows.Forms.Application.StartupPath + "\\WBPageImgTemp";

        /// <summary>
        /// 保存临时文件路径（PDF文件）
        /// </summary>
        public string tempJalteLor = GlobalConst.MidevelPath + "\\JalteLorTemp\\" ;

        /// <summary>
        /// 白板内预装图片
        /// </summary>
        public string jalteLorImgPath = GlobalConst.MidevelPath + "\\JalteLorResource\\";

        /// <summary>
        /// 保存白板缩略图片路径
        /// </summary>
        private const string saveInkDir = @"C:\Program Files\MidevelLauncher\Cache\SaveInkPic";

        /// <summary>
        /// 保存缩略图表集合
        /// </summary>
        public List<string> inkNames = new List<string>();

        /// <summary>
        /// 检测局域网是否开启
        /// </summary>
        public bool isLocalNetWork = false;

        /// <summary>
        /// UDP接收线程
        /// </summary>
        public Thread recThread;

        /// <summary>
        /// 保存白板文件的路径
        /// </summary>
        public string whiteBoardSaveFilePath = string.Empty;

        /// <summary>
        /// 打开白板文件的路径
        /// </summary>
        public string whiteBoardOpenFilePath = string.Empty;

        /// <summary>
        /// 重命名后文件路径
        /// </summary>
        public string renamePath = string.Empty;
        /// <summary>
        /// 白板是否已经保存
        /// </summary>
        public bool isWhiteBoardSaved = false;
        /// <summary>
        /// 白板文件是否已经打开
        /// </summary>
        public bool isWhiteBoardOpend = false;

        /// <summary>
        /// Set in Window_Loaded to 会议纪要 followed by ten digits of month, day, hour, minute and
        /// second plus .pdf; saveMailPDFWithRetun writes the mail PDF under this name in the
        /// meeting folder, so two starts in the same second share a name.
        /// </summary>
        public string pdfName = string.Empty;
        private string hmfName = string.Empty;


        //绘图模式状态量                                  
        public CustomEnum.CurrentInkMode tempCim = CustomEnum.CurrentInkMode.PAINT;
        //背景模式状态量
        public PathGrid.SelectedBackgroundManage currBackground = PathGrid.SelectedBackgroundManage.COLOR;
        //当前的页单位(从1开始)
        public int currentGridNum = 1;

        //串口行业工具使用
        public int SerialPort = 12005;
        /// <summary>
        /// Sets the singleton before building the XAML content, so GetInstance() returns this
        /// window even when it was created by XAML rather than by GetInstance.
        /// </summary>
        public MainWindow()
        {
            _instance = this;
            // The undo history is chosen when the canvas first creates its tool, so before the window is built.
            ToolDefFactory.UsingRedoUndo = Util.ConfigUtil.UsingRedoUndo;
            InitializeComponent();
        }
        /// <summary>
        /// Runs once when the window loads and sets up everything else in a fixed order: names and
        /// window geometry, background and pen flags from config, panel-specific width ratios, the
        /// canvas and the classroom proxy, then timers, the receiver thread and helper processes.
        /// The config reads come first, so a missing key or bad value throws before any timer or
        /// thread starts.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GlobalConst.SAGER_REC_LOG("==============JalteLor start==============", GlobalConst.DebugLevelType.tlINFO);
            // Both names carry the same MMddHHmmss stamp, so the PDF and the board file of one
            // session share their digits.
            pdfName = "会议纪要" + DateTime.Now.ToString("MMddHHmmss") + ".pdf";
            hmfName = "会议纪要" + DateTime.Now.ToString("MMddHHmmss") + ".hmf";
            // The primary-screen size goes into GlobalConst; the window itself then takes its size
            // and place from GlobalConst's MainWindow values rather than from the screen.
            GlobalConst.screenWidth = SystemParameters.PrimaryScreenWidth;
            GlobalConst.screenHeight = SystemParameters.PrimaryScreenHeight;
            // 设置窗口
            Width = GlobalConst.MainWindowWidth;
            Height = GlobalConst.MainWindowHeight;
            Left = GlobalConst.MainWindowLeft;
            Top = GlobalConst.MainWindowTop;
            GlobalConst.SAGER_REC_LOG("设置窗口：" + Width + " " + Height + " " + Left + " " + Top + " ", GlobalConst.DebugLevelType.tlINFO);
            //从应用程序的配置文件读取是否显示白板时间及笔效果
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            // Reads JalteLor.exe.config next to the executable. Every key used below must
            // exist, because a missing key makes Settings[key] null and .Value throws. The bool
            // settings must be "true" or "false".
            map.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            AppSettingsSection appSection = (AppSettingsSection)cfg.AppSettings;
            string currBackgroundImagePath = appSection.Settings["BackgroundImagePath"].Value;
            string currBackgroundColor = appSection.Settings["BackgroundColor"].Value;
            string currBackgroundType = appSection.Settings["BackgroundType"].Value;
            // customImage takes a picture path relative to the exe folder and falls back to the
            // built-in picture when the path is empty or the file is missing; color parses
            // BackgroundColor; any other type gets the built-in picture. currBackground records
            // the branch taken, because every new page copies it through SetBackground.
            if (currBackgroundType == "customImage")
            {
                if (!string.IsNullOrEmpty(currBackgroundImagePath) && File.Exists(System.Windows.Forms.Application.StartupPath + "\\" + currBackgroundImagePath))
                {
                    BitmapImage myBitmapImage = FileUtils.getThumbnailImg(System.Windows.Forms.Application.StartupPath + "\\" + currBackgroundImagePath);
                    this.PathGrid_Canvas.Background = new ImageBrush(myBitmapImage);
                    currBackground = PathGrid.SelectedBackgroundManage.CUSTOMIMG;
                }
                else
                {
                    this.PathGrid_Canvas.Background = new ImageBrush(new BitmapImage(new Uri("img/lc_background.png", UriKind.Relative)));
                    currBackground = PathGrid.SelectedBackgroundManage.DEFAULT;
                }
            }
            else if (currBackgroundType== "color")
            {
                BrushConverter brushConverter = new BrushConverter();
                // BrushConverter accepts forms such as #FFFFFF or a named colour; a value it
                // cannot parse throws here, and Window_Loaded has no catch around it.
                Brush brush = (Brush)brushConverter.ConvertFromString(currBackgroundColor);
                this.PathGrid_Canvas.Background = brush;
                currBackground = PathGrid.SelectedBackgroundManage.COLOR;
            }
            else
            {
                this.PathGrid_Canvas.Background = new ImageBrush(new BitmapImage(new Uri("img/lc_background.png", UriKind.Relative)));
                currBackground = PathGrid.SelectedBackgroundManage.DEFAULT;
            }

            // bool.Parse ignores letter case and surrounding spaces, so True and " false " both
            // work; any other text throws.
            showclock = bool.Parse(appSection.Settings["clockShow"].Value);
            this.isSingleWriteMode = bool.Parse(appSection.Settings["isSingleWriteMode"].Value);
            this.penPointEffectFlag = bool.Parse(appSection.Settings["penPointEffect"].Value);
            this.graphicModeFlag = bool.Parse(appSection.Settings["graphicMode"].Value);
            this.mailAddress = appSection.Settings["MailAddress"].Value;
            this.mailPassword = appSection.Settings["MailPassword"].Value;
            this.mailSendServer = appSection.Settings["MailSendServer"].Value;
            this.port = appSection.Settings["Port"].Value;
            this.serviceBaseUrl = appSection.Settings["serviceBaseUrl"].Value;
            this.mailServiceBaseUrl = appSection.Settings["mailServiceBaseUrl"].Value;
            this.whiteboardSaveStat = appSection.Settings["whiteboardSaveStat"].Value;
            this.whiteboardSavePath = appSection.Settings["whiteboardSavePath"].Value;
            this.wbSavePath = appSection.Settings["WBSavePath"].Value;
            this.wbSaveName = appSection.Settings["WBSaveName"].Value;
            this.wbSaveType = appSection.Settings["WBSaveType"].Value;

            // Hidden rather than Collapsed, so the clock label keeps its layout space when turned
            // off.
            this.Lable_time.Visibility = !showclock ? Visibility.Hidden : Visibility.Visible;
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = isSingleWriteMode;
            ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = this.penPointEffectFlag;
            mainInkCanvas.graphicMode = this.graphicModeFlag;
            mainInkCanvas.gridMode = this.graphicModeFlag;
            // graphicModeFlag overrides the SingleWriteModeFlag value set a few lines above:
            // graphic mode on means single-write on, off means off, and the toolbar's figure icon
            // is switched to match.
            if (this.graphicModeFlag)
            {
                ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = true;
                WB_Bottom_Tool.SmartImg.Source = new BitmapImage(new Uri("img/1080P/icon_figure_open.png", UriKind.Relative));
            }
            else
            {
                ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = false;
                WB_Bottom_Tool.SmartImg.Source = new BitmapImage(new Uri("img/1080P/icon_figure_close.png", UriKind.Relative));
            }
            //图形工具新加属性
            PathGrid_Canvas.currBackgroundColor = appSection.Settings["BackgroundColor"].Value;
            PathGrid_Canvas.currBackImagePath = appSection.Settings["BackgroundImagePath"].Value;
            PathGrid_Canvas.currBackgroundType = appSection.Settings["BackgroundType"].Value;
            // Marks Alt+F4 and Alt+Tab presses as handled so WPF routes them no further in this
            // window.
            this.KeyDown += (sender2, e2) =>
            {
                if (e2.KeyStates == Keyboard.GetKeyStates(Key.F4) && Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e2.Handled = true;
                }
                if (e2.KeyStates == Keyboard.GetKeyStates(Key.Tab) && Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e2.Handled = true;
                }
            };

            // Pen and eraser width ratios per panel type; Infrared_98 gets the largest values
            // (1.2, 1.6, 1.2), and any type without a case keeps the canvas's own defaults.
            switch (DeviceUtils.GetScreenType())
            {
                case DeviceUtils.ScreenType.Infrared_65:
                    GlobalConst.SAGER_REC_LOG("==========================65红外屏：", GlobalConst.DebugLevelType.tlINFO);
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 0.4;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 0.8;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 0.6;
                    break;
                case DeviceUtils.ScreenType.Infrared_75:
                    GlobalConst.SAGER_REC_LOG("==========================75红外屏：", GlobalConst.DebugLevelType.tlINFO);
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 0.4;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 0.8;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 0.6;
                    break;
                case DeviceUtils.ScreenType.Infrared_98:
                    GlobalConst.SAGER_REC_LOG("==========================98红外屏：", GlobalConst.DebugLevelType.tlINFO);
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 1.2;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 1.6;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 1.2;
                    break;
                case DeviceUtils.ScreenType.Capacitance_86:
                    GlobalConst.SAGER_REC_LOG("==========================86电容屏：", GlobalConst.DebugLevelType.tlINFO);
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 0.8;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 1.6;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 1.2;
                    break;
                default:
                    break;
            }


            // The first page is the XAML PathGrid_Canvas, so it must be attached as currPathGrid,
            // with the background type chosen above, before anything draws on the board or pages
            // are added.
            mainInkCanvas.Visibility = Visibility.Visible;
            mainInkCanvas.currPathGrid = PathGrid_Canvas;
            mainInkCanvas.currPathGrid.BackgroundManage = currBackground;
            // 画板读取的设置
            ZalvaLor.GardeFenInkCanvas.UsingMouseWrite = Util.ConfigUtil.UsingMouseWrite;
            ZalvaLor.GardeFenInkCanvas.IgnoreLongStroke = Util.ConfigUtil.IgnoreLongStroke;
            ZalvaLor.GardeFenInkCanvas.IsUsingTouchErase = Util.ConfigUtil.IsUsingTouchErase;
            mainInkCanvas.UsingAreaSelect = Util.ConfigUtil.UsingAreaSelect;
            mainInkCanvas.IsAddPointInDown = Util.ConfigUtil.IsAddPointInDown;
            // Passed as a delegate, so the canvas reads ConfigUtil.IsWriteAble each time it asks
            // rather than a value fixed at load.
            mainInkCanvas.WriteAble = () => Util.ConfigUtil.IsWriteAble;
            // 触摸书写时隐藏光标，鼠标书写时显示
            ZalvaLor.GardeFenInkCanvas.SetCursorStatusAction = () => mainInkCanvas.Cursor = ZalvaLor.GardeFenInkCanvas.UsingMouseWrite ? Cursors.Arrow : Cursors.None;

            // 课堂代理：本地通信、远程同步服务器、画板和扩展命令的发送
            ZaldaLor.IClassProxy classProxy = ZaldaLor.Impl.ClassProxyFactory.ClassProxy;
            // Local communication gets this window and the canvas; the remote client is pointed at
            // the MQTT address and port from ConfigUtil before the proxy is given the canvas and
            // the write-permission check.
            classProxy.StartLocalCommunication(new JalteLor.Class.LocalHandle(this, mainInkCanvas));
            GardeFenRemote.HiRemoteFactory.Client.SetMQTT(Util.ConfigUtil.MqttIP, Util.ConfigUtil.MqttPort);
            classProxy.SetCanvas(mainInkCanvas);
            classProxy.IsBoardWriteAble = () => Util.ConfigUtil.IsWriteAble;
            // Extension commands from ProcessProxy are wrapped as a PointItem with the Extends
            // action and sent through the same classroom proxy as board data.
            ProcessProxy.SendToRemote = extends => classProxy.SendToRemote(new PointItem { CmdAction = PointItem.CommandAction.Extends, ExtendsInfo = extends });
            ucMenuBar.StartProcessAction = name => ProcessProxy.OnProcess(name, null, null);
            ucMenuBar.UsingRedoUndo = Util.ConfigUtil.UsingRedoUndo;

            // The clock is set once now and then every 40 seconds, so the shown minute can lag the
            // real one by up to 40 seconds.
            DispatcherTimer dt = new DispatcherTimer();
            Lable_time.Text = System.DateTime.Now.ToString("HH:mm");
            dt.Tick += (s, e1) => { Lable_time.Text = System.DateTime.Now.ToString("HH:mm"); };
            dt.Interval = TimeSpan.FromSeconds(40);
            dt.Start();
            DropShadowEffect shadowEffect = new DropShadowEffect();
            shadowEffect.ShadowDepth = 4;
            shadowEffect.Color = Colors.White;
            shadowEffect.Opacity = 0.3;

            //初始化
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 10;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(InitTempFileTimer_Tick);
            timer.Start();
            // Strip events for adding, removing and switching pages all land in methods of this
            // window, which keep the pages, inkNames and the page cache in step.
            PreviewList_View.Add += new ControlPreviewList.AddHandler(LView_Add);//左侧添加
            PreviewList_View.Remove += new ControlPreviewList.RemoveHandler(lView_Remove);//右侧添加
            PreviewList_View.ChangeInkCanvas += new ControlPreviewList.ChangeInkCanvasHandler(LView_ChangeInkCanvas);//切换inkCanvas
            // Fires once after 3 seconds; getCaptureImgTimer_Tick then stops it.
            DispatcherTimer getCaptureImgTimer = new DispatcherTimer();
            getCaptureImgTimer.Tick += new EventHandler(getCaptureImgTimer_Tick);
            getCaptureImgTimer.Interval = TimeSpan.FromSeconds(3);
            getCaptureImgTimer.Start();
            //全屏
            if(!ZalvaLor.GardeFenInkCanvas.testTpFlag)
            {
                this.Cursor = Cursors.None;
            }

            //加载基础事件-画板
            mainInkCanvas.EventSubscription();
            // errorBack always leads to the fixed ten-picture toast in mainInkCanvas_errorBack,
            // whatever message the canvas passes.
            mainInkCanvas.errorBack += mainInkCanvas_errorBack;
            // Chooses the writing mode from the stroke type and the single-write flag, so it has
            // to run after the flags above are set.
            this.ChangePen();
            // Half a second after load this one-shot timer makes the window fully opaque if it is
            // not.
            DispatcherTimer setOpacityTimer = new DispatcherTimer();

            setOpacityTimer.Interval = TimeSpan.FromSeconds(0.5);
            setOpacityTimer.Tick += new EventHandler(setOpacityTimer_Tick);
            setOpacityTimer.Start();
            //配置
            System.Timers.Timer stimer = new System.Timers.Timer();
            stimer.Interval = 1000;
            stimer.Elapsed += new System.Timers.ElapsedEventHandler(share_Tick);
            stimer.Start();

            System.Timers.Timer tmAndroidIP = new System.Timers.Timer();
            tmAndroidIP.Interval = 1000;
            tmAndroidIP.Elapsed += new System.Timers.ElapsedEventHandler(AndroidIP_Tick);
            tmAndroidIP.Start();

            //启动UDP消息接收线程
            recThread = new Thread(new ThreadStart(ReceiveData));
            recThread.IsBackground = true;
            recThread.Start();

            // One second after load, localIP_Tick replaces localNetIp with this machine's first
            // IPv4 address.
            System.Timers.Timer tmLocalIP = new System.Timers.Timer();
            tmLocalIP.Interval = 1000;
            tmLocalIP.Elapsed += new System.Timers.ElapsedEventHandler(localIP_Tick);
            tmLocalIP.Start();


            // Starts the upgrade helper with "JalteLor" as its argument. A missing helper is
            // only logged.
            try
            {
                GlobalConst.SAGER_REC_LOG("调用升级程序", GlobalConst.DebugLevelType.tlINFO);
                System.Diagnostics.Process appStart = new System.Diagnostics.Process();
                String appPath = "C:\\Program Files (x86)\\OtaUpgradeProcess\\";
                String appParam = "JalteLor";
                appStart.StartInfo.WorkingDirectory = appPath;
                appStart.StartInfo.FileName = appPath + "OtaUpgradeProcess.exe";
                GlobalConst.SAGER_REC_LOG("升级程序路径：" + (appPath + "OtaUpgradeProcess.exe"), GlobalConst.DebugLevelType.tlINFO);
                appStart.StartInfo.Arguments = appParam;
                GlobalConst.SAGER_REC_LOG("升级参数：" + appParam, GlobalConst.DebugLevelType.tlINFO);
                appStart.Start();

            }
            catch
            {
                GlobalConst.SAGER_REC_LOG("没有检测到升级程序或升级程序执行异常", GlobalConst.DebugLevelType.tlINFO);
            }
            //关闭笔更新的配置更改为KR-MMI更新配置
             ExeConfigurationFileMap map2 = new ExeConfigurationFileMap();
             map2.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\SmartPen.exe.config";
             Configuration cfg2 = ConfigurationManager.OpenMappedExeConfiguration(map2, ConfigurationUserLevel.None);
             AppSettingsSection appSection2 = (AppSettingsSection)cfg2.AppSettings;
             string str = System.Windows.Forms.Application.StartupPath + "\\KR-MMI_20201208.exe";
             bool CanUpdateSmartPen = bool.Parse(appSection2.Settings["CanUpdateSmartPen"].Value);
            // The pen-update program beside the exe runs only when it exists and the flag is true.
            // The config file is then edited as raw XML, setting value to false on every add
            // element whose key is CanUpdateSmartPen, so the program runs on this start only.
            if (File.Exists(str) &(CanUpdateSmartPen== true))
             {
                 System.Diagnostics.Process app = new System.Diagnostics.Process();
                 app.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
                 app.StartInfo.FileName = str;
                 app.Start();

               XmlDocument xmlDoc = new XmlDocument();
               string path = System.Windows.Forms.Application.StartupPath + "\\SmartPen.exe.config";
               xmlDoc.Load(path);
               XmlNodeList Nodes = xmlDoc.GetElementsByTagName("add");
               for (int i = 0; i < Nodes.Count; i++)
               {
                XmlAttribute key = Nodes[i].Attributes["key"];
                if (key.Value.Equals("CanUpdateSmartPen"))
                  {
                    key = Nodes[i].Attributes["value"];
                    key.Value = "false";
                    }
                     }
               xmlDoc.Save(path);
             }
        }

        /// <summary>
        /// The msg argument is not shown; the toast text is always the fixed notice that at most
        /// ten pictures can be added.
        /// </summary>
        private void mainInkCanvas_errorBack(string msg)
        {
            JalteLor.ToastXaml.MyNotification.getInstence().showErrorMessage("最多添加十张图片", this);
        }
        #region 多线程处理安卓端信息
        /// <summary>
        /// Waits until the remote address is known, then listens on g_remote_port for text messages
        /// and hands those starting with lanstat (any letter case) to ProcessLanStatQueryBack.
        /// Unlike sendToAndroid, reaching 100 polls only logs, and the wait continues until an
        /// address arrives. Receive errors are logged and the loop goes on.
        /// </summary>
        private void ReceiveAndroidData()
        {
            //检测主机ip，端口信息，测试副屏
            UdpClient udpClient = null;
            
            IPEndPoint endpoint;
            if (GlobalConst.g_remote_ip == null || GlobalConst.g_remote_ip == "")
            {
                // Sends the address request through the serial tool; ReceiveData is where this
                // class stores the reply in g_remote_ip and g_remote_port.
                getAndroidIP();
                int m = 0;
                while (GlobalConst.g_remote_ip == null || GlobalConst.g_remote_ip == "")
                {
                    System.Threading.Thread.Sleep(10);
                    m++;
                    if (m == 100)
                    { GlobalConst.SAGER_REC_LOG("未获取到整机ip，无法发送消息！", GlobalConst.DebugLevelType.tlINFO); }
                }                
            }
            try
            {
                // Binding fails when another socket already holds the port; the method then logs
                // and ends without listening.
                udpClient = new UdpClient(GlobalConst.g_remote_port);
            }
            catch(Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("整机udpclent接收端创建失败：" + ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
                return;
            }
            endpoint = null;
            while (true)
            {
                try
                {
                    Byte[] reciveddata = udpClient.Receive(ref endpoint);

                    // Encoding.Default depends on the runtime and the machine, so senders must use
                    // the same encoding for non-ASCII text to arrive intact.
                    string recStr = Encoding.Default.GetString(reciveddata);
                    GlobalConst.SAGER_REC_LOG("白板接收安卓UDP消息：" + recStr, GlobalConst.DebugLevelType.tlINFO);
                    // Only lanstat replies are acted on; every other message is logged and
                    // dropped.
                    if (recStr.ToLower().StartsWith("lanstat"))
                    {                        
                        ProcessLanStatQueryBack(recStr);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    GlobalConst.SAGER_REC_LOG(ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
                }
            }
        } 
        #endregion

        #region 接收串口工具
        /// <summary>
        /// Serial-tool listener run on recThread: binds UDP port SerialPort (12005), drops
        /// datagrams not sent from this machine, and acts on two replies recognised by their fixed
        /// nine-token header. The status reply sets isLocalNetWork; the address reply sets
        /// GlobalConst.g_remote_ip and g_remote_port, which sendToAndroid and ReceiveAndroidData
        /// wait for. Errors inside the loop are logged and receiving continues; the loop has no
        /// exit of its own.
        /// </summary>
        public void ReceiveData()
        {
            UdpClient udpClient = null;
            try
            {
                udpClient = new UdpClient(SerialPort);
            }
            catch (Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("与串口工具的udpclent接收端创建失败：" + ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
                return;
            }
            IPEndPoint endpoint = null;
            //实时接受传入的数据
            while (true)
            {
                try
                {
                    Byte[] reciveddata = udpClient.Receive(ref endpoint);
                    // IsLocalAddress accepts loopback and this machine's own addresses, so only
                    // programs on this machine can change the LAN flag or the remote address.
                    if (endpoint == null || !IsLocalAddress(endpoint.Address))
                    {
                        GlobalConst.SAGER_REC_LOG("忽略非本机来源的串口工具UDP消息：" + (endpoint == null ? "" : endpoint.ToString()), GlobalConst.DebugLevelType.tlINFO);
                        continue;
                    }
                    string recStr = Encoding.Default.GetString(reciveddata);
                    GlobalConst.SAGER_REC_LOG("白板接收串口工具UDP消息：" + recStr, GlobalConst.DebugLevelType.tlINFO);
                    // Messages are hex bytes written as two-character tokens separated by single
                    // spaces, which the index arithmetic below relies on.
                    if (recStr.Contains("AB AB 00 07 C1 58 00 00 01"))
                    {
                        // Token k starts at character 3k, so characters 27 and 28 are token 9, the
                        // first after the header; replies shorter than 30 characters are skipped
                        // before Substring could fail.
                        if (recStr.Length<30)
                        {
                            GlobalConst.SAGER_REC_LOG("局域网分享状态查询缺乏数据", GlobalConst.DebugLevelType.tlINFO);
                            continue;
                        }
                        // "00" clears isLocalNetWork and "01" sets it; any other token leaves it
                        // unchanged.
                        string OnOffStatus = recStr.Substring(27, 2);
                        if (OnOffStatus.Equals("00"))//关闭
                        {                           
                            GlobalConst.SAGER_REC_LOG("局域网分享关闭！", GlobalConst.DebugLevelType.tlINFO);                          
                            isLocalNetWork = false;
                        }
                        else if (OnOffStatus.Equals("01"))//开启
                        {                            
                            GlobalConst.SAGER_REC_LOG("局域网分享打开！", GlobalConst.DebugLevelType.tlINFO);
                            
                            isLocalNetWork = true;
                        }
                    }
                    
                    else if (recStr.Contains("AB AB 00 0C C1 46 00 00 01"))
                    {
                        if (recStr.Contains("C1 46 00 00 01"))
                        {
                                string[] sArray = recStr.Split(' ');
                                List<string> listString = new List<string>();
                                if (sArray.Length < 15)
                                {
                                    GlobalConst.SAGER_REC_LOG("整机IP、端口信息返回错误！", GlobalConst.DebugLevelType.tlINFO);
                                    continue;
                                }
                                else
                                {
                                    for (int i = 9; i < 15; i++)
                                    {
                                        // A token that is not hex makes Convert.ToInt32 throw; the
                                        // outer catch logs it and the loop keeps receiving.
                                        string str = Convert.ToString(Convert.ToInt32(sArray[i], 16), 10);
                                        listString.Add(str);
                                    }
                                    if (listString.Count == 6)
                                    {
                                        string str = "";
                                        str += listString[0] + "." + listString[1] + "." + listString[2] + "." + listString[3];
                                        GlobalConst.g_remote_ip = str;
                                        //整机端口16位
                                        GlobalConst.g_remote_port = Convert.ToInt32(listString[4]) * 256 + Convert.ToInt32(listString[5]);
                                        str = str + ":";
                                        str += Convert.ToString(Convert.ToInt32(listString[4]) * 256 + Convert.ToInt32(listString[5]));
                                        GlobalConst.SAGER_REC_LOG("整机IP、端口：" + str, GlobalConst.DebugLevelType.tlINFO);
                                    }
                                    else
                                    {
                                        GlobalConst.SAGER_REC_LOG("整机IP、端口信息返回错误！", GlobalConst.DebugLevelType.tlINFO);
                                        continue;
                                    }

                                }                          
                        }
                        else
                        {
                            GlobalConst.SAGER_REC_LOG("获取整机ip、端口信息失败！", GlobalConst.DebugLevelType.tlINFO);
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalConst.SAGER_REC_LOG(ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
                }
            }
        }
        /// <summary>
        /// Returns false for null, true for loopback, and true for any unicast address assigned to
        /// any interface of this machine, whatever that interface's state. If listing the
        /// interfaces fails, the error is logged and the answer is false.
        /// </summary>
        private static bool IsLocalAddress(IPAddress address)
        {
            if (address == null)
            {
                return false;
            }
            if (IPAddress.IsLoopback(address))
            {
                return true;
            }
            try
            {
                foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.Equals(address))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("获取本机地址失败：" + ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }
            return false;
        }

        /// <summary>
        /// Parses each space-separated token as hex and XORs the low bytes, returning two
        /// upper-case hex digits: "0A 05" gives "0F". A token that is not hex, including the empty
        /// token that a double space produces, makes the method return null instead of throwing.
        /// </summary>
        public string CalcXOR(string str)
        {
            try
            {
                string[] ss = new string[10];
                ss = str.Split(' ');
                byte xor = (byte)Convert.ToInt32(ss[0], 16);

                for (int i = 1; i < ss.Count(); i++)
                {
                    xor ^= (byte)Convert.ToInt32(ss[i], 16);
                }
                string str2 = xor.ToString("X2").ToUpper();
                return str2;
            }
            catch
            {
                return null;
            }
        }
        #endregion



        #region  解析内网信息
        private void ProcessLanStatQueryBack(string rec)
        {
            string[] s = rec.Split(' ');
            if (s.Length > 1)
            {
                var v = s[1].Split(',');
                int status = Convert.ToInt32(v[0]);
                if (status == 1)
                {
                    if (v.Length != 4)
                        return;
                    isLocalNetWork = true;
                    localNetIp = v[1].Split(':').ElementAt(1);
                    wifiName = v[2].Split(':').ElementAt(1);
                    wifiPassword = v[3].Split(':').ElementAt(1);
                }
                else
                {
                    isLocalNetWork = false;                    
                }
            }
        } 
        #endregion

        #region 截图

        /// <summary>
        /// 截取当前白板图片
        /// </summary>
        public void GetCanvasCaptures()
        {
            // Writes page1.png, page2.png and so on under Cache\CanvasCapture in page order,
            // switching to each page before its capture and back to the page that was current at
            // the end. Passing false means every switch also shows the page-number toast.
            string CanvasCaptureDir = GlobalConst.MidevelPath + "\\Cache\\CanvasCapture\\";
            if (!Directory.Exists(CanvasCaptureDir))
            {
                Directory.CreateDirectory(CanvasCaptureDir);
            }
            int num = 0;
            PathGrid oldPathGrid = mainInkCanvas.currPathGrid;
            foreach (PathGrid ink in inkCanvasGrid.Children)
            {
                num++;                
                LView_ChangeInkCanvas(ink, false);
                CanvasCaptureUtils.GetCanvasCapture(ink, CanvasCaptureDir + "page" + num + ".png", inkCanvasGrid);
                
            }
            LView_ChangeInkCanvas(oldPathGrid, false);
        }

        #endregion


        #region 背景设置--滑动改变背景

        /// <summary>
        /// With conFilePath set, the file's first line is the type, the second the color and the
        /// third the image path. The third line is read for every type other than color, so such
        /// files need three lines. Without a file, the type is the name of the board's
        /// SelectedBackgroundManage (DEFAULT, CUSTOMIMG or COLOR); no match leaves the page
        /// unchanged. Either way the page keeps the type, colour and path for its page file.
        /// </summary>
        private void SetBackground(string background, PathGrid pathGrid,string conFilePath="")
        {
            BrushConverter brushConverter = new BrushConverter();
            Brush brush = null;
            // The config is opened on every call, so a changed BackgroundColor or
            // BackgroundImagePath applies to pages set up afterwards.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            AppSettingsSection appSection = (AppSettingsSection)cfg.AppSettings;
            if (conFilePath=="")
            {
                if (background == PathGrid.SelectedBackgroundManage.DEFAULT.ToString())
                {
                    pathGrid.Background = new ImageBrush(new BitmapImage(new Uri("img/lc_background.png", UriKind.Relative))); //imgPath是相对路径 
                    pathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.DEFAULT;
                    pathGrid.currBackgroundType = "defaultImage";
                    
                }
                else if (background == PathGrid.SelectedBackgroundManage.CUSTOMIMG.ToString())
                {
                    var bgImagePath = appSection.Settings["BackgroundImagePath"].Value;
                    GlobalConst.SAGER_REC_LOG("当前背景色2：" + bgImagePath, GlobalConst.DebugLevelType.tlINFO);
                    pathGrid.Background = new ImageBrush(FileUtils.getThumbnailImg(System.Windows.Forms.Application.StartupPath + "\\" + bgImagePath));
                    pathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.CUSTOMIMG;
                    pathGrid.currBackgroundType = "customImage";
                    pathGrid.currBackImagePath = bgImagePath;
                }
                else if (background == PathGrid.SelectedBackgroundManage.COLOR.ToString())
                {
                    var bgcolorValue = appSection.Settings["BackgroundColor"].Value;
                    GlobalConst.SAGER_REC_LOG("当前背景色3：" + bgcolorValue, GlobalConst.DebugLevelType.tlINFO);
                    brush = (Brush)brushConverter.ConvertFromString(bgcolorValue);
                    pathGrid.Background = brush;
                    pathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.COLOR;
                    pathGrid.currBackgroundType = "color";
                    pathGrid.currBackgroundColor = bgcolorValue;
                }
            }
            else
            {
                // The three values are stored on the page before the brush is chosen, so the next
                // SaveBackConfig writes them back as read, even for a type the branches below
                // treat as default.
                string[] str = File.ReadAllLines(conFilePath);
                pathGrid.currBackgroundType = str[0];
                pathGrid.currBackgroundColor = str[1];
                pathGrid.currBackImagePath = str[2];
                if (str[0] == "color")
                {
                    string bgcolorValue = str[1];
                    GlobalConst.SAGER_REC_LOG("当前背景色4：" + bgcolorValue, GlobalConst.DebugLevelType.tlINFO);
                    brush = (Brush)brushConverter.ConvertFromString(bgcolorValue);
                    pathGrid.Background = brush;
                    pathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.COLOR;
                }
                else if (str[0] == "customImage") 
                {
                    var bgImagePath = str[2];
                    GlobalConst.SAGER_REC_LOG("当前背景色5：" + bgImagePath, GlobalConst.DebugLevelType.tlINFO);
                    pathGrid.Background = new ImageBrush(FileUtils.getThumbnailImg(System.Windows.Forms.Application.StartupPath + "\\" + bgImagePath));
                    pathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.CUSTOMIMG;
                }
                else
                {
                    // Any type other than color or customImage, such as defaultImage, gets the
                    // built-in picture.
                    var bgImagePath = str[2];
                    GlobalConst.SAGER_REC_LOG("当前背景色6：" + bgImagePath, GlobalConst.DebugLevelType.tlINFO);
                    pathGrid.Background = new ImageBrush(new BitmapImage(new Uri("img/lc_background.png", UriKind.Relative)));
                    pathGrid.BackgroundManage = PathGrid.SelectedBackgroundManage.DEFAULT;
                }
            }
            
        } 
        #endregion

        #region 恢复默认设置

        /// <summary>
        /// Clears the pen state and both undo and redo histories, greys out and disables
        /// WB_Bottom_Tool's prveiousImg and nextImg (the pair loadHmfFile also resets with the
        /// histories), and closes the toolbar's second-level menus. A failure is logged by message
        /// only, and the steps after it are skipped.
        /// </summary>
        public void ResetDefaultSetting()
        {
            LogHelper.Info("恢复白板默认设置");
            try
            {
                CloseBrushToolAddColor();
                OperationClass.toolDef.CleanRedo();
                OperationClass.toolDef.CleanUndo();
                WB_Bottom_Tool.prveiousImg.Opacity = 0.3;
                WB_Bottom_Tool.prveiousImg.IsEnabled = false;
                WB_Bottom_Tool.nextImg.Opacity = 0.3;
                WB_Bottom_Tool.nextImg.IsEnabled = false;
                GetInstance().CloseAllSecondMenu();
            }
            catch (Exception e)
            {
                LogHelper.Info(e.Message);
            }
        } 
        #endregion

        #region 清缓存

        /// <summary>
        /// Deletes only the JalteLor folder under AppImgCapture. Errors are ignored.
        /// </summary>
        private void delCaptureImg()
        {
            try
            {
                //截图上传删除

                DirectoryInfo di = new DirectoryInfo(GlobalConst.AppImgCapture);
                if (di.Exists)
                {
                    foreach (DirectoryInfo dChild in di.GetDirectories())
                    {
                        if (dChild.Name == "JalteLor")
                        {
                            dChild.Delete(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        } 
        #endregion

        #region 切换场景


        /// <summary>
        /// Makes inkCanvas the shown page: every other page is hidden at ZIndex 1, the chosen one
        /// is visible at ZIndex 2 and becomes currPathGrid, and currentGridNum becomes its 1-based
        /// position. The page label follows, and the page arrows dim to 0.3 opacity on the first or
        /// last page. Nothing is saved here; callers leaving a page with content save it first, as
        /// changePage does. isOpenHmf only suppresses the toast.
        /// </summary>
        public void LView_ChangeInkCanvas(PathGrid inkCanvas, bool isOpenHmf)
        {
            /*新添加，每次切换画布的时候重置*/
            mainInkCanvas.resetAllTempInfo();
            int gridNum = 0;
            foreach (var child in inkCanvasGrid.Children)
            {
                gridNum++;
                if (child == inkCanvas)
                {
                    currentGridNum = gridNum;//当前页
                }
                else
                {
                    ((PathGrid)child).Visibility = Visibility.Hidden;
                }
                ((UIElement)child).SetValue(Panel.ZIndexProperty, 1);
            }
            mainInkCanvas.currPathGrid = (PathGrid)inkCanvas;
            ((UIElement)inkCanvas).SetValue(Panel.ZIndexProperty, 2);
            inkCanvas.Visibility = Visibility.Visible;
            WB_Bottom_Tool.pageP.Content = currentGridNum;
            if (currentGridNum == 1)
            {
                WB_Bottom_Tool.page_previousImg.Opacity = 0.3;
            }
            else
            {
                WB_Bottom_Tool.page_previousImg.Opacity = 1;
            }
            if (currentGridNum == inkCanvasGrid.Children.Count)
            {
                WB_Bottom_Tool.page_nextImg.Opacity = 0.3;
            }
            else
            {
                WB_Bottom_Tool.page_nextImg.Opacity = 1;
            }

            if (!isOpenHmf)
            {
                MyNotification.getInstence().showMessage("第" + currentGridNum + "页", false, true);
                // Removing before adding keeps exactly one subscription, so keys from the toast
                // are not handled twice after repeated page switches.
                MyNotification.getInstence().key_down -= MainWindow_key_down;
                MyNotification.getInstence().key_down += MainWindow_key_down;
            }
          
        }
        /// <summary>
        /// Passes keys raised by the notification toast to the window's paging handler, so PageUp
        /// and PageDown pressed there still turn pages.
        /// </summary>
        private void MainWindow_key_down(System.Windows.Input.KeyEventArgs e)
        {
            Window_PreviewKeyDown(null, e);
        }
        #endregion

        public void CloseAllSecondMenu()
        {
            //关闭底部工具栏第二级菜单
            WB_Bottom_Tool.CloseWB_Tool_Menu();
        }
        /// <summary>
        /// Every mode change also turns graphic mode off and releases the current selection, with
        /// NaN for both coordinates, the same call ClearAllContent makes.
        /// </summary>
        public void ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode settingMode)
        {
            mainInkCanvas.CurrSettingMode = settingMode;
            mainInkCanvas.graphicMode = false;
            mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
        }








        /// <summary>
        /// 工具栏笔迹
        /// </summary>
        public void ChangePen()
        {
            tempCim = CustomEnum.CurrentInkMode.PAINT;
            // BASE strokes give SINGLE and HARD strokes give PENCIL when single-write is on; any
            // other stroke type, or single-write off, gives MULTIPLE.
            if (GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.BASE)
            {
                if (ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag)
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.SINGLE);
                }
                else
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.MULTIPLE);
                }
            }
            else if (GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.HARD)
            {
                if (ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag)//如果是单笔说
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.PENCIL);
                }
                else
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.MULTIPLE);
                }

            }
            else
            {
                ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.MULTIPLE);
            }

        }



        /// <summary>
        /// Removes a page's files from the cache and closes the gap: NN.thmf and NN.txt of every
        /// higher page up to 500 move down one number. Deleting page 3 removes 03.*, then moves 04
        /// to 03, and so on to 10 to 09 and 11 to 10. Names below 10 carry a leading zero, which is
        /// why 10 has its own branch. A failure is logged and the renames after it are skipped.
        /// </summary>
        private void AdjustThmfNamesDel(int page)
        {
            try
            {
                string folder = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
                string thmfNameSrc = string.Empty;
                string thmfNameDes = string.Empty;
                string previewConfNameSrc = string.Empty;
                string previewConfNameDes = string.Empty;
                if (page < 10)
                {
                    thmfNameSrc = folder + "\\0" + page + ".thmf";
                    previewConfNameSrc = folder + "\\0" + page + ".txt";
                }
                else
                {
                    thmfNameSrc = folder + "\\" + page + ".thmf";
                    previewConfNameSrc = folder + "\\" + page + ".txt";
                }
                //首先将当前页删除掉
                if (File.Exists(thmfNameSrc))
                {
                    File.Delete(thmfNameSrc);
                }
                if (File.Exists(previewConfNameSrc))
                {
                    File.Delete(previewConfNameSrc);
                }
                // 500 is the page limit LView_Add enforces, so the loop covers every possible page
                // number.
                for (int i = page + 1; i <= 500; i++)
                {
                    if (i < 10)
                    {
                        thmfNameSrc = folder + "\\0" + i + ".thmf";
                        thmfNameDes = folder + "\\0" + (i - 1) + ".thmf";
                        previewConfNameSrc = folder + "\\0" + i + ".txt";
                        previewConfNameDes = folder + "\\0" + (i - 1) + ".txt";
                    }
                    else if (i == 10)
                    {
                        thmfNameSrc = folder + "\\10.thmf";
                        thmfNameDes = folder + "\\09.thmf";
                        previewConfNameSrc = folder + "\\10.txt";
                        previewConfNameDes = folder + "\\09.txt";
                    }
                    else
                    {
                        thmfNameSrc = folder + "\\" + i + ".thmf";
                        thmfNameDes = folder + "\\" + (i - 1) + ".thmf";
                        previewConfNameSrc = folder + "\\" + i + ".txt";
                        previewConfNameDes = folder + "\\" + (i - 1) + ".txt";
                    }
                    if (File.Exists(thmfNameSrc))
                    {
                        FileInfo fi = new FileInfo(thmfNameSrc);
                        // MoveTo throws when the target exists; deleting the page's own files
                        // first frees the first target, and each later target has just been
                        // vacated.
                        fi.MoveTo(Path.Combine(thmfNameDes));
                    }
                    if (File.Exists(previewConfNameSrc))
                    {
                        FileInfo fi = new FileInfo(previewConfNameSrc);
                        fi.MoveTo(Path.Combine(previewConfNameDes));
                    }
                }
            }
            catch (Exception e)
            {
                GlobalConst.SAGER_REC_LOG("AdjustThmfNamesDel Error: " + e.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }
        }


        /// <summary>
        /// Makes room in the cache after page: from 500 downwards, each NN.thmf and NN.txt numbered
        /// above page moves up one number, and page's own files stay where they are. With page 8
        /// the loop ends at i = 9, moving 09 to 10 after every higher file has already moved up.
        /// Failures are logged and the rest skipped.
        /// </summary>
        private void AdjustThmfNamesAdd(int page)
        {
            try
            {
                string folder = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
                string thmfNameSrc = string.Empty;
                string thmfNameDes = string.Empty;
                string previewConfNameSrc = string.Empty;
                string previewConfNameDes = string.Empty;
                // Counting down matters: counting up would try to move 04 onto 05 before 05 had
                // moved away, and MoveTo would throw.
                for (int i = 500; i > page; i--)
                {
                    if (i < 9)
                    {
                        thmfNameSrc = folder + "\\0" + i + ".thmf";
                        thmfNameDes = folder + "\\0" + (i + 1) + ".thmf";
                        previewConfNameSrc = folder + "\\0" + i + ".txt";
                        previewConfNameDes = folder + "\\0" + (i + 1) + ".txt";
                    }
                    else if (i == 9)
                    {
                        thmfNameSrc = folder + "\\09.thmf";
                        thmfNameDes = folder + "\\10.thmf";
                        previewConfNameSrc = folder + "\\09.txt";
                        previewConfNameDes = folder + "\\10.txt";
                    }
                    else
                    {
                        thmfNameSrc = folder + "\\" + i + ".thmf";
                        thmfNameDes = folder + "\\" + (i + 1) + ".thmf";
                        previewConfNameSrc = folder + "\\" + i + ".txt";
                        previewConfNameDes = folder + "\\" + (i + 1) + ".txt";
                    }
                    if (File.Exists(thmfNameSrc))
                    {
                        FileInfo fi = new FileInfo(thmfNameSrc);
                        fi.MoveTo(Path.Combine(thmfNameDes));
                    }
                    if (File.Exists(previewConfNameSrc))
                    {
                        FileInfo fi = new FileInfo(previewConfNameSrc);
                        fi.MoveTo(Path.Combine(previewConfNameDes));
                    }
                }
            }
            catch (Exception e)
            {
                GlobalConst.SAGER_REC_LOG("AdjustThmfNamesAdd Error: " + e.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }

        }

        #region 左侧页面创建、删除、切换事件
        /// <summary>
        /// Asks first through DeleteDailog; the page goes only in its deleteClick handler. With one
        /// page left the page stays: its content is cleared, the whole page cache is deleted, and
        /// an undo record of the cleared content is added with redo emptied. Otherwise the page,
        /// its thumbnail file and its inkNames entry go, an undo record is added, the cache is
        /// renumbered and a new current page is chosen.
        /// </summary>
        private void lView_Remove(PathGrid inkCanvas, bool isClearAll)
        {
            DeleteDailog deleteDialog = new DeleteDailog(inkCanvas, isClearAll);
            deleteDialog.deleteClick += (s, e1) =>
            {
                deleteDialog.Close();
                //添加撤销删除一页记录
                if (inkCanvasGrid.Children.Count == 1)
                {
                    mainInkCanvas.clearAllContent();
                    string folder = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
                    if (Directory.Exists(folder))
                    {
                        Directory.Delete(folder, true);
                    }
                    //如果没有页面，插入页面撤销记录
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        //添加撤销删除一页记录
                        OperationClass.toolDef.AddUndo(mainInkCanvas.currPathGrid.strokes,
                            mainInkCanvas.currPathGrid.imgList, mainInkCanvas.currPathGrid.excel_grids, mainInkCanvas.currPathGrid);
                        this.WB_Bottom_Tool.currentInkCanvas_enableUndo();
                        OperationClass.toolDef.CleanRedo();
                    }));
                }
                else
                {
                    // ii ends as the 1-based position of inkCanvas; page holds the same value once
                    // the match is found.
                    int ii = 0;
                    int page = 0;
                    foreach (var child in inkCanvasGrid.Children)
                    {
                        ii++;
                        if (child == inkCanvas)
                        {
                            page = ii;
                            break;
                        }
                    }
                    // inkNames[ii - 1] is the removed page's thumbnail; removing it at the page's
                    // index keeps inkNames aligned with the remaining pages.
                    string path = inkNames[ii - 1];
                    //删除缩略图
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    inkNames.RemoveAt(ii - 1);
                    inkCanvasGrid.Children.Remove(inkCanvas);
                    //添加撤销记录
                    OperationClass.toolDef.AddUndoPage(inkCanvas, "DELETE", page);
                    WB_Bottom_Tool.currentInkCanvas_enableUndo();
                    AdjustThmfNamesDel(page);
                    if (currentGridNum == page)
                    {
                        // Deleting the current page shows the one before it: deleting page 3 shows
                        // index 1, page 2; deleting page 1 shows index 0, the former page 2.
                        // isClearAll is passed on, so it only decides whether the page toast
                        // appears.
                        int changePage = page - 2 < 0 ? 0 : page - 2;
                        LView_ChangeInkCanvas((PathGrid)inkCanvasGrid.Children[changePage], isClearAll);
                    }
                    else
                    {
                        //如果删除页在当前页之前则需要切换当前页
                        if (currentGridNum > page)
                        {
                            currentGridNum--;
                            WB_Bottom_Tool.pageP.Content = currentGridNum;
                        }
                        if (currentGridNum == 1)
                        {
                            WB_Bottom_Tool.page_previousImg.Opacity = 0.3;
                        }
                        else
                        {
                            WB_Bottom_Tool.page_previousImg.Opacity = 1;
                        }
                        if (currentGridNum == inkCanvasGrid.Children.Count)
                        {
                            WB_Bottom_Tool.page_nextImg.Opacity = 0.3;
                        }
                        else
                        {
                            WB_Bottom_Tool.page_nextImg.Opacity = 1;
                        }
                    }
                    //重画页面统计数字
                    WB_Bottom_Tool.pageN.Content = inkCanvasGrid.Children.Count.ToString();
                    //重画缩略图
                    PreviewList_View.leftCanvas.Children.Clear();
                    // Thumbnails are rebuilt from scratch; index walks inkNames in page order, so
                    // each preview gets its own page's picture as long as inkNames holds one entry
                    // per page.
                    int index = 0;
                    foreach (var child in inkCanvasGrid.Children)
                    {
                        ViewInkCanvas controlp = PreviewList_View.AddView((PathGrid)child);
                        controlp.SetInkPic(inkNames[index++]);
                    }

                    // The offset grows 171 per page past the third, plus 85: page 5 gives (5 - 3)
                    // × 171 + 85 = 427, while pages 1 to 3 scroll to the top.
                    if (currentGridNum < 4)
                    {
                        PreviewList_View.sfScrollView.ScrollToTop();
                    }
                    else
                    {
                        PreviewList_View.sfScrollView.ScrollToVerticalOffset((currentGridNum - 3) * 171 + 85);
                    }


                    // The add button is shown on the current page's preview only while the strip
                    // is visible.
                    if (PreviewList_View.Visibility == Visibility.Visible)
                    {
                        var cp = (ViewInkCanvas)PreviewList_View.leftCanvas.Children[currentGridNum - 1];
                        cp.ShowAdd();
                    }
                }

            };
            deleteDialog.Show();
        }
        #endregion

        #region 文件加载UI修改
        /// <summary>
        /// Adds one blank page next to the current one or, with isOpenHmf, appends a page while
        /// loadHmfFile rebuilds the board. Normally it saves the current page's picture and cache
        /// file, shifts the cache numbering, inserts a thumbnail name, records an ADD undo, shows
        /// and saves the new page, then rebuilds the strip. With isOpenHmf the undo, thumbnail name
        /// and picture steps are skipped, and Tm_Tick fills inkNames later.
        /// </summary>
        public void LView_Add(GlobalConst.AddInkCanvasEnum num, bool isOpenHmf = false)
        {
            //如果大于500页则提示最多添加500页
            if (this.inkCanvasGrid.Children.Count >= 500)
            {
                MyNotification.getInstence().showMessage("最多添加500页", false, false);
                return;
            }
            //保存所有当前数据
            if (!isOpenHmf)
            {
                // inkNames[currentGridNum - 1] is the current page's thumbnail; the page is
                // captured and cached before the numbering shifts.
                SaveCurrInkAsPic(inkNames[currentGridNum - 1]);
                SaveCurrInkAsHmf();
                if (num == GlobalConst.AddInkCanvasEnum.UP)
                {
                    AdjustThmfNamesAdd(currentGridNum);
                }
                else
                {
                    AdjustThmfNamesAdd(currentGridNum + 1);
                }

            }
            // UP inserts before the current page: from page 3, currentGridNum drops to 2 and the
            // page goes in at index 2, becoming page 3 while the old page 3 becomes page 4. DOWN
            // inserts at index currentGridNum, right after the current page. While loading,
            // currentGridNum starts at 0, so pages are appended one by one as each switch raises
            // it.
            if (num == GlobalConst.AddInkCanvasEnum.UP)
            {
                currentGridNum--;
            }
            if (!isOpenHmf)
            {
                // The thumbnail name goes in at the same index as the page, keeping inkNames and
                // the pages in step; the name's number is the next inkCount, not the page number,
                // e.g. wb_07.png for the sixth name made.
                if (++inkCount < 10)
                {
                    string imgname = @"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_0" + inkCount + ".png";
                    inkNames.Insert(currentGridNum, imgname);
                }
                else
                {
                    string imgname = @"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_" + inkCount + ".png";
                    inkNames.Insert(currentGridNum, imgname);
                }
            }
            // New pages are 1920×1080 and take the board's current background type,
            // currBackground.
            PathGrid p = new PathGrid();
            p.Width = 1920;
            p.Height = 1080;
            p.Name = "Tag" + inkCanvasGrid.Children.Count.ToString();
            p.Tag = "4";
            SetBackground(currBackground.ToString(), p);
            //整块的墨水层
            inkCanvasGrid.Children.Insert(currentGridNum, p);
            /*设置当前需要存储数据的墨水层*/
            if (!isOpenHmf)
            {
                // The undo record keeps the page object and the position it was inserted at, so
                // undoing the add can remove exactly this page.
                OperationClass.toolDef.AddUndoPage(p, "ADD", currentGridNum);
                WB_Bottom_Tool.currentInkCanvas_enableUndo();
            }

            // The switch moves currentGridNum to the new page's position, which the save calls
            // below use for the cache file and thumbnail name.
            LView_ChangeInkCanvas(p, isOpenHmf);
            //添加撤销页操作记录
            SaveCurrInkAsHmf();
            if (!isOpenHmf)
            {
                SaveCurrInkAsPic(inkNames[currentGridNum - 1], p);
                // AddPage captures the page again and refreshes every preview picture once the
                // dispatcher has finished the work queued now.
                AddPage();
            }
            //重画统计数字
            WB_Bottom_Tool.pageN.Content = inkCanvasGrid.Children.Count.ToString();
            //重画缩略图
            PreviewList_View.leftCanvas.Children.Clear();
            int index = 0;
            foreach (var child in inkCanvasGrid.Children)
            {
                ViewInkCanvas controlp = PreviewList_View.AddView((PathGrid)child);
                if (!isOpenHmf)
                {
                    controlp.SetInkPic(inkNames[index++]);
                }
            }


            //放在上下的中间
            if (currentGridNum < 4)
            {
                PreviewList_View.sfScrollView.ScrollToTop();
            }
            else
            {
                PreviewList_View.sfScrollView.ScrollToVerticalOffset((currentGridNum - 3) * 171 + 85);
            }

            // This runs for each loaded page too, so the current preview's add button shows after
            // every LView_Add call.
            ViewInkCanvas cp = (ViewInkCanvas)PreviewList_View.leftCanvas.Children[currentGridNum - 1];
            cp.ShowAdd();
        }
        #endregion
        /// <summary>
        /// A 1 ms DispatcherTimer runs its body once, after the work already queued on the
        /// dispatcher, then stops. The body saves the current page's picture under its inkNames
        /// entry and points every ViewInkCanvas preview at its inkNames entry again.
        /// </summary>
        private void AddPage()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1);
            timer.Tick += (o, e1) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lock (GetInstance().inkNames)
                    {
                        GetInstance().SaveCurrInkAsPic(GetInstance().inkNames[GetInstance().currentGridNum - 1]);
                    }

                    int ii = 0;
                    foreach (var child in GetInstance().PreviewList_View.leftCanvas.Children)
                    {
                        if (child is ViewInkCanvas)
                        {
                            // ii counts only ViewInkCanvas children, which matches inkNames while
                            // the strip holds one preview per page.
                            var p = child as ViewInkCanvas;
                            // ii counts only ViewInkCanvas children, which lines up with inkNames
                            // while the list holds exactly one preview per page.
                            p.SetInkPic(GetInstance().inkNames[ii++]);
                        }
                    }
                }));
                timer.Stop();
            };
            timer.Start();
        }

        #region 载入Hmf页文件
        /// <summary>
        /// 载入每页数据
        /// </summary>
        /// <param name="oc"></param>
        public void drawPage(OperationColletion oc)
        {
            //绘制图片
            if (oc.imageList != null)
            {
                // Images and figures already on the page are skipped, so drawing the same
                // collection twice does not duplicate them; text boxes and tables below have no
                // such check.
                foreach (ImgClass ic in oc.imageList)
                {
                    ic.Img.RenderTransform = new MatrixTransform(ic.imgMatrix);
                    if (!mainInkCanvas.currPathGrid.Children.Contains(ic.Img))
                    {
                        mainInkCanvas.currPathGrid.imgList.Add(ic);
                        mainInkCanvas.currPathGrid.Children.Add(ic.Img);
                    }
                }
            }
            //绘制文框
            if (oc.wenLiList != null)
            {
                // Each inner list's WenLiImage elements become children of the page and the list
                // itself joins wenLiList, with no check for ones already present.
                foreach (List<WenLiImage> wList in oc.wenLiList)
                {
                    foreach (WenLiImage wImage in wList)
                    {
                        mainInkCanvas.currPathGrid.Children.Add(wImage);
                    }
                    mainInkCanvas.currPathGrid.wenLiList.Add(wList);
                }
            }
            //绘制图形
            if (oc.figureList != null)
            {
                foreach (RecFigureLib.ControlFigure figure in oc.figureList)
                {
                    if (!mainInkCanvas.currPathGrid.Children.Contains(figure))
                    {
                        mainInkCanvas.currPathGrid.Children.Add(figure);
                        mainInkCanvas.currPathGrid.figureList.Add(figure);
                    }
                }
            }
            //绘制笔迹
            if (oc.strokeCollection != null)
            {
                // strokeNum is cleared before each stroke is drawn again through the canvas;
                // strokes of any type other than the four checked are skipped.
                StrokeCollection sc = oc.strokeCollection;
                for (int j = 0; j < sc.Count; j++)
                {
                    if (sc[j] is ZalvaLor.MyStroke)
                    {
                        ZalvaLor.MyStroke stroke = sc[j] as ZalvaLor.MyStroke;
                        stroke.strokeNum = string.Empty;
                        mainInkCanvas.drawPath(stroke);
                    }
                    else if (sc[j] is ZalvaLor.FigureStroke)
                    {
                        ZalvaLor.FigureStroke figureStroke = sc[j] as ZalvaLor.FigureStroke;
                        figureStroke.strokeNum = string.Empty;
                        mainInkCanvas.redraw_Figure(figureStroke);
                    }
                    else if (sc[j] is ZalvaLor.CustomStorke.HardStroke)
                    {
                        ZalvaLor.CustomStorke.HardStroke hStroke = sc[j] as ZalvaLor.CustomStorke.HardStroke;
                        hStroke.strokeNum = string.Empty;
                        mainInkCanvas.DrawHardPath(hStroke, false);
                    }
                    else if (sc[j] is ZalvaLor.CustomStorke.HighlighterStroke)
                    {
                        ZalvaLor.CustomStorke.HighlighterStroke huastroke = sc[j] as ZalvaLor.CustomStorke.HighlighterStroke;
                        huastroke.strokeNum = string.Empty;
                        mainInkCanvas.DrawHighlighterPath(huastroke);
                    }
                }
            }
            //绘制表格
            if (oc.excel_grids != null)
            {
                // Tables are added both as children and to excel_grids, the list the page save
                // writes out.
                foreach (ZalvaLor.ExcelGrid sm in oc.excel_grids)
                {
                    mainInkCanvas.currPathGrid.Children.Add(sm);
                    mainInkCanvas.currPathGrid.excel_grids.Add(sm);
                }
            }
        }
        #endregion

        #region 切换某一页文件

        /// <summary>
        /// Hides every preview's add button, stores the page left as a picture and as hmf,
        /// switches page, then shows the add button only on the current preview.
        /// </summary>
        public void changePage(PathGrid pathGrid)
        {
            foreach (ViewInkCanvas cp in PreviewList_View.leftCanvas.Children)
            {
                cp.HiddenAdd();
            }
            SaveCurrInkAsPic(inkNames[currentGridNum - 1]);
            SaveCurrInkAsHmf();
            LView_ChangeInkCanvas(pathGrid,false);
            ViewInkCanvas cpp = (ViewInkCanvas)PreviewList_View.leftCanvas.Children[currentGridNum - 1];
            cpp.ShowAdd();
        }

        #endregion

        #region 撤销恢复移除某一页
        /// <summary>
        /// Removes a page the way lView_Remove does but without the dialog or a new undo record,
        /// renumbering the cache, choosing the new current page, rebuilding the strip and showing
        /// the add button only on the current preview. With a single page it does nothing.
        /// </summary>
        public void undoRedoPageRemove(PathGrid pathGrid)
        {
            if (inkCanvasGrid.Children.Count == 1)
            {

            }
            else
            {
                int ii = 0;
                int page = 0;
                foreach (var child in inkCanvasGrid.Children)
                {
                    ii++;
                    if (child == pathGrid)
                    {
                        page = ii;
                        break;
                    }
                }
                // inkNames[ii - 1] is the page's thumbnail; it is removed at the page's index so
                // both lists stay aligned.
                string path = inkNames[ii - 1];
                //删除缩略图
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                inkNames.RemoveAt(ii - 1);
                inkCanvasGrid.Children.Remove(pathGrid);

                //添加调整页序号记录
                AdjustThmfNamesDel(page);
                if (currentGridNum == page)
                {
                    int changePage = page - 2 < 0 ? 0 : page - 2;
                    LView_ChangeInkCanvas((PathGrid)inkCanvasGrid.Children[changePage], false);
                }
                else
                {
                    //如果删除页在当前页之前则需要切换当前页
                    if (currentGridNum > page)
                    {
                        currentGridNum--;
                        WB_Bottom_Tool.pageP.Content = currentGridNum;
                    }
                    if (currentGridNum == 1)
                    {
                        WB_Bottom_Tool.page_previousImg.Opacity = 0.3;
                    }
                    else
                    {
                        WB_Bottom_Tool.page_previousImg.Opacity = 1;
                    }
                    if (currentGridNum == inkCanvasGrid.Children.Count)
                    {
                        WB_Bottom_Tool.page_nextImg.Opacity = 0.3;
                    }
                    else
                    {
                        WB_Bottom_Tool.page_nextImg.Opacity = 1;
                    }
                }
                //重画页面统计数字
                WB_Bottom_Tool.pageN.Content = inkCanvasGrid.Children.Count.ToString();
                //重画缩略图
                PreviewList_View.leftCanvas.Children.Clear();
                int index = 0;
                foreach (var child in inkCanvasGrid.Children)
                {
                    ViewInkCanvas controlp = PreviewList_View.AddView((PathGrid)child);
                    controlp.SetInkPic(inkNames[index++]);
                }

                if (currentGridNum < 4)
                {
                    PreviewList_View.sfScrollView.ScrollToTop();
                }
                else
                {
                    PreviewList_View.sfScrollView.ScrollToVerticalOffset((currentGridNum - 3) * 171 + 85);
                }
                foreach (ViewInkCanvas cp in PreviewList_View.leftCanvas.Children)
                {
                    cp.HiddenAdd();
                }
                ViewInkCanvas cpp = (ViewInkCanvas)PreviewList_View.leftCanvas.Children[currentGridNum - 1];
                cpp.ShowAdd();
            }
        }

        #endregion

        #region 撤回恢复添加某一页
        /// <summary>
        /// Puts pathGrid back as the last page and makes it current, after saving the page left and
        /// giving the restored page a new thumbnail name. It then redraws the page content from the
        /// undo collection for "undo" or the last redo entry for "redo"; any other type draws
        /// nothing more. Failures are logged.
        /// </summary>
        public void undoRedoPageAdd(PathGrid pathGrid, string type, int pageNum)
        {
            try
            {
                SaveCurrInkAsPic(inkNames[currentGridNum - 1]);
                SaveCurrInkAsHmf();
                if (++inkCount < 10)
                {
                    string imgname = @"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_0" + inkCount + ".png";
                    inkNames.Add(imgname);
                }
                else
                {
                    string imgname = @"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_" + inkCount + ".png";
                    inkNames.Add(imgname);
                }
                inkCanvasGrid.Children.Add(pathGrid);
                LView_ChangeInkCanvas(pathGrid, false);
                //添加操作撤销记录
                SaveCurrInkAsHmf();
                //重画统计数字
                WB_Bottom_Tool.pageN.Content = inkCanvasGrid.Children.Count.ToString();
                //重画缩略图
                PreviewList_View.leftCanvas.Children.Clear();
                int index = 0;
                foreach (var child in inkCanvasGrid.Children)
                {
                    ViewInkCanvas controlp = PreviewList_View.AddView((PathGrid)child);
                    controlp.SetInkPic(inkNames[index++]);
                }

                if (currentGridNum < 4)
                {
                    PreviewList_View.sfScrollView.ScrollToTop();
                }
                else
                {
                    PreviewList_View.sfScrollView.ScrollToVerticalOffset((currentGridNum - 3) * 171 + 85);
                }
                foreach (ViewInkCanvas cp in PreviewList_View.leftCanvas.Children)
                {
                    cp.HiddenAdd();
                }
                ViewInkCanvas cpp = (ViewInkCanvas)PreviewList_View.leftCanvas.Children[currentGridNum - 1];
                cpp.ShowAdd();
                if (type == "undo")
                {
                    drawPage(OperationClass.toolDef.UndoStrokeCollection);
                }
                else if (type == "redo")
                {
                    drawPage(OperationClass.toolDef.GetRedoLast);
                }
            }
            catch (Exception e)
            {
                GlobalConst.SAGER_REC_LOG("undoRedoPageAdd Error:\n" + e.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }

        }
        #endregion

        #region 打开文件
        /// <summary>
        /// Replaces the whole board with the pages of an .hmf archive. A missing file is ignored; a
        /// file ComposeDecompose does not accept shows a toast closed after one second. Otherwise
        /// history, pages, thumbnails and previews are cleared, the archive is unpacked beside
        /// itself, one page is added and filled per .thmf, and the page files move into the
        /// WBPageThmfTemp cache. Tm_Tick then captures thumbnails and lifts the loading cover.
        /// </summary>
        public void loadHmfFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            if (!ComposeDecompose.IsWinWhiteBoardFile(filePath))
            {
                MessageToast.GetInstance().lb_name.Content = "非Windows下白板文件！";
                MessageToast.GetInstance().Show();
                DispatcherTimer dtimer = new DispatcherTimer();
                dtimer.Interval = System.TimeSpan.FromMilliseconds(1000);
                dtimer.Tick += delegate
                {
                    dtimer.Stop();
                    if (MessageToast.GetInstance() != null)
                    {
                        MessageToast.GetInstance().Close();
                        MessageToast._instance = null;
                    }
                };
                dtimer.Start();
                LogHelper.Info("非Windows白板文件！");
            }
            else
            {
                OperationClass.toolDef.CleanRedo();
                OperationClass.toolDef.CleanUndo();
                WB_Bottom_Tool.prveiousImg.IsEnabled = false;
                WB_Bottom_Tool.prveiousImg.Opacity = 0.3;
                WB_Bottom_Tool.nextImg.IsEnabled = false;
                WB_Bottom_Tool.nextImg.Opacity = 0.3;
                inkCanvasGrid.Children.Clear();
                currentGridNum = 0;
                PreviewList_View.leftCanvas.Children.Clear();
                // Handlers are removed and added again so each is attached exactly once however
                // often files are opened.
                PreviewList_View.Remove -= lView_Remove;
                PreviewList_View.Remove += lView_Remove;
                PreviewList_View.ChangeInkCanvas -= LView_ChangeInkCanvas;
                PreviewList_View.ChangeInkCanvas += LView_ChangeInkCanvas;
                // saveInkDir is emptied and inkCount reset, so the thumbnail names Tm_Tick makes
                // start again at wb_02.
                ClearTempImg(saveInkDir);
                inkNames.Clear();
                inkCount = 1;
                // The loading indicator and a cover showing the built-in background hide the pages
                // while they are rebuilt.
                userLoading.Visibility = Visibility.Visible;
                TempShelter.Visibility = Visibility.Visible;
                TempShelter.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("img/lc_background.png", UriKind.Relative));

                try
                {
                    ComposeDecompose composeDecompose = new ComposeDecompose();

                    // Unpacks into the archive's own folder, so any .thmf and .txt files already
                    // there are listed along with the unpacked ones.
                    composeDecompose.DecomposeFile(filePath, Path.GetDirectoryName(filePath));
                    DirectoryInfo folder = new DirectoryInfo(Path.GetDirectoryName(filePath));
                    FileInfo[] fileInfos = folder.GetFiles();
                    List<string> ActualsThmfNames = new List<string>();
                    List<string> previewConfNames = new List<string>();
                    int index = 0;
                    // The k-th .thmf found is paired with the k-th .txt found, so the folder must
                    // hold one .txt per .thmf in the same order; LView_Add with isOpenHmf appends
                    // one page per .thmf.
                    foreach (FileInfo f in fileInfos)
                    {
                        if (f.Extension.ToLower() == ".thmf")
                        {
                            LView_Add(GlobalConst.AddInkCanvasEnum.DOWN, true);
                            ActualsThmfNames.Add(Path.GetDirectoryName(filePath) + "\\" + f.ToString());
                        }
                        if (f.Extension.ToLower() == ".txt")
                        {
                            previewConfNames.Add(Path.GetDirectoryName(filePath) + "\\" + f.ToString());
                        }
                    }
                    // Each page is made current while it is read, because the readers write into
                    // mainInkCanvas and its currPathGrid.
                    foreach (PathGrid grid in inkCanvasGrid.Children)
                    {
                        mainInkCanvas.currPathGrid = grid;
                        if (index == ActualsThmfNames.Count)
                        {
                            continue;
                        }
                        //读取文件夹下实际thmf文件
                        string actualThmfPath = ActualsThmfNames[index].Replace(@"\\", @"\");
                        string previewConfPath = previewConfNames[index].Replace(@"\\", @"\");
                        FileStream fs = File.Open(actualThmfPath, FileMode.Open);
                        //读取背景信息
                        string type = SaveOpenTool.ReadBackGround(fs, mainInkCanvas.currPathGrid);
                        // Because previewConfPath is always given here, the page's .txt decides
                        // the background and the type read from the stream is not used for it.
                        SetBackground(type, mainInkCanvas.currPathGrid,previewConfPath);
                        //读取笔迹信息【笔迹可以固定顺序存储，也可以存储颜色宽度等属性信息】
                        //每页笔迹中只记录了笔迹作者，线型，类型属性，实际数据存在*.thmf中
                        Dictionary<string, object> lineInfoDict = SaveOpenTool.ReadMyStrokeInfo(fs, mainInkCanvas.currPathGrid);
                        //读取表格
                        SaveOpenTool.ReadExcelGrid(fs, mainInkCanvas.currPathGrid);
                        //读取图片
                        SaveOpenTool.ReadImg(fs, mainInkCanvas);
                        //读取文框
                        SaveOpenTool.ReadWenLi(fs, mainInkCanvas);
                        //读取图形
                        SaveOpenTool.ReadFigure(fs, mainInkCanvas);
                        //读取实际数据
                        SaveOpenTool.ReadStroke(fs, mainInkCanvas.currPathGrid, lineInfoDict, mainInkCanvas);
                        fs.Close();
                        index++;
                    }
                    // The page files and their background files are moved into WBPageThmfTemp so
                    // later per-page saves and SaveWhiteBoard work on the opened board's pages, not
                    // the previous session's.
                    string folderPath = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
                    if (Directory.Exists(folderPath))
                    {
                        Directory.Delete(folderPath, true);
                    }
                    Directory.CreateDirectory(folderPath);
                    // Each page's .thmf and the .txt of the same base name move into the freshly
                    // emptied cache, keeping names such as 03.thmf that the per-page saves use.
                    foreach (string name in ActualsThmfNames.Concat(ActualsThmfNames.Select(n => Path.ChangeExtension(n, ".txt"))))
                    {
                        if (File.Exists(name))
                        {
                            string filenName = Path.GetFileName(name);
                            string desFolder = folderPath + "\\" + filenName;
                            FileInfo fi = new FileInfo(name);
                            fi.MoveTo(Path.Combine(desFolder));
                        }

                    }

                    // FileInfo.Delete does nothing for a file already moved, so this only removes
                    // listed .thmf and .txt files still left in the folder.
                    foreach (FileInfo f in fileInfos)
                    {
                        if (f.Extension.ToLower() == ".thmf")
                        {
                            f.Delete();
                        }
                        if (f.Extension.ToLower() == ".txt")
                        {
                            f.Delete();
                        }
                    }
                    // These are set only when every page loaded without an exception.
                    isWhiteBoardOpend = true;
                    whiteBoardOpenFilePath = filePath;
                    renamePath = filePath;
                }
                catch (Exception ex)
                {
                    // On failure the cover is hidden at once; Tm_Tick still runs below for the
                    // pages that were added.
                    userLoading.Visibility = Visibility.Hidden;
                    TempShelter.Visibility = Visibility.Hidden;
                    GlobalConst.SAGER_REC_LOG("loadHmfFile error:\n" + ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
                }
                // Tm_Tick runs on the dispatcher after at least 10 ms, once the work queued by the
                // loading above has run.
                DispatcherTimer tm = new DispatcherTimer();
                tm.Interval = System.TimeSpan.FromMilliseconds(10);
                tm.Tick += new EventHandler(Tm_Tick);
                tm.Start();
            }

        }

        /// <summary>
        /// Builds inkNames and the preview pictures after loading. For count pages it adds count
        /// names and schedules one timer per page, 50 ms apart, each capturing the page currently
        /// shown into inkNames[Tag] and then showing the next page to capture. With 3 pages and
        /// page 3 current: at 0 ms page 3 goes to inkNames[2] and page 2 is shown; at 50 ms page 2
        /// to inkNames[1], page 1 shown; at 100 ms page 1 to inkNames[0], page 3 shown again.
        /// </summary>
        private void Tm_Tick(object sender, EventArgs e)
        {
            DispatcherTimer tm = sender as DispatcherTimer;
            tm.Stop();
            int count = inkCanvasGrid.Children.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (++inkCount < 10)
                {
                    inkNames.Add(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_0" + inkCount + ".png");
                }
                else
                {
                    inkNames.Add(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_" + inkCount + ".png");
                }
                PathGrid grid = null;
                if (i != 0)
                {
                    grid = (PathGrid)inkCanvasGrid.Children[i - 1];
                }
                else
                {
                    grid = (PathGrid)inkCanvasGrid.Children[count - 1];
                }
                DispatcherTimer t = new DispatcherTimer();
                // The delay is 0 for i = count - 1 and grows 50 ms per step down, so captures run
                // from the last page back to the first.
                t.Interval = System.TimeSpan.FromMilliseconds(50 * (count - i - 1));
                t.Tag = i;
                t.Tick += (o1, e1) =>
                {
                    // Tag holds i, the inkNames and preview slot this tick fills; grid and t are
                    // declared inside the loop, so each lambda keeps its own.
                    int ii = Convert.ToInt32(t.Tag);
                    CanvasCaptureUtils.GetCanvasCapture(mainInkCanvas.currPathGrid, inkNames[ii], inkCanvasGrid);
                    ViewInkCanvas cp = (ViewInkCanvas)PreviewList_View.leftCanvas.Children[ii];
                    cp.SetInkPic(inkNames[ii]);
                    foreach (PathGrid child in inkCanvasGrid.Children)
                    {
                        if (child != grid)
                        {
                            child.Visibility = Visibility.Hidden;
                            ((UIElement)child).SetValue(Panel.ZIndexProperty, 1);

                        }

                    }
                    mainInkCanvas.currPathGrid = (PathGrid)grid;
                    ((UIElement)grid).SetValue(Panel.ZIndexProperty, 2);
                    grid.Visibility = Visibility.Visible;
                    t.Stop();
                };
                t.Start();
            }
            DispatcherTimer t1 = new DispatcherTimer();
            // 50 × count + 10 ms falls after the last capture at 50 × (count - 1) ms, so the cover
            // lifts only when every thumbnail is done; 3 pages give 160 ms.
            t1.Interval = System.TimeSpan.FromMilliseconds(50 * count + 10);
            t1.Tick += (s, e1) =>
            {
                t1.Stop();
                userLoading.Visibility = Visibility.Hidden;
                TempShelter.Visibility = Visibility.Hidden;
            };
            t1.Start();
        }
        #endregion

        #region 保存白板

        /// <summary>
        /// Writes every page into the archive sFileName, using its folder for temporary NN.thmf and
        /// NN.txt files. Every .thmf and .txt already in that folder is deleted before and after,
        /// so the folder must not hold such files that matter. Each page file has the background
        /// first, then from byte 80 the stroke info, tables, images, text boxes, figures and
        /// strokes, the order loadHmfFile reads. Errors are only logged.
        /// </summary>
        public void SaveCurrentBoard(string sFileName)
        {
            int page = 1;
            string tempPageName = string.Empty;
            string tempPageNameConf = string.Empty;
            string folderName = string.Empty;
            //删除文件夹下所有文件（可能会动态删除）
            folderName = Path.GetDirectoryName(sFileName);
            try
            {
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }
                DirectoryInfo folder = new DirectoryInfo(folderName);
                FileInfo[] fileInfos = folder.GetFiles();
                foreach (FileInfo f in fileInfos)
                {
                    if (f.Extension == ".thmf")
                    {
                        f.Delete();
                    }
                    if (f.Extension == ".txt")
                    {
                        f.Delete();
                    }
                }
                ComposeDecompose composeDecompose = new ComposeDecompose();
                foreach (PathGrid grid in inkCanvasGrid.Children)
                {
                    //保存当前页
                    if (page < 10)
                    {
                        tempPageName = folderName + "\\0" + page + ".thmf";
                        tempPageNameConf = folderName + "\\0" + page + ".txt";
                    }
                    else
                    {
                        tempPageName = folderName + "\\" + page + ".thmf";
                        tempPageNameConf = folderName + "\\" + page + ".txt";
                    }
                    tempPageName.Replace(@"\\", @"\");
                    tempPageNameConf.Replace(@"\\", @"\");
                    FileStream fs = File.Create(tempPageName);
                    // The background settings go to the .txt beside the page file; only the .thmf
                    // is passed to composeDecompose.AddFile.
                    SaveOpenTool.SaveBackConfig(tempPageNameConf, grid.currBackgroundType, grid.currBackgroundColor, grid.currBackImagePath);
                    //保存背景信息，固定长度：80字节
                    fs.Seek(0, SeekOrigin.Begin);
                    SaveOpenTool.SaveBackGround(fs, grid);
                    //从80字节后开始存储笔迹数据信息
                    fs.Seek(80, SeekOrigin.Begin);
                    //保存笔迹信息
                    SaveOpenTool.SaveMyStrokeInfo(fs, grid.strokes);
                    //保存表格信息
                    SaveOpenTool.SaveExcelGrid(fs, grid.excel_grids);
                    //保存图片信息
                    SaveOpenTool.SaveImg(fs, grid.imgList);
                    //保存文框
                    SaveOpenTool.SaveWenLiImage(fs, grid.wenLiList);
                    //保存图形
                    SaveOpenTool.SaveFigure(fs, grid.figureList);
                    //保存实际数据
                    grid.strokes.Save(fs);
                    fs.Close();
                    //压缩文件
                    composeDecompose.AddFile(tempPageName);
                    page++;
                }
                //将所有压缩文件添加到一个压缩包中
                composeDecompose.ComposeFiles(sFileName);
                //删除文件夹中所有临时创建文件
                FileInfo[] deleteInfos = folder.GetFiles();
                foreach (FileInfo f in deleteInfos)
                {
                    if (f.Extension == ".thmf")
                    {
                        f.Delete();
                    }
                    if (f.Extension == ".txt")
                    {
                        f.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveCurrentBoard Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Archives the WBPageThmfTemp cache when it exists and otherwise falls back to
        /// SaveCurrentBoard. Pages never written to the cache are first visited and saved, then
        /// every file in the cache, .thmf and .txt alike, goes into the archive. The cache must
        /// hold only files named by page number, because those names are parsed as integers outside
        /// the try.
        /// </summary>
        public void SaveWhiteBoard(string sFileName)
        {
            //保存方式有所有文件保存和单个文件保存
            //保存所有文件

            string folder = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
            if (Directory.Exists(folder))
            {

                string[] fileNames = Directory.GetFiles(folder);
                // Only the .thmf count is compared with the page count, while the missing set is
                // built from every file name: 03.thmf and 03.txt both give 3 and remove page 3
                // from the list.
                if (Directory.GetFiles(folder, "*.thmf").Length < inkCanvasGrid.Children.Count)
                {
                    //补充文件夹中没有生成的thmf文件
                    List<int> notexts = new List<int>();
                    for (int i = 1; i <= inkCanvasGrid.Children.Count; i++)
                    {
                        notexts.Add(i);
                    }
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        int temp = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileNames[i]));
                        if (notexts.Contains(temp))
                        {
                            notexts.Remove(temp);
                        }
                    }
                    EnableShelter();
                    PathGrid oldPathGrid=mainInkCanvas.currPathGrid;
                    // Each missing page is shown without a toast and saved, then the page that was
                    // current is shown again.
                    for (int j = 0; j < notexts.Count; j++)
                    {
                        LView_ChangeInkCanvas((PathGrid)inkCanvasGrid.Children[notexts[j] - 1], true);
                        SaveCurrInkAsHmf();
                    }
                    LView_ChangeInkCanvas(oldPathGrid, true);

                    // Lifts the cover that EnableShelter put up, 200 ms later.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromMilliseconds(200);
                    timer.Tick += (s, e1) =>
                    {
                        timer.Stop();
                        TempShelter.Visibility = Visibility.Hidden;
                    };
                    timer.Start();
                    // Listed again so the files just written are included in the archive.
                    fileNames = Directory.GetFiles(folder);
                }

                //压缩文件
                try
                {
                    ComposeDecompose composeDecompose = new ComposeDecompose();
                    foreach (string name in fileNames)
                    {
                        composeDecompose.AddFile(name);
                    }
                    composeDecompose.ComposeFiles(sFileName);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("SaveWhiteBoard Error: " + ex.ToString());
                }

            }
            else
            {
                SaveCurrentBoard(sFileName);
            }
        }
        #endregion

        #region 保存图片
        /// <summary>
        /// Writes one PNG per page, wb_01.png, wb_02.png and so on, into Cache\SaveInkPic under
        /// MidevelPath after emptying it, showing each page for its capture and then the one that
        /// was current, all under a cover lifted 200 ms later.
        /// </summary>
        public void SaveInkAsPic()
        {
            EnableShelter();
            string inkPath = GlobalConst.MidevelPath + "\\Cache\\SaveInkPic";
            //保存多张图片到文件
            ClearTempImg(inkPath);
            string pageName = string.Empty;
            int page = 1;
            PathGrid tempPathGrid = mainInkCanvas.currPathGrid;
            foreach (PathGrid child in inkCanvasGrid.Children)
            {
                if (page < 10)
                {
                    pageName = inkPath + "\\wb_0" + page + ".png";
                }
                else
                    pageName = inkPath + "\\wb_" + page + ".png";
                LView_ChangeInkCanvas(child, true);
                CanvasCaptureUtils.GetCanvasCapture(child, pageName, inkCanvasGrid);
                page++;
            }
            LView_ChangeInkCanvas(tempPathGrid, true);
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += (s, e1) =>
            {
                timer.Stop();
                TempShelter.Visibility = Visibility.Hidden;
            };
            timer.Start();
        }

        /// <summary>
        /// Captures the current page, or ink when one is given, to fileName, and covers the board
        /// with a snapshot for 200 ms while doing so.
        /// </summary>
        public void SaveCurrInkAsPic(string fileName, PathGrid ink = null)
        {
            EnableShelter();
            if (ink == null)
            {
                CanvasCaptureUtils.GetCanvasCapture(mainInkCanvas.currPathGrid, fileName, inkCanvasGrid);
            }
            else
            {
                CanvasCaptureUtils.GetCanvasCapture(ink, fileName, inkCanvasGrid);
            }
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += (s, e1) =>
            {
                timer.Stop();
                TempShelter.Visibility = Visibility.Hidden;
            };
            timer.Start();
        }

        #endregion

        #region 缓存文件

        /// <summary>
        /// Writes the current page to WBPageThmfTemp as NN.thmf plus NN.txt, NN being
        /// currentGridNum with a leading zero below 10, replacing any files of that number. Page
        /// switches call it before leaving a page, so the cache holds the last saved state of each
        /// page visited. Errors are logged.
        /// </summary>
        public void SaveCurrInkAsHmf()
        {
            string tempPageName = string.Empty;
            string folderName = string.Empty;
            string tempPageNameConf=string.Empty;
            //删除文件夹下所有文件（可能会动态删除）
            folderName = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
            if (currentGridNum < 10)
            {
                tempPageName = folderName + "\\0" + currentGridNum + ".thmf";
                tempPageNameConf = folderName + "\\0" + currentGridNum + ".txt";
            }
            else
            {
                tempPageName = folderName + "\\" + currentGridNum + ".thmf";
                tempPageNameConf = folderName + "\\" + currentGridNum + ".txt";
            }
            tempPageName.Replace(@"\\", @"\");
            tempPageNameConf.Replace(@"\\", @"\");
            try
            {
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }
                if (File.Exists(tempPageName))
                {
                    File.Delete(tempPageName);
                }
                if (File.Exists(tempPageNameConf))
                {
                    File.Delete(tempPageNameConf);
                }
                FileStream fs = File.Create(tempPageName);
                SaveOpenTool.SaveBackConfig(tempPageNameConf, mainInkCanvas.currPathGrid.currBackgroundType, mainInkCanvas.currPathGrid.currBackgroundColor, mainInkCanvas.currPathGrid.currBackImagePath);
                //保存背景信息，设置固定长度：80字节
                fs.Seek(0, SeekOrigin.Begin);
                SaveOpenTool.SaveBackGround(fs, mainInkCanvas.currPathGrid);
                //从80字节后开始存储笔迹数据信息
                fs.Seek(80, SeekOrigin.Begin);
                //保存笔迹信息
                SaveOpenTool.SaveMyStrokeInfo(fs, mainInkCanvas.currPathGrid.strokes);
                //保存表格信息
                SaveOpenTool.SaveExcelGrid(fs, mainInkCanvas.currPathGrid.excel_grids);
                //保存图片信息
                SaveOpenTool.SaveImg(fs, mainInkCanvas.currPathGrid.imgList);
                //保存文框
                SaveOpenTool.SaveWenLiImage(fs, mainInkCanvas.currPathGrid.wenLiList);
                //保存图形
                SaveOpenTool.SaveFigure(fs, mainInkCanvas.currPathGrid.figureList);
                //保存实际数据
                mainInkCanvas.currPathGrid.strokes.Save(fs);
                fs.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveCurrentBoard Error: " + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Captures every page to dirname_0001.png, dirname_0002.png and so on, page 12 giving
        /// dirname_0012.png; dirname is therefore a path prefix, not a folder. Pages are shown for
        /// capture and the current one restored without toasts, under a cover lifted 200 ms later.
        /// </summary>
        public void SavePDF(string dirname)
        {
            EnableShelter();
            int page = 1;
            string pageName = string.Empty;
            //保存文件夹中有多少页，就保存多少张图片
            PathGrid tempPathGrid = mainInkCanvas.currPathGrid;
            foreach (PathGrid child in inkCanvasGrid.Children)
            {
                if (page < 10)
                {
                    pageName = dirname + "_000" + page++ + ".png";
                }
                else
                {
                    pageName = dirname + "_00" + page++ + ".png";
                }
                LView_ChangeInkCanvas(child, true);
                CanvasCaptureUtils.GetCanvasCapture(child, pageName, inkCanvasGrid);
            }
            LView_ChangeInkCanvas(tempPathGrid, true);
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += (s, e1) =>
            {
                timer.Stop();
                TempShelter.Visibility = Visibility.Hidden;
            };
            timer.Start();
        }


        /// <summary>
        /// Builds a PDF at pdfSavePath with one 1992×1152 page per .png in dirName, in the order
        /// GetFiles returns them. It makes sure MidevelPath\meeting exists but writes wherever
        /// pdfSavePath points; any exception is swallowed.
        /// </summary>
        public void SaveToPdf(string dirName,string pdfSavePath)
        {
            try
            {
                if (!Directory.Exists(GlobalConst.MidevelPath + "\\meeting"))
                {
                    Directory.CreateDirectory(GlobalConst.MidevelPath + "\\meeting");
                }
                string PDFSavePath = pdfSavePath;

                //第1步：创建iTextSharp.text.Document对象的实例；
                iTextSharp.text.Document document = new iTextSharp.text.Document();
                document.SetPageSize(new iTextSharp.text.Rectangle(1992, 1152));
                //第2步：创建iTextSharp.text.pdf.PdfWriter对象的实例。它的作用是将文档写入PDF文件的过程；
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, new System.IO.FileStream(PDFSavePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write));
                //第3步：打开文件；
                document.Open();
                //第4步：添加内容；
                iTextSharp.text.Image gif;

                DirectoryInfo folder = new DirectoryInfo(dirName);
                FileInfo[] fileInfos = folder.GetFiles();
                foreach (FileInfo f in fileInfos)
                {
                    if (f.Extension == ".png")
                    {
                        //文件完整路径
                        string p = f.FullName;
                        gif = iTextSharp.text.Image.GetInstance(p);
                        document.NewPage();
                        document.Add(gif);
                    }

                }
                //第5步：关闭文件；
                if ((object)document != null && document.IsOpen())
                {
                    document.Close();
                }
                if ((object)writer != null)
                {
                    writer.Close();
                }
            }
            catch (Exception ex)
            {


            }


        }
        /// <summary>
        /// Builds the meeting PDF from the PNGs in MidevelPath\Cache\SaveInkPic and returns its
        /// path in the meeting folder under pdfName. WBPDFImgTemp is only created, and the path is
        /// returned even when SaveToPdf failed quietly.
        /// </summary>
        public string saveMailPDFWithRetun()
        {              
            string exportdirname = System.Windows.Forms.Application.StartupPath + "\\WBPDFImgTemp\\";
            if (!Directory.Exists(exportdirname))
            {
                Directory.CreateDirectory(exportdirname);
            }
            string PDFSavePath = GlobalConst.MidevelPath + @"\meeting\" + pdfName;
            string dirName = GlobalConst.MidevelPath + "\\Cache\\SaveInkPic\\";
            SaveToPdf(dirName, PDFSavePath);
            return GlobalConst.MidevelPath + @"\meeting\" + pdfName;
        }

        #region 窗口截图
        /// <summary>
        /// Renders the element at its actual size and 96 DPI into a PNG at p_FileName; any error,
        /// such as a zero size that RenderTargetBitmap rejects, is swallowed.
        /// </summary>
        public static void SaveToImage(FrameworkElement p_FrameworkElement, string p_FileName)
        {
            try
            {
                FileStream fs = new FileStream(p_FileName, FileMode.Create);
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)p_FrameworkElement.ActualWidth, (int)p_FrameworkElement.ActualHeight, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(p_FrameworkElement);
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                encoder.Save(fs);
                fs.Close();
                fs.Dispose();
            }
            catch
            {
            }
        }
        #endregion

        #region 遮盖原有界面
        //正在加载中
        private void EnableShelter(int w = 0, int h = 0)
        {
            // Freezes the view: the current page is rendered at its actual size, or at w×h when
            // either is given, into TempShelter, which is made visible; callers hide it again with
            // a 200 ms timer. An error, such as a page with zero size, leaves the cover as it was.
            try
            {
                if (w == 0 && h == 0)
                {
                    w = (int)mainInkCanvas.currPathGrid.ActualWidth;
                    h = (int)mainInkCanvas.currPathGrid.ActualHeight;
                }
                RenderTargetBitmap rtb = new RenderTargetBitmap(w, h, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(mainInkCanvas.currPathGrid);
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                TempShelter.Source = rtb;
                TempShelter.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }
        #endregion

        #region 定时器
        /// <summary>
        /// Runs once, 10 ms after load, on a thread-pool thread. It registers wb_01 as the first
        /// page's thumbnail name (inkCount is 1) and deletes the page cache left by an earlier run;
        /// the thumbnail folder is emptied and kept, as the PDF and the shares read it.
        /// </summary>
        private void InitTempFileTimer_Tick(object sender, EventArgs e)
        {
            // inkNames[0] must exist before any page switch, because every switch first saves the
            // current page's picture under inkNames[currentGridNum - 1].
            System.Timers.Timer tm = sender as System.Timers.Timer;
            tm.Stop();
            if (inkCount < 10)
            {
                inkNames.Add(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_0" + inkCount + ".png");
            }
            else
            {
                inkNames.Add(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_" + inkCount + ".png");
            }
            string folder = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            String inkPath = GlobalConst.MidevelPath + "\\Cache\\SaveInkPic\\";
            ClearTempImg(inkPath);
        }

        /// <summary>
        /// One-shot: makes the window fully opaque if it is not; the tick already runs on the
        /// dispatcher, so the Invoke runs inline.
        /// </summary>
        private void setOpacityTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer tm = sender as DispatcherTimer;
            tm.Stop();
            if (this.Opacity != 1)
            {
                LogHelper.Info("setOpacity");
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.Opacity = 1;
                }));
            }
        }

        /// <summary>
        /// One-shot, 3 seconds after load: hands mainGrid and its current size to a WindowSnap
        /// named JalteLor; the instance is not kept.
        /// </summary>
        private void getCaptureImgTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer tm = sender as DispatcherTimer;
            tm.Stop();
            WindowSnap ws = new WindowSnap("JalteLor",(int) mainGrid.ActualWidth, (int)mainGrid.ActualHeight,mainGrid);

        }


        /// <summary>
        /// One-shot: sends the wifiApInfo JSON command through sendToAndroid, which may block this
        /// thread for about a second while it waits for the remote address.
        /// </summary>
        private void sendToAndroid_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Timers.Timer tm = sender as System.Timers.Timer;
            tm.Stop();
            sendToAndroid("{ \"sequence\": 10014, \"sourceApp\": \"wifi\", \"commandType\": 10014, \"commandTypeStr\": \"wifiApInfo\", \"Message\": \"\"}");
        }

        /// <summary>
        /// One second after load, asks the serial tool for the remote address; the reply arrives in
        /// ReceiveData.
        /// </summary>
        private void AndroidIP_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Timers.Timer tm = sender as System.Timers.Timer;
            tm.Stop();
            getAndroidIP();
        }

        private void localIP_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Timers.Timer tm = sender as System.Timers.Timer;
            tm.Stop();
            string str = GetLocalIP();
            GlobalConst.SAGER_REC_LOG("开机获取本地IP地址：" + str, GlobalConst.DebugLevelType.tlINFO);
            localNetIp = str;
        }
        /// <summary>
        /// One second after load, starts the configured share program if one is set and none is
        /// running.
        /// </summary>
        private void share_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Timers.Timer tm = sender as System.Timers.Timer;
            tm.Stop();
            startShareBat();
        }

        /// <summary>
        /// Runs the power-loss handling once, on the first tick of its DispatcherTimer.
        /// </summary>
        private void ftimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer tm = sender as DispatcherTimer;
            tm.Stop();
            ProcessFirstOpenWB();
        }

        /// <summary>
        /// 处理第一次开机器白板断电恢复功能
        /// </summary>
        private void ProcessFirstOpenWB()
        {
            //测试配置项断电功能有效，读取最后部分运行的hmf文件


            bool isFirstOpenWB = bool.Parse(ConfigHelper.GetAppSetting("whiteboardSaveStat"));
            // whiteboardSaveStat true skips the recovery check; false runs
            // ProcessRecoverExceptionOutage. The value must parse as a bool or this throws.
            if (isFirstOpenWB)
            {
                //是第一次开启白板
            }
            else
            {
                //判断是否是断电异常才出现恢复对话框
                ProcessRecoverExceptionOutage();

            }
            //设置定时器每60秒保存一次白板到缓存文件
            System.Timers.Timer cacheTimer = new System.Timers.Timer();
            // Every 60 seconds the cache folder is emptied and the board saved as <ms>.hmf, ms
            // being DateTime.Now.Ticks / 10000, milliseconds since year 1. Emptying first leaves a
            // single file for recovery. The tick runs on a thread-pool thread, so the save is
            // marshalled to the dispatcher, where the pages live.
            cacheTimer.Interval = 60000;
            cacheTimer.Elapsed += (s, e1) =>
            {
                if (!Directory.Exists(tempJalteLor))
                {
                    Directory.CreateDirectory(tempJalteLor);
                }
                DirectoryInfo di = new DirectoryInfo(tempJalteLor);
                List<FileInfo> listInfo = new List<FileInfo>(di.GetFiles());
                foreach (var item in listInfo)
                {
                    File.Delete(item.FullName);
                }
                long time = System.DateTime.Now.Ticks / 10000;               
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    SaveCurrentBoard(tempJalteLor + time + ".hmf");
                }));
            };
            cacheTimer.Start();
        }

        /// <summary>
        /// 整机断电后恢复的情况处理
        /// </summary>
        private void ProcessRecoverExceptionOutage()
        {
            // Offers recovery when a cache file is at most 4 minutes old. Each name before its
            // first dot is parsed as the millisecond stamp ProcessFirstOpenWB writes, so any other
            // name throws. A file saved 180,000 ms ago passes (180,000 ≤ 240,000). Only the first
            // match opens RecoverWBDialog, which is closed after 20 seconds in any case.
            if (!Directory.Exists(tempJalteLor))
            {
                return;
            }
            DirectoryInfo di = new DirectoryInfo(tempJalteLor);
            List<FileInfo> listInfo = new List<FileInfo>(di.GetFiles());
            foreach (var fi in listInfo)
            {
                long lastTime = Int64.Parse(fi.Name.Split('.')[0]);
                long now = System.DateTime.Now.Ticks / 10000;
                long cha = now - lastTime;
                LogHelper.Info("last time: " + lastTime + "\nnow time: " + now + "\n差: " + cha);
                //如果相差4分钟，则认为是自动关机，执行恢复操作，如果自动关机时间大于5分钟，建议关闭此方法
                //从步骤来说，应该是定时器定时存储白板至本地文件，当断电时，定时器被中断，此时上电后，出现恢复对话框
                if (cha <= 4 * 60 * 1000)
                {

                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        RecoverWBDialog cd = RecoverWBDialog.GetInstance();
                        // The CloseDialogOvertime action runs on a thread-pool thread, so it goes
                        // back to the dispatcher before closing the dialog and any toast.
                        CloseDialogOvertime(20, () =>
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                cd.CloseDialog();
                                if (MessageToast.GetInstance() != null)
                                {
                                    MessageToast.GetInstance().Close();
                                    MessageToast._instance = null;
                                }
                            });
                        });
                        cd.openNew += (() => cd.CloseDialog());
                        // openLast loads the cached file, then clears isWhiteBoardOpend so a
                        // recovered board is not treated as an opened file; the toast is closed
                        // 800 ms later.
                        cd.openLast += (() =>
                        {
                            LogHelper.Info("整机断电3min内上电，恢复白板内容");
                            this.Dispatcher.Invoke(new System.Action(() =>
                            {
                                MessageToast.GetInstance().lb_name.Content = "正在恢复缓存";
                                MessageToast.GetInstance().Show();
                                try
                                {
                                    //打开缓存中的hmf文件
                                    this.loadHmfFile(fi.FullName);
                                    this.isWhiteBoardOpend = false;
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Error("loadHmfFile: " + e.ToString());
                                }

                            }));
                            //让消息框消失
                            DispatcherTimer tt = new DispatcherTimer();
                            tt.Interval = new TimeSpan(0, 0, 0, 0, 800);
                            tt.Tick += (s, e1) =>
                            {
                                tt.Stop();
                                if (MessageToast.GetInstance() != null)
                                {
                                    MessageToast.GetInstance().Close();
                                    MessageToast._instance = null;
                                }
                            };
                            tt.Start();

                            //打开后关闭弹框
                            cd.CloseDialog();

                        });
                        cd.Show();
                    }));
                    //只打开一次就行
                    break;
                }
            }
        }


        /// <summary>
        /// 定时关闭对话框
        /// </summary>
        /// <param name="time">单位：秒</param>
        /// <param name="action"></param>
        private void CloseDialogOvertime(int time, Action action)
        {
            // Runs action once after time seconds (AutoReset false), so 20 gives 20,000 ms; the
            // action runs on a thread-pool thread and must marshal any UI work itself.
            System.Timers.Timer tm = new System.Timers.Timer();
            tm.Interval = time * 1000;
            tm.Elapsed += (o, e) =>
            {
                action.Invoke();
            };
            tm.AutoReset = false;
            tm.Start();
            LogHelper.Info("执行超时关闭");
        }
        #endregion
        #region 工具方法
        /// <summary>
        /// 清除缩略图
        /// </summary>
        /// <param name="dirname"></param>
        private void ClearTempImg(string dirname)
        {
            // Creates dirname when missing, otherwise deletes the files directly inside it;
            // subfolders stay. The first failing delete stops the loop and is logged.
            try
            {
                if (!Directory.Exists(dirname))
                {
                    LogHelper.Info(dirname);
                    Directory.CreateDirectory(dirname);
                }
                DirectoryInfo folder = new DirectoryInfo(dirname);
                FileInfo[] fileInfos = folder.GetFiles();
                foreach (FileInfo f in fileInfos)
                {
                    f.Delete();
                }
            }
            catch (Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("ClearTempImg Error: " + ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }
        }
        #endregion



        public void CloseBrushToolAddColor()
        {
            WB_Bottom_Tool.ClearAllPenState();
        }

        /// <summary>
        /// Closes each open singleton dialog on the dispatcher; Exist() is checked first, so a
        /// dialog is fetched only when one is open.
        /// </summary>
        public void CloseCustomDialog()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (InsertImg.Exist())
                    InsertImg.GetInstance(GetInstance().mainInkCanvas.currPathGrid.imgList.Count).Close();
                if (MailShare.Exist())
                    MailShare.getInstence(GetInstance()).Close();
                if (ScanCodeShare.Exist())
                    ScanCodeShare.getInstence(1920, 1080).Close();
                if (WhiteBoardSetting.Exist())
                    WhiteBoardSetting.getInstence().Close();
                if (OpenHmfDialog.Exist())
                    OpenHmfDialog.GetInstance("").Close();
            }));
        }

        #region 清空内容
        /// <summary>
        /// Leaves exactly one blank page as page 1 with no undo history, resets inkNames and inkCount, sets the
        /// background type to COLOR, deletes the page cache and empties the thumbnail folder.
        /// Errors are only logged.
        /// </summary>
        public void ClearAllContent()
        {
            LogHelper.Info("清空内容");
            try
            {
                // The removed pages leave the undo and redo history with them.
                ResetDefaultSetting();
                inkCanvasGrid.Children.Clear();
                WB_Bottom_Tool.pageN.Content = "1";
                WB_Bottom_Tool.pageP.Content = "1";
                currentGridNum = 1;
                PreviewList_View.leftCanvas.Children.Clear();
                ClearTempImg(saveInkDir);
                inkNames.Clear();
                inkCount = 1;
                PathGrid p = new PathGrid();
                p.Width = 1920;
                p.Height = 1080;
                p.Name = "Tag" + inkCanvasGrid.Children.Count.ToString();
                p.Tag = "4";
                // The new page first gets the old currBackground; further down the board is
                // switched to COLOR and the page set again.
                SetBackground(currBackground.ToString(), p);
                inkCanvasGrid.Children.Add(p);
                if (inkCount < 10)
                {
                    inkNames.Add(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_0" + inkCount + ".png");
                }
                else
                {
                    inkNames.Add(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic\wb_" + inkCount + ".png");
                }
                // true suppresses the page toast while the board is reset.
                LView_ChangeInkCanvas(p, true);
                if (mainInkCanvas.graphicMode)
                {
                    mainInkCanvas.graphicMode = false;
                    mainInkCanvas.gridMode = false;
                }
                mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
                // The new page's children, strokes, paths, images and tables are cleared along
                // with the canvas's point and size dictionaries and latest-line list, and graphic
                // and grid modes end up off.
                mainInkCanvas.currPathGrid.Children.Clear();
                mainInkCanvas.currPathGrid.strokes.Clear();
                mainInkCanvas.currPathGrid.paths.Clear();
                mainInkCanvas.currPathGrid.imgList.Clear();
                mainInkCanvas.clearTempInkC();
                mainInkCanvas.currPathGrid.num = 1;
                mainInkCanvas.currPathGrid.excel_grids.Clear();
                mainInkCanvas.currPointDict.Clear();
                mainInkCanvas.currTPSizeDict.Clear();
                mainInkCanvas.LastestLineList.Clear();
                mainInkCanvas.graphicMode = false;
                mainInkCanvas.gridMode = false;
                isWhiteBoardOpend = false;
                isWhiteBoardSaved = false;
                whiteBoardOpenFilePath = string.Empty;
                whiteBoardSaveFilePath = string.Empty;
                currBackground = PathGrid.SelectedBackgroundManage.COLOR;
                SetBackground(currBackground.ToString(), mainInkCanvas.currPathGrid);
                string folder = System.Windows.Forms.Application.StartupPath + "\\WBPageThmfTemp";
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                string inkPath = GlobalConst.MidevelPath + "\\Cache\\SaveInkPic\\";
                ClearTempImg(inkPath);
            }
            catch (Exception e)
            {
                LogHelper.Info(e.Message);
            }
        }
        #endregion

        #region 关闭白板
        /// <summary>
        /// On minimise, while the page shows the built-in picture, it gets a plain dark brush; any
        /// other state change puts the configured background back by type, and the COLOR case sets
        /// PathGrid_Canvas. On maximise the ControlDesk and ControlDesktopNotes windows are hidden.
        /// A missing config key or a bad colour is caught and logged.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                BrushConverter brushConverter = new BrushConverter();
                Brush brush = null;
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                AppSettingsSection appSection = (AppSettingsSection)cfg.AppSettings;
                var currBackgroundImagePath = appSection.Settings["BackgroundImagePath"].Value;
                var currBackgroundColor = appSection.Settings["BackgroundColor"].Value;              
                if (this.WindowState == WindowState.Minimized && mainInkCanvas.currPathGrid.BackgroundManage == PathGrid.SelectedBackgroundManage.DEFAULT)
                {
                    brush = (Brush)brushConverter.ConvertFromString("#15171F");
                    mainInkCanvas.currPathGrid.Background = brush;
                }
                else
                {
                    if (mainInkCanvas.currPathGrid.BackgroundManage == PathGrid.SelectedBackgroundManage.CUSTOMIMG)
                    {
                        mainInkCanvas.currPathGrid.Background = new ImageBrush(FileUtils.getThumbnailImg(System.Windows.Forms.Application.StartupPath + "\\" + currBackgroundImagePath));
                        currBackground = PathGrid.SelectedBackgroundManage.CUSTOMIMG;
                    }
                    else if (mainInkCanvas.currPathGrid.BackgroundManage == PathGrid.SelectedBackgroundManage.COLOR)
                    {
                        brush = (Brush)brushConverter.ConvertFromString(currBackgroundColor);
                        this.PathGrid_Canvas.Background = brush;
                        currBackground = PathGrid.SelectedBackgroundManage.COLOR;
                    }
                    else
                    {
                        mainInkCanvas.currPathGrid.Background = new ImageBrush(new BitmapImage(new Uri("img/lc_background.png", UriKind.Relative)));
                    }
                }


                if (this.WindowState == WindowState.Maximized)
                {
                    ControlDesk.GetInstance().Hide();
                    ControlDesktopNotes.GetInstance().Hide();
                }

            }
            catch (Exception exception)
            {
                GlobalConst.SAGER_REC_LOG("Window_StateChanged Error: " + exception.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }
        }


        private void Window_closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Interrupts recThread when it is alive and drops the reference, kills the share program,
        /// deletes the JalteLor capture folder, closes the window and clears _instance so the next
        /// GetInstance builds a new window.
        /// </summary>
        public void CloseWhiteBoard()
        {
            Common.GlobalConst.SAGER_REC_LOG("Window_closed start", Common.GlobalConst.DebugLevelType.tlINFO);
            if (recThread != null)
            {
                if (recThread.IsAlive)
                {
                    recThread.Interrupt(); //打断Thread线程 
                    recThread = null;
                }
            }

            stopShareBat();
            //清理二维码图片，首页信息
            delCaptureImg();

            GetInstance().Close();
            _instance = null;
            Common.GlobalConst.SAGER_REC_LOG("Window_closed end", Common.GlobalConst.DebugLevelType.tlINFO);
        }
        #endregion

        #region 视窗事件
        /// <summary>
        /// 全局触控时关闭所有二级菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InkCanvasGrid_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A tunnelling event, so this runs before the page's own handlers; it also hides the
            // thumbnail strip.
            GetInstance().CloseAllSecondMenu();
            PreviewList_View.Visibility = Visibility.Hidden;
        }
        #endregion

        #region 局域网分享相关
        /// <summary>
        /// Sends str in Encoding.Default as one UDP datagram to this machine's first IPv4 address
        /// on the given port; after a SocketException it tries the first host address instead.
        /// </summary>
        public void sendMsg(string str, int port)
        {
            UdpClient udpClient = null;
            IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
            IPAddress ip = ips[1];
            foreach (IPAddress ipa in ips)
            {
                if (ipa.AddressFamily == AddressFamily.InterNetwork)
                {
                    ip = ipa;
                    break;
                }
            }
            int portNum = port;
            IPEndPoint endpoint = new IPEndPoint(ip, portNum);
            //转换成byte数组      
            Byte[] senddata = Encoding.Default.GetBytes(str);
            udpClient = new UdpClient();
            try
            {
                udpClient.Send(senddata, senddata.Length, endpoint);
            }
            catch (SocketException e)
            {
                if (e != null)
                {
                    //当默认ip是虚拟网络卡的ip（明显时间偏移）
                    ip = ips[0];
                    endpoint = new IPEndPoint(ip, portNum);
                    udpClient.Send(senddata, senddata.Length, endpoint);
                }
            }
            //发送
            udpClient.Close();
        }

        private void getAndroidIP()
        {
            // The request is the fixed header, then the XOR check of its last six tokens from
            // CalcXOR, then the fixed trailer, passed to the serial tool with port 12005.
            string cmds = "DD FF 00 06 C1 46 00 00 01";
            string xor = CalcXOR("06 C1 46 00 00 01");
            cmds = cmds + " " + xor + " BB CC";
            SendCMDMsg(cmds, "12005");
        }

        /// <summary>
        /// Starts the serial tool at SerialPortPath\SerialPortName.exe, hidden, with cmd and port
        /// each in double quotes as its two arguments, and returns without waiting; a start failure
        /// is logged.
        /// </summary>
        public void SendCMDMsg(string cmd, string port)
        {
            try
            {

                System.Diagnostics.ProcessStartInfo ProcessInfo;

                ProcessInfo = new System.Diagnostics.ProcessStartInfo();
                ProcessInfo.UseShellExecute = true;
                ProcessInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                ProcessInfo.FileName = Path.Combine(GlobalConst.SerialPortPath + Path.DirectorySeparatorChar + GlobalConst.SerialPortName + ".exe");
                ProcessInfo.WorkingDirectory = GlobalConst.SerialPortPath;

                string param1 = "\"" + cmd + "\"";
                string param2 = "\"" + port + "\"";
                ProcessInfo.Arguments = param1 + " " + param2;

                System.Diagnostics.Process pr = new System.Diagnostics.Process();
                pr = System.Diagnostics.Process.Start(ProcessInfo);
                GlobalConst.SAGER_REC_LOG("调用HiRegistrationService...", GlobalConst.DebugLevelType.tlINFO);
                GlobalConst.SAGER_REC_LOG("传递参数为" + param1 + " " + param2, GlobalConst.DebugLevelType.tlINFO);
            }
            catch (Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("调用HiRegistrationService报错：" + ex.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }
        }

        /// <summary>
        /// 向安卓端发送消息，str为要发送json字符串消息
        /// </summary>
        /// <param name="str"></param>
        public void sendToAndroid(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return;
            UdpClient udpClient = null;
            // UTF-8 here, unlike sendMsg and the receivers, which use Encoding.Default.
            Byte[] sendInfo = Encoding.UTF8.GetBytes(str);
            // Without a known address it requests one and polls every 10 ms; after 100 polls,
            // about one second of the calling thread, it logs and gives up without sending.
            if (GlobalConst.g_remote_ip == null || GlobalConst.g_remote_ip == "")
            {
                getAndroidIP();
                int m = 0;
                while (GlobalConst.g_remote_ip == null || GlobalConst.g_remote_ip == "")
                {
                    System.Threading.Thread.Sleep(10);
                    m++;
                    if (m == 100)
                    {
                        GlobalConst.SAGER_REC_LOG("未获取到整机ip，无法发送消息！", GlobalConst.DebugLevelType.tlINFO);
                        return;
                    }
                }
            }
            try
            {
                //创建一个将数据传送到主机的UdpClient实例       
                udpClient = new UdpClient();
                // 发送Udp包 需要端口需要一致
                IPAddress addr = IPAddress.Parse(GlobalConst.g_remote_ip);
                // A g_remote_ip that is not a valid address makes IPAddress.Parse throw; the catch
                // logs it and nothing is sent.
                IPEndPoint endpoint = new IPEndPoint(addr, Convert.ToInt32(GlobalConst.g_remote_port));
                udpClient.Send(sendInfo, sendInfo.Length, endpoint);
                GlobalConst.SAGER_REC_LOG("发送" + endpoint.ToString() + ": " + str, GlobalConst.DebugLevelType.tlINFO);
            }
            catch (Exception e)
            {
                GlobalConst.SAGER_REC_LOG("error: 发送Udp消息失败:" + e.ToString(), GlobalConst.DebugLevelType.tlINFO);
            }
            //发送
            udpClient.Close();
        }
        #endregion

        #region 底部工具栏收回反弹
        /// <summary>
        /// Hides the bottom toolbar and shows the pull-up button in place of the push-down one; the
        /// touch handler below does the same.
        /// </summary>
        private void PushDownButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WB_Bottom_Tool.Visibility = Visibility.Hidden;
            PushDownButton.Visibility = Visibility.Hidden;
            PullUpButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the bottom toolbar again and swaps the buttons back; PullUpButton_TouchDown does
        /// the same for touch.
        /// </summary>
        private void PullUpButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WB_Bottom_Tool.Visibility = Visibility.Visible;
            PushDownButton.Visibility = Visibility.Visible;
            PullUpButton.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// 键盘翻页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key.Next is PageDown and Key.Prior is PageUp. Each saves the current page's picture
            // and cache file before moving one page; at the last or first page it only closes the
            // menus and leaves the key unhandled.
            if (e.Key == Key.Next)
            {
                CloseAllSecondMenu();
                if (currentGridNum == inkCanvasGrid.Children.Count)
                {
                    return;
                }
                SaveCurrInkAsPic(inkNames[currentGridNum - 1]);
                SaveCurrInkAsHmf();
                currentGridNum++;
                LView_ChangeInkCanvas((PathGrid)inkCanvasGrid.Children[currentGridNum - 1], false);
                e.Handled = true;
            }
            else if (e.Key == Key.Prior)
            {
                CloseAllSecondMenu();
                if (!(currentGridNum > 1))
                {
                    return;
                }
                SaveCurrInkAsPic(inkNames[currentGridNum - 1]);
                SaveCurrInkAsHmf();
                currentGridNum--;
                LView_ChangeInkCanvas((PathGrid)inkCanvasGrid.Children[currentGridNum - 1], false);
                e.Handled = true;
            }
        }
        #endregion

        #region 白板分享调用
        /// <summary>
        /// Written by localIP_Tick and by ProcessLanStatQueryBack on the receiver thread; starts as
        /// loopback.
        /// </summary>
        public static string localNetIp = "127.0.0.1";
        /// <summary>
        /// wifiName and wifiPassword change only when a lanstat reply with status 1 and four parts
        /// arrives.
        /// </summary>
        public static string wifiName = "123456";
        public static string wifiPassword = "123456";
        /// <summary>
        /// Runs only when ShareBatExeName is set in the app config and no process of that name is
        /// running. GetProcessesByName takes the name without ".exe". It starts the program of
        /// ShareBatExePath, hidden, in its folder.
        /// </summary>
        private void startShareBat()
        {
            string shareBat = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["ShareBatExeName"]);
            if (shareBat != null)
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(shareBat);
                if (processes.Length == 0)
                {
                    try
                    {
                        string shareBatPath = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["ShareBatExePath"]);
                        string folder = Path.GetDirectoryName(shareBatPath);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(shareBatPath) { WorkingDirectory = folder, WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden });
                    }
                    catch (Exception e)
                    {
                        ZalvaLor.LogHelper.Error("===========Error 初始化启动ShareBat失败:" + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// hi分享打开局域网操作,后台启动cmd执行命令
        /// </summary>
        /// <param name="cmd1"></param>
        /// <param name="cmd2"></param>
        public static void RunCmd(string cmd1, string cmd2)
        {
            try
            {

                // Feeds the two commands and then exit to a hidden cmd.exe through redirected
                // standard input, and returns without waiting for cmd to finish.
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.StandardInput.WriteLine(cmd1);
                p.StandardInput.WriteLine(cmd2);
                p.StandardInput.AutoFlush = true;
                p.StandardInput.WriteLine("exit");

            }
            catch (System.Exception ex)
            {
                Console.WriteLine("执行命令失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// 结束分享程序
        /// </summary>
        private void stopShareBat()
        {
            // Kills every process whose name is ShareBatExeName, without waiting for any of them
            // to exit.
            string shareBat = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["ShareBatExeName"]);
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(shareBat);
            if (processes.Length > 0)
            {
                foreach (System.Diagnostics.Process process in processes)
                    process.Kill();
            }
        }


        #endregion

        #region  获取本机局域网地址
        /// <summary>
        /// 连接内网时，获取本机的内网ip地址
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIP()
        {
            // Takes the first up, non-loopback interface whose description names neither of the
            // two virtual adapters checked, and returns its first IPv4 address; null when there is
            // none. Interface order is whatever GetAllNetworkInterfaces returns.
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType != NetworkInterfaceType.Loopback && item.OperationalStatus == OperationalStatus.Up)
                {
                    //过滤VMware虚拟网卡ip
                    if (item.Description.ToLower().Contains("vmware") || item.Description.ToLower().Contains("virtualbox"))
                    {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses.ToArray())
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return ip.Address.ToString();
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region 顶部工具栏、页面缩略图背景、课堂笔迹
        /// <summary>
        /// The background the page thumbnails show: the board's current one.
        /// </summary>
        public PathGrid.SelectedBackgroundManage defaultBackground
        {
            get { return currBackground; }
        }

        /// <summary>
        /// A new brush for a kind of background, from the config as on start: the colour, the
        /// custom picture beside the exe, else the built-in picture.
        /// </summary>
        public Brush GetBkSetNew(PathGrid.SelectedBackgroundManage bk)
        {
            // The config is read on each call, so a changed colour or picture appears in the next
            // brush; a missing key throws.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            AppSettingsSection appSection = (AppSettingsSection)cfg.AppSettings;
            if (bk == PathGrid.SelectedBackgroundManage.COLOR)
            {
                return (Brush)new BrushConverter().ConvertFromString(appSection.Settings["BackgroundColor"].Value);
            }
            if (bk == PathGrid.SelectedBackgroundManage.CUSTOMIMG)
            {
                string path = System.Windows.Forms.Application.StartupPath + "\\" + appSection.Settings["BackgroundImagePath"].Value;
                if (File.Exists(path))
                {
                    return new ImageBrush(FileUtils.getThumbnailImg(path));
                }
            }
            return new ImageBrush(new BitmapImage(new Uri("img/lc_background.png", UriKind.Relative)));
        }

        /// <summary>
        /// Places the top menu bar where the classroom side asks, in screen pixels.
        /// </summary>
        public void ResetLocationForUcMenuBarGrid(int left, int top, int width, int height)
        {
            // Converts screen coordinates into a margin inside the window: left 300 with the
            // window's Left at 100 gives a left margin of 200.
            UcMenuBarGrid.Margin = new Thickness(left - this.Left, top - this.Top, 0, 0);
            UcMenuBarGrid.Width = width;
            UcMenuBarGrid.Height = height;
        }

        public void hiddenUcMenuBarGrid()
        {
            UcMenuBarGrid.Visibility = Visibility.Collapsed;
        }

        public void showUcMenuBarGrid()
        {
            UcMenuBarGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Draws the board again from the newest file of the minute cache (the one power-loss
        /// recovery offers). Like a recovery, it does not count as an opened board file.
        /// </summary>
        public void LoadRemoteStroke()
        {
            if (!Directory.Exists(tempJalteLor))
            {
                return;
            }
            // Newest by LastWriteTime; after each minute save ProcessFirstOpenWB leaves at most
            // one file there.
            FileInfo last = new DirectoryInfo(tempJalteLor).GetFiles().OrderByDescending(f => f.LastWriteTime).FirstOrDefault();
            if (last == null)
            {
                return;
            }
            loadHmfFile(last.FullName);
            isWhiteBoardOpend = false;
        }
        #endregion

        #region 底部工具栏收回反弹
        /// <summary>
        /// Touch version of PushDownButton_MouseDown: hides the toolbar and swaps the buttons.
        /// </summary>
        private void PushDownButton_TouchDown(object sender, TouchEventArgs e)
        {
            WB_Bottom_Tool.Visibility = Visibility.Hidden;
            PushDownButton.Visibility = Visibility.Hidden;
            PullUpButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Touch version of PullUpButton_MouseDown: shows the toolbar and swaps the buttons back.
        /// </summary>
        private void PullUpButton_TouchDown(object sender, TouchEventArgs e)
        {
            WB_Bottom_Tool.Visibility = Visibility.Visible;
            PushDownButton.Visibility = Visibility.Visible;
            PullUpButton.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
