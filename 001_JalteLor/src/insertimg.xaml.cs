/*
 * Shows a single image-picker window that lists picture files from a local folder and from ready
 * fixed or removable drives other than C:\ and D:\, and passes the chosen paths to subscribers of
 * insertImage. Each drive tab's path is a key in dic. A null value there starts a scan through
 * SearchTypeFile, and its allFinish callback caches the result and calls wrapPanelUpdate again,
 * which filters by keyword and shows the first 30 thumbnails; scrolling to the bottom appends the
 * next 30. selectAdd refuses any pick that would bring imgCount (set through GetInstance) plus the
 * current selection above 10. Search input is debounced by a one-second timer, and device arrival
 * or removal rebuilds the tabs. CloseWindow clears the selection and closes after 200 ms, and
 * Window_Closed clears _instance so the next GetInstance builds a new window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace JalteLor
{
    /// <summary>
    /// insertimg.xaml 的交互逻辑
    /// </summary>
    public partial class InsertImg : Window
    {
        /// <summary>
        /// Message id and the two wParam event codes that DeveiceChanged compares against to detect
        /// a device being added or fully removed.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// The shared window handed out by GetInstance; Window_Closed sets it back to null so a
        /// later call creates a fresh window.
        /// </summary>
        public static InsertImg _instance = null;
        /// <summary>
        /// Number of images already on the target whiteboard page. It is overwritten on every
        /// GetInstance call and added to curSelectCount when checking the limit of 10.
        /// </summary>
        private static int imgCount;
        private string[] imgType = { ".png", ".jpg", ".jpeg", ".bmp" };//图片类型
        List<string> selectImgs = new List<string>();//已经选择的图片
        /// <summary>
        /// Files of the current tab after keyword filtering. A scan fills it in place through
        /// stf.getFiles, wrapPanelUpdate replaces it with a new list, and paging reads slices from
        /// it.
        /// </summary>
        public static List<FileInfo> currentAllFile = new List<FileInfo>();//当前文件夹下面的全部图片
        /// <summary>
        /// Kept in step with selectImgs by selectAdd and selectRemove; changeInsertBtn decides the
        /// button state from it.
        /// </summary>
        private int curSelectCount;//当前已经选择图片数量         
        private int figurecount = 0;//屏幕上的五指样计数器
        private bool isFiveFingerOper = false;//是否正在进行五指操作        
        /// <summary>
        /// page is 1-based and counts how many PAGE_SIZE slices of currentAllFile are on screen;
        /// every refresh resets it to 1.
        /// </summary>
        private int PAGE_SIZE = 30;
        private int page = 1;
        /// <summary>
        /// Maps a folder path (the local folder or a drive root such as "E:\") to its cached file
        /// list. A null value means the folder has not been scanned yet. wrapPanelUpdate indexes it
        /// directly, so the key must already exist, and initDevice adds it.
        /// </summary>
        private Dictionary<string, List<FileInfo>> dic = new Dictionary<string, List<FileInfo>>();
        /// <summary>
        /// Backing delegate for the insertImage event; insertOneImg and insert invoke it directly
        /// with the chosen paths.
        /// </summary>
        private insertImg cm;
        /// <summary>
        /// Last search text acted on. search_TextChanged compares against it so events that leave
        /// the trimmed text unchanged do nothing.
        /// </summary>
        private new String changeText = "";
        /// <summary>
        /// Scan progress window used when a folder has no cached list. Its allFinish is handled by
        /// Stf_allFinish, and CloseWindow closes it.
        /// </summary>
        private JalteLor.ToastXaml.SearchTypeFile stf = null;
        /// <summary>
        /// Keyword in effect when a scan started. Stf_allFinish reapplies it once the scan result
        /// is cached.
        /// </summary>
        private string scanKeyWord = "";
        /// <summary>
        /// One-shot search debounce timer. It is disposed and recreated on each text change, so
        /// only a change followed by one second of quiet triggers a search.
        /// </summary>
        private System.Threading.Timer timer=null;


        /// <summary>
        /// Receives the full paths of the images to insert.
        /// </summary>
        public delegate void insertImg(List<string> imgPath);


        /// <summary>
        /// Custom accessors that update cm without a lock: read cm, build the combined or reduced
        /// delegate, and store it only if cm still holds the value that was read.
        /// </summary>
        public event insertImg insertImage
        {
            add
            {
                insertImg handler = cm;
                insertImg handler2;
                do
                {
                    handler2 = handler;

                    insertImg handler3 = (insertImg)Delegate.Combine(handler2, value);
                    // CompareExchange returns the value cm had before the call. If another thread
                    // changed cm in between, that value differs from handler2 and the loop retries
                    // with it.
                    handler = System.Threading.Interlocked.CompareExchange(ref cm, handler3, handler2);
                } while (handler != handler2);
            }
            remove
            {
                insertImg handler = cm;
                insertImg handler2;
                do
                {
                    handler2 = handler;

                    // Same retry pattern as add, using Delegate.Remove to take the handler out.
                    insertImg handler3 = (insertImg)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref cm, handler3, handler2);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Creates and shows the window on the first call only, but updates imgCount on every call.
        /// For example, count 7 leaves room for at most 3 more images.
        /// </summary>
        public static InsertImg GetInstance(int count)
        {
            if (null == _instance)
            {
                _instance = new InsertImg();
            }
            imgCount = count;
            return _instance;
        }

        /// <summary>
        /// The message hook needs the window's HwndSource, which exists only once the window is
        /// loaded, so device watching starts here before the tabs are built.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null) source.AddHook(DeveiceChanged);
            initDevice();
        }
        /// <summary>
        /// True while a window exists, meaning GetInstance has created one that Window_Closed has
        /// not yet cleared.
        /// </summary>
        public static bool Exist()
        {
            if (null == _instance)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Show runs inside the constructor, so creating the window through GetInstance also
        /// displays it.
        /// </summary>
        public InsertImg()
        {
            InitializeComponent();
            this.Show();
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. It finds the tab named "本地图片" created
        /// by initDevice and selects it as a click would, which reloads that folder and resets the
        /// selection.
        /// </summary>
        public void ManualCallLocalTab()
        {
         
            this.Dispatcher.Invoke((Action)(() =>
                {
                    if (stackPanelTab.Children.Count>0)
                    {
                                            
                        foreach (var obj in stackPanelTab.Children)
                        {
                            if (obj is PictureTab)
                            {
                                PictureTab pt = obj as PictureTab;
                                if (pt.getName().Equals("本地图片"))
                                {
                                    this.Pt_selectClick(null, pt);
                                    break;
                                }
                            }
                        }
                    }
                }));
        }

        /// <summary>
        /// 初始化设备（获取盘符）
        /// </summary>
        private void initDevice()
        {
            // Tabs are rebuilt from scratch while dic is kept, so folders already scanned keep
            // their cached lists across device changes.
            stackPanelTab.Children.Clear();

            DriveInfo[] DriveInfos = DriveInfo.GetDrives();
            // The local folder is created if it is missing so the first tab always points at an
            // existing path.
            if (!System.IO.Directory.Exists(Common.GlobalConst.localPath))
            {
                System.IO.Directory.CreateDirectory(Common.GlobalConst.localPath);
            }
            
                // The local-folder tab is always added first and checked. The code below relies on
                // it being Children[0].
                PictureTab pt = new PictureTab();
                pt.selectClick += new PictureTab.DRIVERSELECT(Pt_selectClick);
                pt.setName("本地图片");
                pt.setChecked(true);
                pt.setFilePath(Common.GlobalConst.localPath);
                stackPanelTab.Children.Add(pt);
            // Dictionary.Add throws on a duplicate key, so the path is added with a null value
            // only when it is absent. The null marks the folder as not yet scanned.
            bool isContains = false;
            foreach (string key in dic.Keys)
            {
                if (key.Equals(Common.GlobalConst.localPath))
                {
                    isContains = true;
                }
            }
            if (!isContains)
            {
                dic.Add(Common.GlobalConst.localPath, null);
            }
            // Shows the local folder at once. On the first run its entry is null, so this starts a
            // scan.
            this.Pt_selectClick(null,pt);
            bool isAdd = false;
                foreach (DriveInfo dri in DriveInfos)
            {
                    // Only drives that are ready and are fixed or removable get a tab, and C:\ and
                    // D:\ are left out.
                    if (dri.IsReady && (dri.DriveType == DriveType.Fixed || dri.DriveType == DriveType.Removable))
                    {
                        if (!dri.Name.Trim().Equals("C:\\") && !dri.Name.Trim().Equals("D:\\"))
                        {
                            PictureTab pt01 = new PictureTab();
                            pt01.selectClick += new PictureTab.DRIVERSELECT(Pt_selectClick);
                            // The tab shows the volume label when one is set. Otherwise it gets a
                            // generic name made unique by setUsbName; for example, a second
                            // unlabeled USB drive becomes "U盘(1)".
                            if (dri.DriveType == DriveType.Fixed)
                            {
                                if (dri.VolumeLabel.Trim().Length == 0)
                                {
                                    pt01.setName(setUsbName("移动硬盘", 0));
                                }
                                else
                                {
                                    pt01.setName(dri.VolumeLabel);
                                }
                            }
                            else
                            {
                                if (dri.VolumeLabel.Trim().Length == 0)
                                {
                                    pt01.setName(setUsbName("U盘", 0));
                                }
                                else
                                {
                                    pt01.setName(dri.VolumeLabel);
                                }
                            }
                            pt01.setChecked(false);
                            // The drive root string, such as "E:\", is both the tab's path and its
                            // dic key.
                            pt01.setFilePath(dri.RootDirectory.Name);
                            stackPanelTab.Children.Add(pt01);
                            bool isContains01 = false;
                            foreach (string key in dic.Keys)
                            {
                                if (key.Equals(dri.RootDirectory.Name))
                                {
                                    isContains01 = true;
                                }
                            }
                            if (!isContains01)
                            {
                                dic.Add(dri.RootDirectory.Name, null);
                            }
                            isAdd = true;
                        }
                    }
                }
                // Once any drive tab has been added, the first tab (the local folder) is displayed
                // again.
                if (isAdd)
                {
                   
                    wrapPanelUpdate(((PictureTab)stackPanelTab.Children[0]).getFilePath(), "");
                }
        }

        /// <summary>
        /// 刷新图片
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="keyWord">文件关键字</param>
        private void wrapPanelUpdate(string filePath, string keyWord)
        {
            // Takes one of two paths. If the folder has a cached list, it filters it and shows the
            // first page; if not, it starts a scan whose completion calls back into this method.
            wrapPanel.Children.Clear();
            if (dic[filePath] != null)
            {
                // A blank keyword shows every file. Otherwise the match is a case-sensitive
                // substring test on the file name.
                if (keyWord.Trim().Length != 0)
                {
                    List<FileInfo> arrayList01 = new List<FileInfo>();
                    foreach (FileInfo file in dic[filePath])
                    {
                        if (file.Name.Contains(keyWord))
                        {
                            arrayList01.Add(file);
                        }
                    }
                    // Filtering builds a new list, so dic's cached list is never changed by a
                    // search.
                    currentAllFile = new List<FileInfo>(arrayList01);
                }
                else
                {
                    currentAllFile = new List<FileInfo>(dic[filePath]);
                }

                page = 1;
                //搜索结果大于等于PAGE_SIZE的区域
                List<FileInfo> arrayList = new List<FileInfo>();
                // The first page holds min(PAGE_SIZE, count) files. For example, 45 matches show
                // 30 now, and the other 15 wait for scrolling.
                if (currentAllFile.Count >= PAGE_SIZE)
                {
                    for (int i = 0; i < PAGE_SIZE; i++)
                    {
                        arrayList.Add(currentAllFile[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < currentAllFile.Count; i++)
                    {
                        arrayList.Add(currentAllFile[i]);
                    }
                }
                foreach (FileInfo file in arrayList)
                {
                    ImgControl ic = new ImgControl();
                    ic.Name = file.Name;
                    ic.imgLabel.Text = file.Name;
                    ic.FilePath = file.FullName;
                    ic.imageAddClick += new ImgControl.addImg(selectAdd);
                    ic.imageRemoveClick += new ImgControl.removeImg(selectRemove);
                    ic.imageDoubleClick += new ImgControl.insertImg(insertOneImg);
                    // Only files whose lower-cased extension is in imgType get a control added, so
                    // ".JPG" is accepted. Other files still count in currentAllFile but are never
                    // shown.
                    string suffix = file.Extension.ToString().ToLower();
                    if (imgType.Contains(suffix))
                    {
                        try
                        {
                            var image = new System.Windows.Media.Imaging.BitmapImage();
                            image.BeginInit();
                            //读写时文件独占 
                            var imageInChar = File.ReadAllBytes(ic.FilePath);
                            System.IO.Stream stream = new MemoryStream(imageInChar);

                            image.StreamSource = stream;
                            image.DecodePixelWidth = 100;
                            image.EndInit();

                            // Freeze makes the bitmap usable from any thread so it can be handed
                            // to the Dispatcher.Invoke below.
                            image.Freeze();
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                ic.Bmp = image;
                                ic.image.Source = image;
                                wrapPanel.Children.Add(ic);
                            }));
                        }
                        catch
                        {
                            // A file that cannot be read or decoded is skipped, and no control is
                            // added for it.
                            continue;
                        }
                    }
                }
            }
            else
            {
                // Shows the scan window, empties currentAllFile and passes it to getFiles to be
                // filled. The keyword is saved in scanKeyWord because the scan itself is started
                // with an empty filter.
                stf = JalteLor.ToastXaml.SearchTypeFile.GetInstance();
                stf.allFinish+=new JalteLor.ToastXaml.SearchTypeFile.ALLFINISH(Stf_allFinish);
                stf.Show();
                currentAllFile.Clear();
                scanKeyWord = keyWord;
                stf.getFiles(currentAllFile, filePath, imgType, "");
            }
        }

        /// <summary>
        /// Waits one second on a UI-thread DispatcherTimer. If the scan found files, it caches
        /// currentAllFile under dir and calls wrapPanelUpdate, which now takes the cached branch;
        /// otherwise it shows an empty-result notice and dir stays null, so the next visit scans
        /// again.
        /// </summary>
        private void Stf_allFinish(string dir)
        {
            if (null != stf)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);

                timer.Tick += delegate(object s, EventArgs e1)
                {
                    // The timer is disabled on its first tick so the body runs once.
                    timer.IsEnabled = false;
                    if (currentAllFile.Count != 0)
                    {
                        page = 1;
                        //把当前keyWord下面的所有文件都放进一个数组，然后遍历，把荀彧30张的第一块放入wrapper
                        List<FileInfo> arrayList = new List<FileInfo>();
                        if (currentAllFile.Count >= PAGE_SIZE)
                        {
                            for (int i = 0; i < PAGE_SIZE; i++)
                            {
                                arrayList.Add(currentAllFile[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < currentAllFile.Count; i++)
                            {
                                arrayList.Add(currentAllFile[i]);
                            }
                        }
                        // The scanned list becomes the cache entry. wrapPanelUpdate then points
                        // currentAllFile at a new list, so later filtering leaves this entry
                        // untouched.
                        dic[dir] = currentAllFile;
                        wrapPanelUpdate(dir, scanKeyWord);
                    }
                    else
                    {
                        ToastXaml.MyNotification.getInstence().showMessage("搜索结果为空", this);
                    }
                    if (null != stf)
                    {
                        stf.closeWindow();
                    }
                };
                timer.IsEnabled = true;
            }
        }

        /// <summary>
        /// 添加图片到窗口
        /// </summary>
        /// <param name="listFiles"></param>
        private void addWrapPanel(List<FileInfo> listFiles)
        {
            // Builds thumbnails the same way as wrapPanelUpdate but appends to the panel without
            // clearing it; scrolling uses it to add later pages.
            foreach (FileInfo file in listFiles)
            {
                ImgControl ic = new ImgControl();
                ic.Name = file.Name;
                ic.imgLabel.Text = file.Name;
                ic.FilePath = file.FullName;
                ic.imageAddClick += new ImgControl.addImg(selectAdd);
                ic.imageRemoveClick += new ImgControl.removeImg(selectRemove);
                ic.imageDoubleClick += new ImgControl.insertImg(insertOneImg);
                string suffix = file.Extension.ToString().ToLower();
                if (imgType.Contains(suffix))
                {
                    try
                    {
                        var image = new System.Windows.Media.Imaging.BitmapImage();
                        image.BeginInit();
                        //读写时文件独占 
                        var imageInChar = File.ReadAllBytes(ic.FilePath);
                        System.IO.Stream stream = new MemoryStream(imageInChar);
                        image.StreamSource = stream;
                        image.DecodePixelWidth = 100;
                        image.EndInit();
                        image.Freeze();
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            ic.Bmp = image;
                            ic.image.Source = image;
                            wrapPanel.Children.Add(ic);
                        }));

                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a tab click. It clears the search box and scrolls to the top, checks only the
        /// clicked tab, reloads its folder and resets the selection, so selections never carry
        /// across tabs. Any exception is logged instead of being thrown.
        /// </summary>
        private void Pt_selectClick(object sender, PictureTab d)
        {
            try
            {
                searchBox.Clear();
                scrList.ScrollToTop();
                foreach (PictureTab p in stackPanelTab.Children)
                {
                    p.setChecked(false);
                }
                d.setChecked(true);
                wrapPanelUpdate(d.getFilePath(), "");
                curSelectCount = 0;
                selectImgs.Clear();
                insertInfo.Content = "已选择" + selectImgs.Count + "张图";
                changeInsertBtn();
            }
            catch (Exception e)
            {
                Common.GlobalConst.SAGER_REC_LOG("Pt_selectClick Error: " + e.ToString(), Common.GlobalConst.DebugLevelType.Error);
            }

        }



        /// <summary>
        /// In the first case, the box was emptied after a search had been applied, so the checked
        /// tab is reloaded unfiltered at once. In the second case, the trimmed text changed, so the
        /// one-second timer is restarted. Typing "cat" quickly therefore gives one search for
        /// "cat", one second after the last key.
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
            else if (!changeText.Trim().Equals(searchBox.Text.Trim()))
            {
                changeText = searchBox.Text;
              
                if (null != timer)
                {
                    timer.Dispose();
                    timer = null;
                }
                // A due time of 1000 ms with an infinite period makes the timer fire exactly once.
                timer = new System.Threading.Timer(Thread_Timer_Method, null, 1000, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It disposes the timer, then moves to the UI thread because
        /// searchBox and the panel can only be used there.
        /// </summary>
        private void Thread_Timer_Method(object o)
        {
            if (null != timer)
            {
                timer.Dispose();
                timer = null;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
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
        /// Reverses selectAdd: it lowers the count, restores the unselected icon, removes the path,
        /// and refreshes the label and button.
        /// </summary>
        private void selectRemove(ImgControl ic, string imgPath)
        {
            curSelectCount--;
            ic.imageSelect.Source = ImageConvert.BitmapToBitmapImage(JalteLor.Properties.Resources.ic_picture_no_select_48x48);
            selectImgs.Remove(imgPath);
            insertInfo.Content = "已选择" + selectImgs.Count + "张图";
            changeInsertBtn();
        }

        /// <summary>
        /// Restores the unselected icon on selected controls still in the panel, then zeroes the
        /// count and list and disables the insert button.
        /// </summary>
        public void clearSelect()
        {
            foreach (var obj in wrapPanel.Children)
            {
                ImgControl ic = obj as ImgControl;
                if (ic.IsSelect)
                {
                    ic.imageSelect.Source = ImageConvert.BitmapToBitmapImage(JalteLor.Properties.Resources.ic_picture_no_select_48x48);
                    ic.IsSelect = false;
                }
            }
            curSelectCount = 0;
            selectImgs.Clear();
            insertInfo.Content = "已选择" + selectImgs.Count + "张图";
            changeInsertBtn();
            this.insertSurBt.IsEnabled = false;
        }

        /// <summary>
        /// 更改按钮状态
        /// </summary>
        private void changeInsertBtn()
        {
            // The insert button is enabled at full opacity only with at least one selection;
            // otherwise it is disabled and dimmed to 0.3.
            if (curSelectCount <= 0)
            {
                this.insertSurBt.IsEnabled = false;
                insertButton.Opacity = 0.3;
                insertLabel.Opacity = 0.3;
            }
            else
            {
                this.insertSurBt.IsEnabled = true;
                insertButton.Opacity = 1;
                insertLabel.Opacity = 1;
            }
        }

        /// <summary>
        /// The first check refuses at once when the page already holds 10 images. Otherwise the
        /// count is raised tentatively and rolled back if the total would pass 10. For example,
        /// with imgCount 8 and 2 selected, the count becomes 3, and 8+3=11 is over 10, so the
        /// message shows and the count returns to 2.
        /// </summary>
        private void selectAdd(ImgControl ic, string imgPath)
        {
            if (imgCount >= 10)
            {
                ToastXaml.MyNotification.getInstence().showMessage("每页白板最多只能插入10张图片", false, this);
                return;
            }
            curSelectCount++;
            if (imgCount + curSelectCount > 10)
            {
                ToastXaml.MyNotification.getInstence().showMessage("每页白板最多只能插入10张图片", false, this);
                curSelectCount--;
            }
            else
            {
                ic.imageSelect.Source = ImageConvert.BitmapToBitmapImage(JalteLor.Properties.Resources.ic_picture_select_48x48);
                selectImgs.Add(imgPath);
                insertInfo.Content = "已选择" + selectImgs.Count + "张图";
            }
            changeInsertBtn();
        }

        /// <summary>
        /// A double-click inserts that one image right away, without using the selection, as long
        /// as the page holds fewer than 10 images.
        /// </summary>
        private void insertOneImg(ImgControl ic, string imgPath)
        {
            if (imgCount >= 10)
            {
                ToastXaml.MyNotification.getInstence().showMessage("每页白板最多只能插入10张图片", false, this);
            }
            else
            {
                List<string> img = new List<string>();
                img.Add(imgPath);
                cm(img);
                CloseWindow();
            }
        }

        /// <summary>
        /// 插入选中的图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void insert(object sender, RoutedEventArgs e)
        {
            // Subscribers receive selectImgs itself. CloseWindow then calls clearSelect, which
            // empties that same list, so a subscriber must read or copy the paths during the call.
            cm(selectImgs);
            CloseWindow();
            e.Handled = true;
        }

        /// <summary>
        /// 检测U盘插入时，重载页面
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr DeveiceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                switch ((int)wParam)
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

        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The check VerticalOffset != 0 keeps the handler from firing when the content is too
            // short to scroll, where both values are 0.
            if (scrList.ScrollableHeight == scrList.VerticalOffset && scrList.VerticalOffset != 0)
            {
                // Appends the next slice [PAGE_SIZE*(page-1), min(PAGE_SIZE*page, count)). For
                // example, with 75 files, page 2 adds indices 30–59 and page 3 adds 60–74.
                if (page * PAGE_SIZE < currentAllFile.Count)
                {
                    page++;
                    List<FileInfo> arrayList01 = new List<FileInfo>();
                    if (currentAllFile.Count >= PAGE_SIZE * page)
                    {
                        for (int i = PAGE_SIZE * (page - 1); i < PAGE_SIZE * page; i++)
                        {
                            arrayList01.Add(currentAllFile[i]);
                        }
                    }
                    else
                    {
                        for (int i = PAGE_SIZE * (page - 1); i < currentAllFile.Count; i++)
                        {
                            arrayList01.Add(currentAllFile[i]);
                        }
                    }
                    addWrapPanel(arrayList01);
                }
            }

        }

        /// <summary>
        /// Runs only while the window exists. It closes the scan window, clears the selection, then
        /// closes the window after a 200 ms DispatcherTimer tick.
        /// </summary>
        private void CloseWindow()
        {
            if (null != _instance)
            {
                if (null != stf)
                {
                    stf.closeWindow();
                    stf = null;
                }
                this.clearSelect();
                DispatcherTimer timer;
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += delegate(object s, EventArgs e1)
                {
                    timer.Stop();
                    timer = null;
                    this.Close();
                };
                timer.Start();
            }
        }

        private void close_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseWindow();
            e.Handled = true;
        }

        /// <summary>
        /// Clearing the shared reference makes Exist return false and lets GetInstance create a new
        /// window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (null != _instance)
            {
                _instance = null;
            }
        }

        //五指手势结束操作
        private void Grid_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // A touch release closes the window unless Grid_PreviewTouchUp marked it as ending a
            // five-finger gesture. In that case the flag is only reset.
            if (!isFiveFingerOper)
            {
                CloseWindow();
            }
            else
            {
                isFiveFingerOper = false;
            }
        }

        //记录触摸点数量
        private void Grid_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Counts touch-downs since the last PreviewTouchUp reset.
            this.figurecount++;

        }

        private void Grid_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Any multiple of five counts as a five-finger gesture, and so does 0. After five
            // fingers touch, the first release sees 5 and resets to 0, and each later release sees
            // 0, so it also sets the flag.
            if (figurecount % 5 == 0)    //当 手指数为5的倍时，则是五指手势操作
            {
                isFiveFingerOper = true;  //  是五指操作
            }
            else
            {
                isFiveFingerOper = false;
            }
            figurecount = 0;   // 五指手势计数器清0
        }

        /// <summary>
        /// U盘取名
        /// </summary>
        /// <param name="name"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public string setUsbName(string name, int num)
        {
            bool isContains = false;
            for (int i = 0; i < stackPanelTab.Children.Count; i++)
            {
                if (num == 0)
                {
                    if (name.Equals(((PictureTab)stackPanelTab.Children[i]).getName()))
                    {
                        isContains = true;
                    }
                }
                else
                {
                    if ((name + "(" + num + ")").Equals(((PictureTab)stackPanelTab.Children[i]).getName()))
                    {
                        isContains = true;
                    }
                }
            }
            if (isContains)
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

    }

}
