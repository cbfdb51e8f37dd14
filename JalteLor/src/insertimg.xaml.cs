/*
 * Lets the user browse image files in a local folder and on attached fixed or removable drives,
 * pick some, and hand their full paths to whoever subscribes to insertImage. Each PictureTab maps
 * to a root path, and dic caches the scanned file list per root. A null entry means no scan has
 * been done yet, so wrapPanelUpdate starts a SearchTypeFile scan, and Stf_allFinish later stores
 * the result and renders it again. Thumbnails appear thirty at a time, with more pages appended as
 * the list scrolls to the bottom, and search text is filtered after a one-second debounce. Device
 * arrival and removal messages rebuild the tabs, and one shared window is handed out by
 * GetInstance and released in Window_Closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Common;
using HiTeachToolLib;
using Microsoft.Surface.Presentation.Controls;

namespace JalteLor
{
    /// <summary>
    /// InsertImg.xaml 的交互逻辑
    /// </summary>
    public partial class InsertImg : Window
    {
        /// <summary>
        /// Standard Win32 message and event codes for device-change notifications, matched in
        /// DeveiceChanged.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Shared window returned by GetInstance; Window_Closed sets it back to null so the next
        /// call builds a new window.
        /// </summary>
        public static InsertImg _instance = null;
        /// <summary>
        /// Count passed to GetInstance; selectAdd and insertOneImg treat it as already used toward
        /// a limit of ten.
        /// </summary>
        private static int imgCount = 0;
        /// <summary>
        /// Files for the active tab after keyword filtering, which paging reads from; it is also
        /// the list handed to the scanner to be filled.
        /// </summary>
        public static List<FileInfo> currentAllFile = new List<FileInfo>();
        /// <summary>
        /// Kept in step with selectImgs.Count by selectAdd, selectRemove and clearSelect;
        /// changeInsertBtn and the limit check read this counter.
        /// </summary>
        private int curSelectCount = 0;
        /// <summary>
        /// Lowercase extensions compared with the lowercased file extension; the same array is
        /// passed to the scanner as its filter.
        /// </summary>
        private string[] imgType = new string[] { ".png",".jpg",".jpeg",".bmp"};
        private List<string> selectImgs = new List<string>();
        public delegate void insertImg(List<string> imgPath);
        /// <summary>
        /// Raised by insert and insertOneImg with full paths, just before the window starts
        /// closing.
        /// </summary>
        public event insertImg insertImage;
        /// <summary>
        /// Scan window used while the chosen root has no cached list.
        /// </summary>
        ToastXaml.SearchTypeFile stf = null;
        /// <summary>
        /// Keyword in effect when a scan starts, reapplied by Stf_allFinish once the unfiltered
        /// results are cached.
        /// </summary>
        private string scanKeyWord = "";
        /// <summary>
        /// The window is created only on the first call, and the constructor already shows it;
        /// imgCount is refreshed on every call so a reused window gets the new count.
        /// </summary>
        public static InsertImg GetInstance(int count)
        {
            if (_instance == null)
            {
                _instance = new InsertImg();
            }
            imgCount = count;
            return _instance;
        }

        /// <summary>
        /// An HwndSource exists only once the window has a handle, so the hook is added here; it
        /// routes WM_DEVICECHANGE into DeveiceChanged before the tabs are built.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource hs = HwndSource.FromVisual(this) as HwndSource;
            if (hs != null)
                hs.AddHook(DeveiceChanged); //添加前需要将HwndSource引用添加的到using区域     
            initDevice();
        }

        /// <summary>
        /// Touch-downs counted since the last PreviewTouchUp reset.
        /// </summary>
        private int figurecount = 0;
        /// <summary>
        /// Set by Grid_PreviewTouchUp and consumed by Grid_TouchUp to decide whether a release
        /// closes the window.
        /// </summary>
        private bool isFiveFingerOper = false;
        /// <summary>
        /// Page size for thumbnails; page is the 1-based number of the last page rendered.
        /// </summary>
        private int PAGE_SIZE = 30;
        private int page = 1;
        /// <summary>
        /// Key is a root path; the value is the cached unfiltered file list, or null when that root
        /// must be scanned.
        /// </summary>
        private Dictionary<string,List<FileInfo>> dic = new Dictionary<string,List<FileInfo>>();

        /// <summary>
        /// The constructor shows the window at once, so whatever GetInstance returns is already
        /// visible.
        /// </summary>
        public InsertImg()
        {
            InitializeComponent();
            Show();
        }
        public static bool Exist()
        {
            if (_instance == null)
                return false;
            return true;
        }

        /// <summary>
        /// Runs through the dispatcher, so it can be called from any thread; it selects the tab
        /// named "本地图片", which also clears the search box and the current selection.
        /// </summary>
        public void ManualCallLocalTab()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (stackPanelTab.Children.Count > 0)
                {
                    foreach (var g in stackPanelTab.Children)
                    {
                        if (g is PictureTab)
                        {
                            PictureTab pt = g as PictureTab;
                            if (pt.getName().Equals("本地图片"))
                            {
                                Pt_selectClick(null, pt);
                                break;
                            }
                        }
                    }
                }
            }));
        }
        /// <summary>
        /// Clears and rebuilds the tab strip: the local folder first, created if missing and
        /// checked, then one tab per ready fixed or removable drive other than C:\ and D:\.
        /// </summary>
        private void initDevice()
        {
            stackPanelTab.Children.Clear();

            DriveInfo[] allDrives = DriveInfo.GetDrives();
            if (!Directory.Exists(GlobalConst.localPath))
            {
                Directory.CreateDirectory(GlobalConst.localPath);
            }
            PictureTab cp = new PictureTab();
            cp.selectClick += Pt_selectClick;
            cp.setName("本地图片");
            cp.setChecked(true);
            cp.setFilePath(GlobalConst.localPath);
            stackPanelTab.Children.Add(cp);
            Pt_selectClick(null, cp);
            bool key = false;
            // Existing keys are kept, so the local folder's cached scan survives a device refresh.
            // Entries are never removed here.
            foreach (string s in dic.Keys)
            {
                if (s.Equals(GlobalConst.localPath))
                {
                    key = true;
                }
            }
            if (!key)
            {
                dic.Add(GlobalConst.localPath, null);
            }
            bool isFirst = false;
            foreach (DriveInfo d in allDrives)
            {
                if (d.IsReady)
                {
                    if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
                    {
                        // Drives are excluded by their root name, so only drives other than C: and
                        // D: get a tab.
                        if (!d.Name.Trim().Equals(@"C:\") && !d.Name.Trim().Equals(@"D:\"))
                        {
                            PictureTab pt = new PictureTab();
                            pt.selectClick += Pt_selectClick;
                            if (d.DriveType == DriveType.Fixed)
                            {
                                // A blank volume label gets a generic name, with a numeric suffix
                                // from setUsbName when that name is already taken.
                                if (d.VolumeLabel.Trim().Length == 0)
                                {
                                    pt.setName(setUsbName("移动硬盘", 0));
                                }
                                else
                                {
                                    pt.setName(d.VolumeLabel);
                                }
                            }
                            else
                            {
                                if (d.VolumeLabel.Trim().Length == 0)
                                {
                                    pt.setName(setUsbName("U盘", 0));
                                }
                                else
                                {
                                    pt.setName(d.VolumeLabel);
                                }
                            }

                            pt.setChecked(false);
                            // For a drive root this name is the root itself, such as "E:\", and it
                            // serves as both the tab path and the dic key.
                            pt.setFilePath(d.RootDirectory.Name);
                            stackPanelTab.Children.Add(pt);
                            bool key1 = false;
                            foreach (string s in dic.Keys)
                            {
                                if (s.Equals(d.RootDirectory.Name))
                                {
                                    key1 = true;
                                }
                            }
                            if (!key1)
                            {
                                dic.Add(d.RootDirectory.Name, null);
                            }
                            else
                            {
                                // The same root may now belong to a different device, so it is scanned again.
                                dic[d.RootDirectory.Name] = null;
                            }
                            isFirst = true;
                        }
                    }
                }
            }
            try
            {
                // Children[0] is the local-folder tab added first, so this renders that folder;
                // any exception is logged instead of propagating.
                wrapPanelUpdate(((PictureTab)stackPanelTab.Children[0]).getFilePath(), "");
            }
            catch (Exception e)
            {
                GlobalConst.SAGER_REC_LOG("initDevice Error:\n" + e.ToString(), GlobalConst.DebugLevelType.Release_Debug);
            }
        }

        /// <summary>
        /// With a cached list, it filters by keyword into a fresh currentAllFile, resets page to 1
        /// and renders up to PAGE_SIZE tiles. Without one, it starts a scan. Example: 75 cached
        /// files and an empty keyword show files 0 to 29, with page set to 1.
        /// </summary>
        void wrapPanelUpdate(string filePath,string keyWord)
        {
            wrapPanel.Children.Clear();
            if (dic[filePath] != null)
            {
                if (keyWord.Trim().Length != 0)
                {
                    List<FileInfo> tempList = new List<FileInfo>();
                    foreach (FileInfo i in dic[filePath])
                    {
                        // String.Contains is an ordinal, case-sensitive match, so "Cat" does not
                        // match "cat.png".
                        if (i.Name.Contains(keyWord))
                        {
                            tempList.Add(i);
                        }
                    }
                    // A new list is built so that later clearing of currentAllFile never touches
                    // the cached list in dic.
                    currentAllFile = new List<FileInfo>(tempList);
                }
                else
                {
                    currentAllFile = new List<FileInfo>(dic[filePath]);
                }

                page = 1;
                List<FileInfo> tempLists = new List<FileInfo>();
                // Both branches copy min(Count, PAGE_SIZE) items: 12 files copy 12, and 75 copy
                // 30.
                if (currentAllFile.Count >= PAGE_SIZE)
                {
                    for (int i = 0; i < PAGE_SIZE; i++)
                    {
                        tempLists.Add(currentAllFile[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < currentAllFile.Count; i++)
                    {
                        tempLists.Add(currentAllFile[i]);
                    }
                }
                foreach (FileInfo file in tempLists)
                {
                    ControlSingleImage img = new ControlSingleImage();
                    img.Name = file.Name;
                    img.imgLabel.Text = file.Name;
                    img.FilePath = file.FullName;
                    img.imageAddClick += selectAdd;
                    img.imageRemoveClick += selectRemove;
                    img.imageDoubleClick += insertOneImg;
                    // Files whose extension is not in imgType are still turned into tiles but
                    // never added to the panel.
                    string fileExtension = file.Extension.ToString().ToLower();
                    if (imgType.Contains(fileExtension))
                    {
                        try
                        {
                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            // The whole file is read into memory, so the file handle is closed
                            // before decoding. DecodePixelWidth keeps the decoded bitmap at 100
                            // pixels wide, and Freeze lets it be used from another thread.
                            byte[] datas = File.ReadAllBytes(img.FilePath);
                            Stream str = new MemoryStream(datas);
                            image.StreamSource = str;
                            image.DecodePixelWidth = 100;
                            image.EndInit();
                            image.Freeze();
                            // Called from the UI thread, Invoke runs the delegate synchronously,
                            // so tiles are added in list order.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                img.Bmp = image;
                                img.image.Source = image;
                                wrapPanel.Children.Add(img);
                            }));
                        }
                        catch
                        {
                            //成功的显示 失败：找不到文件 
                        }
                    }
                }
            }
            else
            {
                // The scanner fills currentAllFile in place, so it is cleared first. The scan runs
                // with an empty keyword so the cache holds every match, and the typed keyword is
                // saved for Stf_allFinish.
                stf = ToastXaml.SearchTypeFile.GetInstance();
                stf.allFinish += Stf_allFinish;
                stf.Show();
                currentAllFile.Clear();
                scanKeyWord = keyWord;
                stf.getFiles(currentAllFile, filePath, imgType, "");
            }
        }

        /// <summary>
        /// Waits one second on a DispatcherTimer and then runs on the UI thread. If anything was
        /// found, it caches the list and renders it again; otherwise it shows an empty-result
        /// notice and leaves dic null, so the next selection scans again. In both cases it closes
        /// the scan window.
        /// </summary>
        void Stf_allFinish(string dir)
        {
            if (stf != null)
            {
                DispatcherTimer timer = new DispatcherTimer();//创建计时器  
                timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);//任务间隔时间  
                timer.Tick += delegate//匿名函数定义每到时间点执行的任务   
                {
                    // Turning the timer off in its first tick makes the callback run only once.
                    timer.IsEnabled = false;//关闭计时器  
                    if (currentAllFile.Count != 0)
                    {
                        page = 1;
                        List<FileInfo> tempList = new List<FileInfo>();
                        if (currentAllFile.Count >= PAGE_SIZE)
                        {
                            for (int i = 0; i < PAGE_SIZE; i++)
                            {
                                tempList.Add(currentAllFile[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < currentAllFile.Count; i++)
                            {
                                tempList.Add(currentAllFile[i]);
                            }
                        }
                        // The cache takes the scanned list object itself; wrapPanelUpdate then
                        // replaces currentAllFile with a copy, so a later Clear before another
                        // scan leaves this entry intact.
                        dic[dir] = currentAllFile;
                        wrapPanelUpdate(dir, scanKeyWord);
                    }
                    else
                    {
                        ToastXaml.MyNotification.getInstence().showMessage("搜索结果为空");
                    }
                    if (stf != null)
                    {
                        stf.closeWindow();
                    }
                };
                timer.IsEnabled = true;//启动计时器  
            }
        }
        /// <summary>
        /// Appends tiles without clearing the panel, for paging on scroll; these tiles get an
        /// explicit 194 by 128 size that wrapPanelUpdate does not set.
        /// </summary>
        private void addWrapPanel(List<FileInfo> listFiles)
        {
            foreach (FileInfo file in listFiles)
            {
                ControlSingleImage img = new ControlSingleImage();
                img.Name = file.Name;
                img.imgLabel.Text = file.Name;
                img.FilePath = file.FullName;
                img.imageAddClick += selectAdd;
                img.imageRemoveClick += selectRemove;
                img.imageDoubleClick += insertOneImg;
                img.Width = 194;
                img.Height = 128;
                string fileExtension = file.Extension.ToString().ToLower();
                if (imgType.Contains(fileExtension))
                {
                    try
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        byte[] datas = File.ReadAllBytes(img.FilePath);
                        Stream str = new MemoryStream(datas);
                        image.StreamSource = str;
                        image.DecodePixelWidth = 100;
                        image.EndInit();
                        image.Freeze();
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            img.Bmp = image;
                            img.image.Source = image;
                            wrapPanel.Children.Add(img);
                        }));
                    }
                    catch
                    {
                        //成功的显示 失败：找不到文件 
                    }
                }
            } 
        }
        /// <summary>
        /// Resets the view for the chosen tab, checks only that tab, renders it and drops the
        /// current selection; exceptions are logged.
        /// </summary>
        private void Pt_selectClick(object sender, PictureTab d)
        {
            try
            {
                // Clearing fires search_TextChanged before the checked tab changes, so an active
                // keyword first re-renders the previously checked tab, and the update below then
                // replaces it.
                searchBox.Clear();
                scrList.ScrollToTop();
                foreach (PictureTab pt in stackPanelTab.Children)
                {
                    pt.setChecked(false);
                }
                d.setChecked(true);
                wrapPanelUpdate(d.getFilePath(), "");

                // The selection is dropped because the tiles it referred to have just been
                // removed.
                curSelectCount = 0;
                selectImgs.Clear();
                insertInfo.Content = "已选择" + selectImgs.Count + "张图";
                changeInsertBtn();
            }
            catch (Exception ex)
            {
                GlobalConst.SAGER_REC_LOG("Pt_selectClick Error: " + ex.ToString(), GlobalConst.DebugLevelType.Release_Debug);
            }
        }

        /// <summary>
        /// Last text that armed the debounce timer; an empty value means no filter is active.
        /// </summary>
        string changeText = "";

        /// <summary>
        /// An emptied box re-renders the checked tab at once without a filter. Any other change
        /// restarts a one-shot 1000 ms timer. Example: typing "a" and then "b" within a second
        /// disposes the first timer, so only one filter, for "ab", runs.
        /// </summary>
        private void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!changeText.Equals("") && searchBox.Text.Trim().Length == 0)
            {
                changeText = "";
                wrapPanel.Children.Clear();
                foreach (PictureTab pt in stackPanelTab.Children)
                {
                    if (pt.getChecked())
                    {
                        wrapPanelUpdate(pt.getFilePath(), "");
                        break;
                    }
                }
            }
            else
            {
                if (!changeText.Trim().Equals(searchBox.Text.Trim()))
                {
                    changeText = searchBox.Text;
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                    // A period of Infinite makes the timer fire once after the one-second due
                    // time.
                    timer = new System.Threading.Timer(Thread_Timer_Method, null, 1000, System.Threading.Timeout.Infinite);
                }
            }
        }
        System.Threading.Timer timer;
        /// <summary>
        /// Runs on a thread-pool thread and disposes its own timer, then marshals to the UI thread
        /// because wrapPanelUpdate touches controls; it filters with the box text as it reads at
        /// firing time.
        /// </summary>
        private void Thread_Timer_Method(object o)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                foreach (PictureTab pt in stackPanelTab.Children)
                {
                    if (pt.getChecked())
                    {
                        wrapPanelUpdate(pt.getFilePath(), searchBox.Text.Trim());
                        break;
                    }
                }
            }));
        }
        /// <summary>
        /// Reverses selectAdd for one tile: the counter, the icon, the path list, the label and the
        /// button state.
        /// </summary>
        private void selectRemove(ControlSingleImage ic,string imgPath)
        {
            curSelectCount--;
            ic.imageSelect.Source = new BitmapImage(new Uri("img/1080P/ic_picture_no_select_48x48.png", UriKind.Relative));
            ic.IsSelect = false;
            selectImgs.Remove(imgPath);
            insertInfo.Content = "已选择" + selectImgs.Count + "张图";
            changeInsertBtn();
        }
        /// <summary>
        /// Resets the icons only on tiles currently in the panel, but always empties both the
        /// counter and the path list.
        /// </summary>
        public void clearSelect()
        {
            foreach (ControlSingleImage cs in wrapPanel.Children)
            {
                if (cs.IsSelect)
                {
                    cs.imageSelect.Source = new BitmapImage(new Uri("img/1080P/ic_picture_no_select_48x48.png", UriKind.Relative));
                    cs.IsSelect = false;
                }
            }
            curSelectCount = 0;
            selectImgs.Clear();
            insertInfo.Content = "已选择" + selectImgs.Count + "张图";
            changeInsertBtn();
            insertSurBt.IsEnabled = false;
        }
        /// <summary>
        /// The insert button is enabled only while at least one image is selected; otherwise it is
        /// dimmed to 0.8 opacity.
        /// </summary>
        private void changeInsertBtn()
        {
            if (curSelectCount <= 0)
            {
                insertSurBt.IsEnabled = false;
                insertButton.Opacity = 0.8;
                insertLabel.Opacity = 0.8;
            }
            else
            {
                insertSurBt.IsEnabled = true;
                insertButton.Opacity = 1;
                insertLabel.Opacity = 1;
            }
        }
        /// <summary>
        /// Refuses when imgCount + curSelectCount would exceed ten. Example: with imgCount 7 and 3
        /// already selected, the sum is 10 and the image is refused; with 2 selected, it is
        /// accepted and the count becomes 3.
        /// </summary>
        private void selectAdd(ControlSingleImage ic, string imgPath)
        {
            // Moves focus to the insert button when a tile is tapped.
            insertButton.Focus();
            if (imgCount >= 10 || imgCount + curSelectCount >= 10)
            {
                ToastXaml.MyNotification.getInstence().showMessage("每页白板最多只能插入10张图片",false,false);
            }
            else
            {
                curSelectCount++;
                ic.imageSelect.Source = new BitmapImage(new Uri("img/1080P/ic_picture_select_48x48.png", UriKind.Relative));
                ic.IsSelect = true;
                selectImgs.Add(imgPath);
                insertInfo.Content = "已选择" + selectImgs.Count + "张图";
                changeInsertBtn();
            }
        }
        /// <summary>
        /// A double tap inserts only that image and closes the window; it checks imgCount alone,
        /// ignoring any current selection.
        /// </summary>
        private void insertOneImg(ControlSingleImage ic, string imgPath)
        {
            if (imgCount >= 10)
            {
                ToastXaml.MyNotification.getInstence().showMessage("每页白板最多只能插入10张图片", false, false);
            }
            else
            {
                List<string> imgPaths = new List<string>();
                imgPaths.Add(imgPath);
                insertImage(imgPaths);
                CloseWindow();
            }
        }
        /// <summary>
        /// The event receives selectImgs itself, and CloseWindow clears that same list through
        /// clearSelect right afterwards, so a subscriber that keeps the paths must copy them during
        /// the call.
        /// </summary>
        private void insert(object sender, RoutedEventArgs e)
        {
            insertImage(selectImgs);
            CloseWindow();
            e.Handled = true;
        }

        /// <summary>
        /// Both arrival and removal rebuild all tabs. handled is left untouched and zero is
        /// returned, so the message still reaches other handlers.
        /// </summary>
        private IntPtr DeveiceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        initDevice();
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        initDevice();
                        break;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// At the bottom, and not at offset 0 (which also equals ScrollableHeight when nothing
        /// scrolls), it appends the next page. Example: with 75 files, page 2 appends items 30 to
        /// 59, page 3 appends 60 to 74, and then 90 is not below 75 so paging stops.
        /// </summary>
        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (scrList.ScrollableHeight == scrList.VerticalOffset && scrList.VerticalOffset != 0)
            {
                if (page * PAGE_SIZE < currentAllFile.Count)
                {
                    page++;
                    List<FileInfo> tempList = new List<FileInfo>();
                    if (currentAllFile.Count >= PAGE_SIZE * page)
                    {
                        for (int i = PAGE_SIZE * (page - 1); i < PAGE_SIZE * page; i++)
                        {
                            tempList.Add(currentAllFile[i]);
                        }
                    }
                    else
                    {
                        for (int i = PAGE_SIZE * (page - 1); i < currentAllFile.Count; i++)
                        {
                            tempList.Add(currentAllFile[i]);
                        }
                    }
                    addWrapPanel(tempList);
                }
            }
        }

        /// <summary>
        /// Closes any scan window and clears the selection right away, then calls Close after a 200
        /// ms DispatcherTimer; it does nothing once _instance is null.
        /// </summary>
        private void CloseWindow()
        {
            if (_instance != null)
            {
                if (stf != null)
                {
                    stf.closeWindow();
                    stf = null;
                }
                clearSelect();
                DispatcherTimer timer = new DispatcherTimer();//创建计时器  
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);//任务间隔时间  
                timer.Tick += delegate//匿名函数定义每到时间点执行的任务   
                {
                    timer.Stop();//关闭计时器  
                    timer = null;
                    Close();
                };
                timer.Start();//启动计时器 
            }
        }

        /// <summary>
        /// Releasing the shared reference lets GetInstance create a fresh window next time.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_instance != null)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// A touch release on the grid closes the window unless the preceding PreviewTouchUp
        /// flagged a five-finger gesture; the flag is cleared after one use.
        /// </summary>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            if (!isFiveFingerOper)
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
            figurecount++;
        }

        /// <summary>
        /// A single tap counts 1, so 1 % 5 is non-zero and the TouchUp that follows closes the
        /// window. With five fingers down, the first lift sees 5. The count is then 0, so each
        /// later lift also gives true, and none of those lifts closes the window.
        /// </summary>
        private void Grid_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (figurecount % 5 == 0)
            {
                isFiveFingerOper = true;//当五个以上触点触碰的时候，启用上一层的五指操作
            }
            else
            {
                isFiveFingerOper = false;
            }
            figurecount = 0;
        }
        /// <summary>
        /// Returns name unchanged if no tab has it, otherwise name plus the first free "(n)".
        /// Example: with tabs "U盘" and "U盘(1)", num 0 and then 1 both match, so the result is
        /// "U盘(2)". Every child is cast to PictureTab.
        /// </summary>
        public string setUsbName(string name,int num)
        {
            bool isSame = false;
            for (int i = 0; i < stackPanelTab.Children.Count; i++)
            {
                if (num == 0)
                {
                    if (name.Equals(((PictureTab)stackPanelTab.Children[i]).getName()))
                    {
                        isSame = true;
                    }
                }
                else
                {
                    if ((name+"(" +num+")").Equals(((PictureTab)stackPanelTab.Children[i]).getName()))
                    {
                        isSame = true;
                    }
                }
            }
            if (isSame)
            {
                num++;
                return setUsbName(name, num);
            }
            else
            {
                if (num == 0)
                {
                    return name;
                }
                else
                {
                    return name + "(" + num + ")";
                }
            }
        }

        /// <summary>
        /// Marking the event handled stops it from routing further up the element tree after the
        /// window begins closing.
        /// </summary>
        private void close_MouseDown(object sender, TouchEventArgs e)
        {
            CloseWindow();
            e.Handled = true;
        }
    }
}
