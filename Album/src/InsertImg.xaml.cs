/*
 * A singleton WPF window that lets the user browse a device folder and pick images, videos or
 * folders to import. GetInstance stores the device path, layout type and target folder in static
 * fields, and Window_Loaded lists that folder into wrapPanel through LoadDevice. Tapping tiles
 * runs selectAdd and selectRemove, which keep selectImgs, the counter and the insert button in
 * step. The insert button checks free space, starts a spinning loader and runs the import on a
 * worker thread that raises insertImage. onResult then closes the window on the UI thread, and the
 * Closed handler tells MainWindow which destination paths were imported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Media.Animation;
using Microsoft.Surface.Presentation.Controls;
using Album.util;
using System.Windows.Threading;
using WPFMediaKit.DirectShow.Controls;
using Album.customXaml;
using Album.customEnum;
using Microsoft.Surface.Presentation;

namespace Album
{
    /// <summary>
    /// InsertImg.xaml 的交互逻辑
    /// </summary>
    public partial class InsertImg : Window
    {
        #region 内部方法
        #region insertImg Event
        /// <summary>
        /// Raised from the import worker thread with the selected paths and the destination folder.
        /// ImportFile invokes it directly, so a subscriber must be attached before an import
        /// starts.
        /// </summary>
        public delegate void insertImg(List<String> imgPath,String aimPath);
        public event insertImg insertImage;
        #endregion
        #region singleton
        /// <summary>
        /// Window_Closed sets this back to null, so the next GetInstance after a close builds a new
        /// window.
        /// </summary>
        public static InsertImg _instance = null;
        public static Album.customEnum.LayoutType layoutType = Album.customEnum.LayoutType.ALBUM_WATERFALL;
        public static List<FileInfo> currentAllFile = new List<FileInfo>();
        private static String selectPath = "";
        /// <summary>
        /// The three static settings are overwritten on every call, including when an existing
        /// instance is returned; only the first call creates the window.
        /// </summary>
        public static InsertImg GetInstance(String device, LayoutType currType, String selectFolder)
        {
            devicePath = device;
            layoutType = currType;
            selectPath = selectFolder;
            if (_instance == null)
            {
                _instance = new InsertImg();
            }
            return _instance;
        }
        #endregion

        #region parent
        /// <summary>
        /// The flag is reset so that closing without a completed import makes no refresh call to
        /// MainWindow.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            refrashFlg = false;
            LoadDevice(devicePath);
        }
        
        public static Boolean Exist()
        {
            if (_instance == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region variable
        /// <summary>
        /// PAGE_SIZE and page drive scrList_ScrollChanged: page 1 covers items 0–29, page 2 covers
        /// items 30–59, and so on.
        /// </summary>
        private int PAGE_SIZE = 30;
        private int page = 1;
        /// <summary>
        /// Raised by selectAdd and lowered by selectRemove; the insert button is enabled only while
        /// this is above zero.
        /// </summary>
        private int curSelectCount;
        private static String devicePath;
        private String curPath;
        /// <summary>
        /// Set true only after ImportFile returns without throwing; InsertImg_Closed reads it to
        /// decide whether MainWindow is notified.
        /// </summary>
        private Boolean refrashFlg = false;
        private Storyboard storyboard;
        private customXaml.SearchTypeFile stf;
        /// <summary>
        /// Destination paths built by ImportFile: the media list is used in media layouts, the
        /// album list in every other layout.
        /// </summary>
        private List<String> importMediaPaths = new List<string>();
        private List<String> importAlbumPaths = new List<string>();
        private Dictionary<String, List<FileInfo>> dic = new Dictionary<string, List<FileInfo>>();
        #endregion
        public InsertImg()
        {
            InitializeComponent();
            this.Closed += new EventHandler(InsertImg_Closed);

        }
        #region 窗口事件
        /// <summary>
        /// Runs after every close, including the one issued by onResult, so the lists ImportFile
        /// filled are already set. Media layouts pass the whole list of destination file paths in
        /// one call; other layouts notify MainWindow once per imported folder path.
        /// </summary>
        private void InsertImg_Closed(object sender, EventArgs e)
        {
            if (refrashFlg)
            {
                if (layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_HANGER
                    || layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_WATERFALL)
                {
                    MainWindow.GetInstance().fileImported(importMediaPaths);
                }
                else
                {
                    foreach (String selectPath in importAlbumPaths)
                    {
                        MainWindow.GetInstance().Nfd_newFileFinish(selectPath);
                    }
                }
            }
        }
        #endregion
        #region 加载
        #region 变量定义
        String[] imgType = { ".png", ".jpg", ".jpeg", ".bmp" };
        /// <summary>
        /// figurecount counts touch-downs between preview touch-ups. isFiveFingerOper records
        /// whether the last count was a multiple of five, and that suppresses the close in
        /// Grid_TouchUp.
        /// </summary>
        int figurecount = 0;
        bool isFiveFingerOper = false;

        #endregion
        #region 记录加载路径下的所有文件
        /// <summary>
        /// 记录archive
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        /// 
        private void LoadDevice(String srcPath)
        {
            // backBtn_Click climbs upward from this path.
            curPath = srcPath;
            setReturnBtn(srcPath);
            wrapPanel.Children.Clear();
            // Selection is reset on each navigation because the tiles that held it are being
            // discarded.
            clearSelect();
            // Returns both files and subfolders, and throws if srcPath is missing or unreadable.
            string[] fileArray = Directory.GetFileSystemEntries(srcPath);
            titleLab.Content = ((layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_HANGER ||
                    layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_WATERFALL)? "导入照片": "导入相册");
            foreach (string file in fileArray)
            {
                String filename = Path.GetFileName(file);
                // The extension is taken from the last dot and lowercased, so "IMG.JPG" gives
                // ".jpg". A name with no dot gives "" and matches no type list.
                string ext = filename.LastIndexOf(".") >= 0 ? filename.Substring(filename.LastIndexOf(".")).ToLower() : "";
                ImgControl ic = new ImgControl();
                ic.imgLabel.Visibility = Visibility.Visible;
                ic.imgLabel.Foreground = Brushes.Black;
                ic.imgLabel.Text = filename;//文件名显示
                ic.FilePath = file;
                ic.IsFolder = false;
                ic.imageAddClick += new ImgControl.addImg(selectAdd);
                ic.imageRemoveClick += new ImgControl.removeImg(selectRemove);
                // In media layouts a folder becomes navigable instead of selectable. In other
                // layouts it keeps its add and remove handlers, so a whole folder can be picked as
                // an album.
                if (Directory.Exists(file))
                {
                    ic.image.Source = new BitmapImage(new Uri("../drawable/file_detail_folder_icon.png", UriKind.Relative));
                    if (layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_HANGER ||
                        layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_WATERFALL)
                    {
                        // Removing a freshly created delegate works because delegate equality
                        // compares target and method, so the subscriptions added above are
                        // dropped.
                        ic.imageAddClick -= new ImgControl.addImg(selectAdd);
                        ic.imageRemoveClick -= new ImgControl.removeImg(selectRemove);
                        // A double tap reloads this same view with the folder's path, so browsing
                        // can go any depth.
                        ic.imageDoubleClick += new ImgControl.insertImg(LoadDevice);
                        ic.IsFolder = true;
                    }
                }
                else
                {
                    if (layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_HANGER ||
                    layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_WATERFALL)
                    {
                        //应显示精简图
                        if (GlobalConst.imgType.Contains(ext))
                        {
                            // The file is read fully into memory and decoded at 100 px width,
                            // which keeps thumbnails small. Freeze lets the bitmap be used off the
                            // thread that created it.
                            BitmapImage bmp = new BitmapImage();
                            try
                            {
                            bmp.BeginInit();
                            byte[] data = System.IO.File.ReadAllBytes(ic.FilePath);
                            System.IO.Stream stream = new System.IO.MemoryStream(data);
                            bmp.StreamSource = stream;
                            bmp.DecodePixelWidth = 100;
                            bmp.EndInit();
                            bmp.Freeze();
                            ic.Bmp = bmp;
                            ic.image.Source = bmp;
                            }
                            catch (Exception)
                            {
                                // An image that cannot be read or decoded is left out of the list
                                // rather than failing the whole load.
                                continue;
                            }
                        }
                        else if (GlobalConst.videoType.Contains(ext))
                        {
                            ic.image.Source = new BitmapImage(new Uri("../drawable/file_grid_video_icon.png", UriKind.Relative));
                        }
                        else//忽略
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Album layouts list folders only, and every plain file is skipped.
                        continue;
                    }
                }
                wrapPanel.Children.Add(ic);
            }
        }
        #endregion
        #region 设置返回属性
        private void setReturnBtn(String curPath)
        {
        }
        #endregion
        #region 显示文件
        private void addWrapPanel(List<FileInfo> listFiles)
        {
        }


        #endregion
        #endregion

        #region 操作相关
        #region 变量定义
        private List<String> selectImgs = new List<string>();
        #endregion
        #region 选中及释放选中事件
        /// <summary>
        /// Undoes selectAdd: it lowers the counter, clears the check mark and drops one matching
        /// entry from selectImgs.
        /// </summary>
        private void selectRemove(ImgControl ic, String imgPath)
        {
            curSelectCount--;
            ic.imageSelect.ClearValue(Image.SourceProperty);
            ic.IsSelect = false;
            selectImgs.Remove(imgPath);
            changeInsertBtn();
        }
        /// <summary>
        /// Resets only the selection state. The tiles are not touched because LoadDevice clears
        /// wrapPanel first.
        /// </summary>
        public void clearSelect()
        {
            curSelectCount = 0;
            selectImgs.Clear();
            changeInsertBtn();
            insertSurBt.IsEnabled = false;
        }
        private void changeInsertBtn()
        {
            if (curSelectCount > 0)
            {
                insertSurBt.IsEnabled = true;
            }
            else
            {
                insertSurBt.IsEnabled = false;
            }
        }
        /// <summary>
        /// Adds one entry per tap, so selectImgs order follows tap order and the import uses that
        /// order.
        /// </summary>
        private void selectAdd(ImgControl ic, String imgPath)
        {
            curSelectCount++;
            ic.imageSelect.Source = new BitmapImage(new Uri("../drawable/check_focused.png", UriKind.Relative));
            ic.IsSelect = true;
            selectImgs.Add(imgPath);
            changeInsertBtn();
        }
        #endregion

        #endregion
        #region 内部API
        #region 导入
        /// <summary>
        /// Media layouts check free space against the chosen folder, and other layouts against
        /// GlobalConst.DEFAULT_PATH. With enough space, the list is hidden behind the loader and
        /// the import starts; otherwise a notification is shown and the window stays open.
        /// </summary>
        private void insert(object sender, RoutedEventArgs e)
        {
            if (CheckStoreSpace(selectImgs, (layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_HANGER
                    || layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_WATERFALL) ? selectPath : GlobalConst.DEFAULT_PATH))
            {
                loadShowView.Visibility = Visibility.Visible;
                InnerGird.Visibility = Visibility.Hidden;
                this.Rotate();
                this.Import();
            }
            else
            {
                MyNotification.getInstence().ShowMessage(666, 150, "/drawable/AlbumImport_NotEnoughSpace.png", MainWindow.GetInstance());
            }
        }

        public void Import()
        {
            // Any exception from ImportFile, including one thrown by an insertImage handler, is
            // reported through onResult as a failure and logged. A background thread does not keep
            // the process alive.
            Thread importThd = new Thread(() =>
            {
                try
                {
                    ImportFile();
                    refrashFlg = true;
                    onResult("导入成功", true);
                }
                catch (Exception ex)
                {
                    refrashFlg = false;
                    String info = "导入失败: " + ex.Message;
                    onResult(info, false);
                    LogHelper.WriteLog("导入失败：" + ex);
                }
            });
            importThd.SetApartmentState(ApartmentState.STA);
            importThd.IsBackground = true;
            importThd.Start();
        }
        //==================导入函数===================
        public void ImportFile()
        {
            // Each destination is the target folder plus the source's last path segment. Selecting
            // "E:\pics\a.jpg" with selectPath "D:\album" records "D:\album\a.jpg". Selecting
            // folder "E:\trip" in album layout records DEFAULT_PATH + "\trip".
            String aimPath = "";

            if (layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_HANGER
                    || layoutType == Album.customEnum.LayoutType.ALBUM_MEDIA_WATERFALL)
            {
                importMediaPaths.Clear();
                aimPath = selectPath;
                // insertImage runs synchronously on this worker thread, and paths are recorded
                // only after it returns. If it throws, the list just cleared stays empty.
                insertImage(selectImgs, aimPath);
                foreach (String imgPath in selectImgs)
                {
                    String fileName = Path.GetFileName(imgPath);
                    importMediaPaths.Add(aimPath + "\\" + fileName);
                }
            }
            else
            {
                importAlbumPaths.Clear();
                aimPath = GlobalConst.DEFAULT_PATH;
                insertImage(selectImgs, aimPath);
                foreach (String imgPath in selectImgs)
                {
                    String fileName = Path.GetFileName(imgPath);
                    importAlbumPaths.Add(GlobalConst.DEFAULT_PATH + "\\" + fileName);
                }
            }

        }
        #endregion
        
        #region 检查sd卡空间是否充足
        /// <summary>
        /// Files count at their full size. A folder counts only its top-level files with an image
        /// or video extension, and subfolders are ignored. If aimPath does not exist, free space is
        /// taken as 0, so any non-empty selection fails while an empty one passes.
        /// </summary>
        private Boolean CheckStoreSpace(List<String> srcPath, String aimPath)
        {
            Int64 fileSize = 0;
            foreach (var v in srcPath)
            {
                if (File.Exists(v))
                {
                    FileInfo f = new FileInfo(v);
                    fileSize += f.Length;
                }
                else if (Directory.Exists(v))
                {
                    DirectoryInfo d = new DirectoryInfo(v);
                    foreach (FileInfo f in d.GetFiles())
                    {
                        if (GlobalConst.imgType.Contains(f.Extension.ToLower())
                            || GlobalConst.videoType.Contains(f.Extension.ToLower()))
                        {
                            fileSize += f.Length;
                        }
                    } 
                }
            }
           
            Int64 drivefreeSize = 0;
            if (Directory.Exists(aimPath))
            {
                // Path.GetPathRoot("D:\album") gives "D:\", the same form as DriveInfo.Name. First
                // throws if no drive has that root.
                String rootPath = Path.GetPathRoot(aimPath);
                DriveInfo di = DriveInfo.GetDrives().Where(x => x.Name == rootPath).First();
                drivefreeSize = di.TotalFreeSpace;
            }
            else
            {
                drivefreeSize = 0;
            }

            if (drivefreeSize < fileSize)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #endregion
        #region 拖拽效果

        #region 滚动事件 
        /// <summary>
        /// Fires when the view reaches the bottom. The non-zero offset check keeps a list that
        /// cannot scroll, at rest, from triggering.
        /// </summary>
        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (scrList.ScrollableHeight == scrList.VerticalOffset
                && scrList.VerticalOffset != 0.0d)
            {
                // With 75 items, page 1 moves to page 2 and takes items 30–59 through the first
                // loop. Page 3 takes items 60–74 through the second loop, and then 3 × 30 = 90 ≥
                // 75 stops further loads.
                if (page * PAGE_SIZE < currentAllFile.Count)
                {
                    page++;
                    List<FileInfo> childs = new List<FileInfo>();
                    if (currentAllFile.Count >= PAGE_SIZE * page)
                    {
                        for (int i = PAGE_SIZE * (page - 1); i < PAGE_SIZE * page; i++)
                        {
                            childs.Add(currentAllFile[i]);
                        }
                    }
                    else
                    {
                        for (int i = PAGE_SIZE * (page - 1); i < currentAllFile.Count; i++)
                        {
                            childs.Add(currentAllFile[i]);
                        }
                    }
                    addWrapPanel(childs);
                }
            }
        }
        #endregion

        #endregion
        #region 关闭当前界面事件
        /// <summary>
        /// Any open SearchTypeFile window is closed first, and this window closes 200 ms later on
        /// the dispatcher. The _instance check skips the close once Window_Closed has already
        /// cleared the singleton.
        /// </summary>
        private void CloseWindow()
        {
            if (_instance != null)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += delegate(object s, EventArgs e1)
                {
                    timer.Stop();
                    timer = null;
                    this.Close();
                };
                if (stf != null)
                {
                    stf.closeWindow();
                    stf = null;
                }
                timer.Start();
            }
        }
        private void close_MouseDown(Object sender, TouchEventArgs e)
        {
            CloseWindow();
            e.Handled = true;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            if (_instance != null)
            {
                _instance = null;
            }
        }
        /// <summary>
        /// A touch-up on the grid closes the window unless the gesture was just flagged as a
        /// five-finger operation, and that flag is consumed here.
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
        /// Five fingers down give figurecount 5, so the first preview touch-up sets the flag. The
        /// count then resets to 0, and because 0 % 5 == 0, later touch-ups from the same gesture
        /// also set it.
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region
        #region 返回按钮的事件
        /// <summary>
        /// 返回按钮的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            // GetDirectoryName returns null at a drive root. "E:\pics" goes back to "E:\", and
            // pressing back at "E:\" closes the window.
            String parentPath = Path.GetDirectoryName(curPath);
            if (parentPath == null)
            {
                this.Close();
            }
            else
            {
                LoadDevice(parentPath);
            }
        }
        #endregion
        #endregion


        #region 载入中
        #region 进度条旋转事件
        /// <summary>
        /// Spins loading about its centre from 0 to 360 degrees over 2 s at SpeedRatio 2, which is
        /// one turn per second, forever. The storyboard is kept so onResult can call Remove, and
        /// the controllable Begin makes that possible. backGrip is disabled so input is blocked
        /// during the import.
        /// </summary>
        public void Rotate()
        {
            storyboard = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            RotateTransform rotate = new RotateTransform(0, loading.Width / 2, loading.Height / 2);
            loading.RenderTransform = rotate;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.SpeedRatio = 2.0;
            da.From = 0;
            da.To = 360;
            da.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTarget(da, loading);
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.Angle"));
            storyboard.Children.Add(da);
            storyboard.Begin(loading, true);
            backGrip.IsEnabled = false;
        }
        #endregion
        #region 加载闭包事件
        /// <summary>
        /// Called from the import thread. Dispatcher.Invoke runs the body on the UI thread and
        /// blocks the worker until it finishes. Closing here fires InsertImg_Closed, which
        /// refreshes MainWindow before the success or error notification is shown. Thread.Sleep
        /// pauses the UI thread for 100 ms between Hide and Close.
        /// </summary>
        public void onResult(String info, Boolean success)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                storyboard.Remove(loading);
                this.Hide();
                Thread.Sleep(100);
                this.Close();

                MyNotification myNotif = MyNotification.getInstence();
                if (success)
                {
                    MyNotification mn = MyNotification.getInstence();
                    mn.SetDefaultSettings();
                    mn.icon.Source = new BitmapImage(new Uri("/drawable/popok.png", UriKind.RelativeOrAbsolute));
                    mn.InnerGrid.Width = 334;
                    mn.InnerGrid.Height = 130;
                    MyNotification.getInstence().showMessage(info, MainWindow.GetInstance());
                }
                else
                {
                    myNotif.SetDefaultSettings();
                    myNotif.showErrorMessage(info, MainWindow.GetInstance());
                }
            }));
        }
        #endregion
        #endregion
        #endregion

    }
}
