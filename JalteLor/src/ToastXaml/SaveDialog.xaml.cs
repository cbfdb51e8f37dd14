/*
 * Runs a two-step save dialog. The first view lists target locations (a default local folder plus
 * drives accepted by FileUtils.isFileExplorerDriver) and a click copies a location into
 * FilePathTb. The second view takes the file name and formats. Save validates these inputs, writes
 * them into the application's config file, and then SaveBtnDown reads them back. It has MainWindow
 * save the current ink and writes each chosen format on the UI thread. A success or failure view
 * closes the window after 2 seconds. The static sd instance comes from GetInstance and is cleared
 * in Window_Closed.
 */
namespace JalteLor.ToastXaml
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Xml;
    using Common;
    using ZalvaLor;
    using Album.customXaml;
    using MessageBox = System.Windows.MessageBox;
    using Application = System.Windows.Application;


    /// <summary>
    /// SaveDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SaveDialog : Window
    {
        /// <summary>
        /// Items in the order they were added; updateDriversList shows them in reverse.
        /// </summary>
        private List<DriverItem> drivers;
        /// <summary>
        /// Index in drivers of the item last clicked, set in DItemOri_selectClick.
        /// </summary>
        private int driverElement;
        /// <summary>
        /// Spinner started by SaveBtnDown and removed from loading when the save succeeds or fails.
        /// </summary>
        private Storyboard sb;
        private Storyboard storyboard;
        /// <summary>
        /// Copied from MainWindow by GetInstance when non-empty; Save_MouseDown reads the text
        /// boxes and check boxes instead of these.
        /// </summary>
        private string wbSavePath = "";
        public string WBSavePath
        {
            get { return wbSavePath; }
            set { wbSavePath = value; }
        }

        private string wbSaveName = "";
        public string WBSaveName
        {
            get { return wbSaveName; }
            set { wbSaveName = value; }
        }

        private string wbSaveType = "";
        public string WBSaveType
        {
            get { return wbSaveType; }
            set { wbSaveType = value; }
        }

        /// <summary>
        /// Folder read from the config in SaveBtnDown; getHmfFileName scans it, so it must be set
        /// before that call.
        /// </summary>
        private string SavePath = "";
        private static SaveDialog sd;

        public SaveDialog()
        {
            InitializeComponent();
            drivers = new List<DriverItem>();
            // isUsbInsert is false here, so the list starts empty.
            initPath(false);
        }

        private void initPath(bool isUsbInsert)
        {
            updateDriversList(isUsbInsert);
        }

        private void updateDriversList(bool isUsbInsert)
        {
            // With isUsbInsert true the existing items are kept and newly accepted drives are
            // appended.
            if (!isUsbInsert) drivers.Clear();
            DriveInfo[] allDrivers = DriveInfo.GetDrives();

            // 添加默认盘符-使用语境缓存盘符
            bool isHave = false;
            // Only a kept list can already hold the default folder; after Clear the list is empty,
            // so isHave stays false.
            foreach (DriverItem d in drivers)
            {
                if (d.getFilePath().Equals(GlobalConst.DEFAULT_PATH))   // 默认目录存在
                {
                    isHave = true;
                    BrushConverter bc = new BrushConverter();
                    d.driverView.Background = (System.Windows.Media.Brush)bc.ConvertFromString("#2000AAA6");
                }
            }

            if (!isHave)             // 默认目录不存在
            {
                // Creates the default folder if missing, then adds it as the selected local item
                // and fills FilePathTb, so saving works without any click.
                if (!Directory.Exists(GlobalConst.DEFAULT_PATH))
                {
                    Directory.CreateDirectory(GlobalConst.DEFAULT_PATH);
                }
                addDriverItem("本地", true, GlobalConst.DEFAULT_PATH, "/img/drawable/ic_local_selected.png", true);
                FilePathTb.Text = GlobalConst.DEFAULT_PATH;
            }

            foreach (DriveInfo di in allDrivers)
            {
                LogHelper.Info(di.DriveType + "-----" + di.Name.Trim());
                bool isNeed = FileUtils.isFileExplorerDriver(di, drivers);
                if (isNeed)
                {
                    // Reading VolumeLabel can throw, for example on a drive that is not ready; the
                    // catch logs and skips only that drive.
                    try
                    {
                        // Fixed drives and other drive types get different fallback names when the
                        // label is blank; otherwise the label is used as is.
                        if (di.DriveType == DriveType.Fixed)  // 移动硬盘
                        {
                            if (di.VolumeLabel.Trim().Length == 0)   // 盘符名称为空    
                            {
                                addDriverItem(FileUtils.setUsbName("移动硬盘", 0, drivers), false, di.RootDirectory.Name, "/img/drawable/ic_USB_normal.png", false);
                            }
                            else  // 盘符名称不空，则设为盘符名    
                            {
                                addDriverItem(di.VolumeLabel, false, di.RootDirectory.Name, "/img/drawable/ic_USB_normal.png", false);
                            }
                        }
                        else
                        {
                            if (di.VolumeLabel.Trim().Length == 0)   // 盘符名称为空    
                            {
                                addDriverItem(FileUtils.setUsbName("U盘", 0, drivers), false, di.RootDirectory.Name, "/img/drawable/ic_USB_normal.png", false);
                            }
                            else  // 盘符名称不空，则设为盘符名    
                            {
                                addDriverItem(di.VolumeLabel, false, di.RootDirectory.Name, "/img/drawable/ic_USB_normal.png", false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalConst.SAGER_REC_LOG("加载盘符异常: " + ex.Message, GlobalConst.DebugLevelType.Info);
                    }
                }
                else                          // 不是移动硬盘就不用加
                {
                    continue;
                }
            }

            // 将盘符列表中的盘符添加到左边盘符栏
            driverPanel.Children.Clear();
            // Added from last to first, so on a fresh build the default local item, added first,
            // ends up last in the panel.
            for (int i = drivers.Count - 1; i >= 0; i--)
            {
                DriverItem d = drivers.ElementAt(i);
                driverPanel.Children.Add(d);
            }
        }

        /// <summary>
        /// Creates the item and wires its click, but only appends it to drivers; updateDriversList
        /// puts it on the panel.
        /// </summary>
        private void addDriverItem(string driverName, bool isLocal, string filePath, string imgSource, bool isSelect)
        {
            DriverItem dItemOri = new DriverItem();
            dItemOri.selectClick += new DriverItem.DRIVERSELECT(DItemOri_selectClick);
            dItemOri.setName(driverName);
            dItemOri.setLocal(isLocal);
            dItemOri.setFilePath(filePath);
            dItemOri.setImgSource(imgSource);
            dItemOri.setSelect(isSelect);
            drivers.Add(dItemOri);
        }

        /// <summary>
        /// FilePathTb is what Save_MouseDown reads, so clicking an item picks the save folder.
        /// </summary>
        private void DItemOri_selectClick(object sender, DriverItem d)
        {
            driverElement = drivers.IndexOf(d);
            updateDriverUI(d);
            FilePathTb.Text = d.getFilePath();
        }

        /// <summary>
        /// Resets every item to the normal icon, unselected and a white background, then re-marks
        /// d; d is in drivers too, so marking it first would be undone.
        /// </summary>
        private void updateDriverUI(DriverItem d)
        {
            BrushConverter bc = new BrushConverter();
            foreach (DriverItem driverIt in drivers)
            {
                if (driverIt.getLocal())
                    driverIt.setImgSource("/img/drawable/ic_local_normal.png");
                else
                    driverIt.setImgSource("/img/drawable/ic_USB_normal.png");
                driverIt.setSelect(false);
                driverIt.driverView.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFFFF");
            }
            d.setSelect(true);
            if (d.getLocal())
                d.setImgSource("/img/drawable/ic_local_selected.png");
            else
                d.setImgSource("/img/drawable/ic_USB_selected.png");
            d.driverView.Background = (System.Windows.Media.Brush)bc.ConvertFrom("#2000AAA6");
        }

        /// <summary>
        /// Returns the existing dialog if there is one. Otherwise it builds a new one and copies
        /// MainWindow's non-empty save path, name and type.
        /// </summary>
        public static SaveDialog GetInstance()
        {
            if (sd == null)
            {
                sd = new SaveDialog();
                if (!(string.IsNullOrEmpty(JalteLor.MainWindow.GetInstance().wbSavePath)))
                {
                    sd.wbSavePath = JalteLor.MainWindow.GetInstance().wbSavePath;
                }

                if (!(string.IsNullOrEmpty(JalteLor.MainWindow.GetInstance().wbSaveName)))
                {
                    sd.wbSaveName = JalteLor.MainWindow.GetInstance().wbSaveName;
                }

                if (!(string.IsNullOrEmpty(JalteLor.MainWindow.GetInstance().wbSaveType)))
                {
                    sd.wbSaveType = JalteLor.MainWindow.GetInstance().wbSaveType;
                }
            }
            return sd;
        }
        private void showTabTip()
        {
            // Launches the on-screen touch keyboard from a fixed path each time FileNameTb gains
            // focus.
            System.Diagnostics.Process.Start("C:\\Program Files\\Common Files\\Microsoft Shared\\ink\\TabTip.exe");
        }
        private void FileNameTb_GotFocus(object sender, RoutedEventArgs e)
        {
            showTabTip();
        }

        private void Previous_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SavePathView.Visibility = System.Windows.Visibility.Visible;
            SaveSettingView.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// The view switch for touch happens in Previous_TouchUp.
        /// </summary>
        private void Previous_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void Previous_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            SavePathView.Visibility = System.Windows.Visibility.Visible;
            SaveSettingView.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Closes without touching the config file.
        /// </summary>
        private void Cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
           Close();
        }

        private void Save_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string path = FilePathTb.Text.Trim();
            string name = FileNameTb.Text.Trim();
            // Builds '&'-terminated tokens; with ywj and pdf checked, type is "ywj&pdf&", and an
            // empty string means no format was chosen.
            string type = "";
            if (ywj.IsChecked == true)
            {
                type += "ywj&";
            }
            if (pdf.IsChecked == true)
            {
                type += "pdf&";
            }
            if (picture.IsChecked == true)
            {
                type += "picture&";
            }
            try
            {
                // Each failed check shows an error and returns before the config file is touched.
                if (string.IsNullOrEmpty(path))
                {
                    MyNotification.getInstence().showErrorMessage("保存路径不能为空", JalteLor.MainWindow.GetInstance());
                    return;
                }
                if (!Directory.Exists(path))
                {
                    MyNotification.getInstence().showErrorMessage("保存路径不存在", JalteLor.MainWindow.GetInstance());
                    return;
                }
                if (string.IsNullOrEmpty(type))
                {
                    MyNotification.getInstence().showErrorMessage("至少选择一种文件格式保存", JalteLor.MainWindow.GetInstance());
                    return;
                }
                // Overwrites the value attribute of the add elements keyed WBSavePath, WBSaveName
                // and WBSaveType; other add elements are left as they are. A null XmlResolver
                // keeps external resources from being resolved.
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                string configPath = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
                xDoc.Load(configPath);
                // Any exception in this block, such as a missing file or an add element without a
                // key or value attribute, reaches the catch, which shows the error and skips
                // saving.
                XmlNodeList childList = xDoc.GetElementsByTagName("add");
                for (int i = 0; i < childList.Count; i++)
                {
                    XmlAttribute nodeName = childList[i].Attributes["key"];
                    if (nodeName.Value.Equals("WBSavePath"))   // 获取wbSavePath节点
                    {
                        nodeName = childList[i].Attributes["value"];
                        nodeName.Value = path;
                    }
                    else if (nodeName.Value.Equals("WBSaveName"))  // 获取wbSaveName节点
                    {
                        nodeName = childList[i].Attributes["value"];
                        nodeName.Value = name;
                    }
                    else if (nodeName.Value.Equals("WBSaveType"))  // 获取wbSaveType节点
                    {
                        nodeName = childList[i].Attributes["value"];
                        nodeName.Value = type;
                    }
                    else
                    {
                        continue;
                    }
                }
                // Must be saved before SaveBtnDown, which reopens this same file through
                // ConfigurationManager to read the values.
                xDoc.Save(configPath);
            }
            catch
            {
                MyNotification.getInstence().showErrorMessage("配置文件解析错误", JalteLor.MainWindow.GetInstance());
                return;
            }
            SaveBtnDown();
        }

        private void Save_TouchUp(object sender, TouchEventArgs e)
        {
            // Passes null event args, which Save_MouseDown does not use.
            Save_MouseDown(sender, null);
        }

        private void SaveBtnDown()
        {
            // Starts the spinner and hides both input views while saving.
            sb = Rotate();
            loadShowView1.Visibility = Visibility.Visible;
            SaveSettingView.Visibility = System.Windows.Visibility.Collapsed;
            SavePathView.Visibility = System.Windows.Visibility.Collapsed;

            System.Configuration.ExeConfigurationFileMap fileMap = new System.Configuration.ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = System.Windows.Forms.Application.StartupPath + "\\JalteLor.exe.config";
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, System.Configuration.ConfigurationUserLevel.None);
            System.Configuration.AppSettingsSection appSetting = (System.Configuration.AppSettingsSection)configuration.AppSettings;
            string SaveType = appSetting.Settings["WBSaveType"].Value;
            SavePath = appSetting.Settings["WBSavePath"].Value;
            string fileName = appSetting.Settings["WBSaveName"].Value;
            if (!Directory.Exists(SavePath))
            {
                Directory.CreateDirectory(SavePath);
            }

            // inkNames is indexed with currentGridNum - 1, so currentGridNum is used as 1-based;
            // picture and hmf are saved before the thread starts.
            JalteLor.MainWindow.GetInstance().SaveCurrInkAsPic(JalteLor.MainWindow.GetInstance().inkNames[JalteLor.MainWindow.GetInstance().currentGridNum - 1], null);

            JalteLor.MainWindow.GetInstance().SaveCurrInkAsHmf();

            // The thread only waits 100 ms and then marshals everything back through
            // Dispatcher.Invoke, so the saving itself runs on the UI thread.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    string filePath = string.Empty;
                    // Reuses the open or previously saved file only when the open path equals the
                    // built path; with SavePath D:\Boards and fileName Notes that is
                    // D:\Boards\Notes\Notes.hmf. Otherwise a folder named after the file is
                    // created.
                    if (JalteLor.MainWindow.GetInstance().isWhiteBoardOpend && JalteLor.MainWindow.GetInstance().whiteBoardOpenFilePath == (SavePath + Path.DirectorySeparatorChar + fileName + Path.DirectorySeparatorChar + fileName + ".hmf"))
                    {
                        filePath = JalteLor.MainWindow.GetInstance().whiteBoardOpenFilePath;
                    }
                    else if (JalteLor.MainWindow.GetInstance().isWhiteBoardSaved && JalteLor.MainWindow.GetInstance().whiteBoardOpenFilePath == (SavePath + Path.DirectorySeparatorChar + fileName + Path.DirectorySeparatorChar + fileName + ".hmf"))
                    {
                        filePath = JalteLor.MainWindow.GetInstance().whiteBoardSaveFilePath;
                    }
                    else
                    {
                        if (fileName == "")
                        {
                            // An empty configured name is replaced by a generated one numbered
                            // against folders already in SavePath.
                            fileName = getHmfFileName();
                        }
                        if (!Directory.Exists(SavePath + Path.DirectorySeparatorChar + fileName))
                        {
                            Directory.CreateDirectory(SavePath + Path.DirectorySeparatorChar + fileName);
                        }
                        filePath = SavePath + Path.DirectorySeparatorChar + fileName + Path.DirectorySeparatorChar + fileName + ".hmf";
                    }
                    try
                    {
                        GlobalConst.SAGER_REC_LOG("Save Path: " + filePath, GlobalConst.DebugLevelType.Info);
                        // Replace changes every ".hmf" in the path; for D:\Boards\Notes\Notes.hmf,
                        // picPath is D:\Boards\Notes\Notes.
                        string pdfPath = filePath.Replace(".hmf", ".pdf");
                        string picFolder = GlobalConst.MidevelPath + "\\Cache\\SaveInkPic\\";
                        string picPath = filePath.Replace(".hmf", "");
                        // RemoveEmptyEntries drops the empty piece after the trailing '&'; formats
                        // run in stored order and unknown tokens are ignored.
                        string[] saveType = SaveType.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string type in saveType)
                        {
                            if (type == "ywj")
                            {
                                JalteLor.MainWindow.GetInstance().SaveWhiteBoard(filePath);
                            }
                            else if (type == "pdf")
                            {
                                JalteLor.MainWindow.GetInstance().SaveToPdf(picFolder, pdfPath);
                            }
                            else if (type == "picture")
                            {
                                JalteLor.MainWindow.GetInstance().SavePDF(picPath);
                            }
                        }
                        // Reached only if every format succeeded; these flags steer the path
                        // choice above on the next save.
                        JalteLor.MainWindow.GetInstance().isWhiteBoardSaved = true;
                        JalteLor.MainWindow.GetInstance().whiteBoardSaveFilePath = filePath;
                        if (sb != null)
                        {
                            sb.Remove(loading);
                        }
                        loadShowView1.Visibility = Visibility.Collapsed;
                        SaveSucView.Visibility = Visibility.Visible;
                        SaveSucText.Text = "保存成功";
                        // Keeps the success view for 2 s. The tick then stores renamePath, which
                        // Window_Loaded uses to prefill the name, and closes.
                        DispatcherTimer toastTimer2 = new DispatcherTimer();
                        toastTimer2.Interval = TimeSpan.FromMilliseconds(2000);
                        toastTimer2.Tick += (object o2, EventArgs e2) =>
                        {
                            toastTimer2.Stop();
                            LogHelper.Info("已成功保存到" + filePath);
                            JalteLor.MainWindow.GetInstance().renamePath = filePath;
                            Close();
                        };
                        toastTimer2.Start();
                    }
                    catch (Exception ex)
                    {
                        // On any failure the error is logged and the failure view stays for 2 s
                        // before the dialog closes.
                        GlobalConst.SAGER_REC_LOG("Save_MouseDown Error: " + ex.ToString(), GlobalConst.DebugLevelType.Info);
                        if (sb != null)
                        {
                            sb.Remove(loading);
                        }
                        loadShowView1.Visibility = Visibility.Collapsed;
                        SaveFailView.Visibility = Visibility.Visible;
                        SaveFailText.Text = "保存失败";
                        DispatcherTimer failTimer = new DispatcherTimer();
                        failTimer.Interval = TimeSpan.FromMilliseconds(2000);
                        failTimer.Tick += (object o3, EventArgs e3) =>
                        {
                            failTimer.Stop();
                            Close();
                        };
                        failTimer.Start();
                    }
                }));
            });
            thread.Start();
        }

        /// <summary>
        /// Spins loading from 0 to 360 degrees around its center. The 2 s duration at SpeedRatio 2
        /// gives one turn per second, repeated forever. Begin with isControllable true is what lets
        /// sb.Remove(loading) stop it.
        /// </summary>
        public Storyboard Rotate()
        {
            Storyboard _storyboard = new Storyboard();
            DoubleAnimation _old = new DoubleAnimation();
            RotateTransform resultRotate = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = resultRotate;
            _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            _storyboard.SpeedRatio = 2;
            _old.From = 0;
            _old.To = 360;
            _old.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(_old, this.loading);
            Storyboard.SetTargetProperty(_old, new PropertyPath("RenderTransform.Angle"));
            _storyboard.Children.Add(_old);
            _storyboard.Begin(this.loading, true);
            return _storyboard;
        }

        /// <summary>
        /// Builds the base name from the fixed prefix plus two-digit year, month and day. It scans
        /// SavePath subfolders containing that base, then appends the next three-digit sequence
        /// number if any exist.
        /// </summary>
        private string getHmfFileName()
        {
            var dtNow = DateTime.Now;
            string time = "";
            time += dtNow.ToString("yy");
            time += dtNow.ToString("MM");
            time += dtNow.ToString("dd");
            string name = "白板纪要_" + time;
            string path = SavePath;

            int count = 0;
            bool hasName = false;
            if (Directory.Exists(path))
            {
                DirectoryInfo d_info = new DirectoryInfo(path);
                DirectoryInfo[] di = d_info.GetDirectories();
                foreach (DirectoryInfo dir in di)
                {
                    if (dir.Name.Contains(name))
                    {
                        hasName = true;
                        string str;

                        // The base is 11 characters (5-character prefix plus 6 digits), so an
                        // exact match counts as 000. Names of 15 or more characters give the three
                        // digits after the '_' at index 11. Lengths 12 to 14 give "", which fails
                        // TryParse and is ignored.
                        if (string.Concat(dir.Name).Count() == 11)
                        {
                            str = "000";
                        }
                        else if (dir.Name.Length >= 15)
                        {
                            str = dir.Name.Substring(12, 3);
                        }
                        else
                        {
                            str = "";
                        }
                        int temp;
                        if (int.TryParse(str, out temp))
                        {
                            count = count >= temp ? count : temp;
                        }
                    }
                }
                // With folders base and base_002, count goes from 2 to 3, giving base_003. A bare
                // base alone gives base_001. Counts 10 to 99 get a single leading zero.
                if (hasName)
                {
                    count++;
                    if (count > 0)
                    {
                        if (count < 10)
                        {
                            name = name + "_00" + count;
                        }
                        else
                        {
                            name = name + "_0" + count;
                        }
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Clearing sd makes the next GetInstance build a fresh dialog.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (storyboard != null)
            {
                storyboard.Remove(loading);
            }
            if (sd != null)
            {
                sd = null;
            }
        }

        private void Next_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SavePathView.Visibility = Visibility.Collapsed;
            SaveSettingView.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Unlike Previous, the touch variant switches views on TouchDown.
        /// </summary>
        private void Next_TouchDown(object sender, TouchEventArgs e)
        {
            SavePathView.Visibility = Visibility.Collapsed;
            SaveSettingView.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Leaves the config file unchanged.
        /// </summary>
        private void CancelPath_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// All three formats are checked on every load. If an earlier successful save set
        /// renamePath, its file name without the extension is prefilled.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ywj.IsChecked = true;
            pdf.IsChecked = true;
            picture.IsChecked = true;
            string path = JalteLor.MainWindow.GetInstance().renamePath;
            if (path != "" && path != null)
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(path);
                FileNameTb.Text = name;
            }
        }

        private void Window_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // A preview event and its bubbling event share one args object, so this also marks the
            // bubbling TouchUp handled for handlers attached without handledEventsToo.
            e.Handled = true;
        }

        private void Window_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void Border_TouchDown(object sender, TouchEventArgs e)
        {
            // Touching this border closes the dialog at once without saving.
            Close();
        }
    }
}
