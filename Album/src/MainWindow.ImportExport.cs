/*
 * Switches the album view between its layouts and copies media between removable drives and album
 * folders. Each layout handler loads items through FileUtils.MyItemgetRes, gives every item the
 * shared list and a click handler, passes them to setLayOut by type name, and records layoutType
 * and lastAlubmlayoutType so a later handler can restore the previous album layout. Import and
 * export both start with LoadUsb, which refills the shared usbDevices list. The drive count then
 * picks a dialog or an error notification, and addFolder does the copying when the import dialog
 * raises insertImage.
 */
using Album.common;
using Album.customEnum;
using Album.customXaml;
using Album.util;
using Microsoft.Surface;
using Microsoft.Surface.Presentation;
using Microsoft.Surface.Presentation.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;



namespace Album
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window,customXaml.IMailShareCallback
    {

        private void albumMediaWaterFall_Click(object sender, RoutedEventArgs e) {
            // Clicking the layout that is already shown returns early, so the items are not
            // reloaded and click handlers are not attached a second time.
            if (layoutType == LayoutType.ALBUM_MEDIA_WATERFALL) {
                return;
            }
            albumMediaWaterFall.IsChecked = true;
            // The shown content is read as dynamic, so albumName is looked up at run time on
            // whatever object the container holds.
            dynamic currentAlbum = ((ContentControl)albumContainer.Content).Content;
            List<MyItem> items = FileUtils.MyItemgetRes(currentAlbum.albumName, FileType.FILE_ALBUM_CONTENT);
            foreach (MyItem file in items) {
                // Every item shares the same list as its owner list, so a clicked item can reach
                // its neighbours.
                file.ItemOwner_List = items;
                file.itemClick += file_click;
            }
            this.setLayOut<MyItem>("Album.customXaml.AlbumMediaWaterfall", items, currentAlbum.albumName);
            layoutType = LayoutType.ALBUM_MEDIA_WATERFALL;
            // Recording this value matters for backToAlbum_Click, which has no case for it and so
            // falls back to the timeline.
            lastAlubmlayoutType = LayoutType.ALBUM_MEDIA_WATERFALL;
            SingleButtonClick();
        }

        private void killProcess(string PN)
        {
            Process[] Ps = Process.GetProcesses();
            for (int i = 0; i < Ps.Length; i++)
            {
                // Both names are trimmed and lower-cased before comparing, so "Foo " matches
                // "foo". Every matching process is killed, not just the first.
                if (Ps[i].ProcessName.ToString().ToLower().Trim() == PN.ToLower().Trim())
                {
                    Ps[i].Kill();
                }
            }
        }

        private void slideView_Click(object sender, RoutedEventArgs e)
        {

            // Opens the slide view by calling the mouse handler directly with a null sender and
            // null arguments.
            this.OpenMouseDown(null, null);
        }
        //-------------Temp 缩略界面的回拨按钮--------------//
        private void backToAlbum_Click(object sender, RoutedEventArgs e) {
            List<MyItem> items = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, FileType.FILE_ALL_ALBUM);
            // Newest-created albums come first.
            items = items.OrderByDescending(x => x.fileInfo.CreationTime).ToList();
            foreach (MyItem item in items) {
                item.ItemOwner_List = items;
                item.itemClick += album_click;
            }            
            switch (lastAlubmlayoutType) {
                case LayoutType.ALBUM_WATERFALL:
                    this.setLayOut<MyItem>("Album.customXaml.AlbumWaterfall", items);
                    ShowWaterFall_Button.IsChecked = true;
                    layoutType = LayoutType.ALBUM_WATERFALL;
                    break;
                case LayoutType.ALBUM_TIME_LINE:
                    this.setLayOut<MyItem>("Album.customXaml.AlbumTimeLine", items);
                    layoutType = LayoutType.ALBUM_TIME_LINE;
                    ShowTimeLine_Button.IsChecked = true;
                    break;
                // Any other stored layout, including ALBUM_MEDIA_WATERFALL, shows the timeline
                // layout.
                default:
                    this.setLayOut<MyItem>("Album.customXaml.AlbumTimeLine", items);
                    layoutType = LayoutType.ALBUM_TIME_LINE;
                    ShowTimeLine_Button.IsChecked = true;
                    break;

            }
            setButtonStatus(FileType.FILE_ALBUM);
            MainWindowState.FallBack = true;
            SingleButtonClick();
            BackPanel.Visibility = Visibility.Collapsed;
            AlbumStatePanel.Visibility = Visibility.Visible;
            ShowTimeLine_Button.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// 调用导入界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Import_Click(object sender, MouseButtonEventArgs e) {
            CommonMethods.SetStoryboard(Import_bt, "/drawable/EditImport_NoRight.png", this);
            LoadUsb();
            // With zero drives an error is shown. With one drive the import dialog opens directly.
            // With several drives ImportNotice lets the user pick one.
            if (usbDevices.Count != 0) {
                if (usbDevices.Count == 1) {
                    //执行导入操作
                    InsertImg insertImg = InsertImg.GetInstance(usbDevices[0],layoutType, selectFolder);
                    // If GetInstance returns an instance used before, removing the handler first
                    // keeps addFolder subscribed once, so one insert does not copy twice.
                    insertImg.insertImage -= addFolder;//确保事件不被累计
                    insertImg.insertImage += addFolder;
                    insertImg.Show();
                }
                else {
                    ImportNotice importNotice = ImportNotice.GetInstance(usbDevices, layoutType, selectFolder);
                    importNotice.Show();
                }
            }
            else {
                MyNotification notification = MyNotification.getInstence();
                notification.SetDefaultSettings();
                notification.showErrorMessage("请先插入个人存储设备以便导入", this);
                notification.Owner = this;
                notification.Show();
            }
        }
        private void addFolder(List<string> srcPaths, string aimPath) {
            // The trailing separator makes the later concatenation produce a valid path, for
            // example "D:\Album" becomes "D:\Album\" and then "D:\Album\x.jpg". An empty aimPath
            // would fail on the index.
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar) {
                aimPath += Path.DirectorySeparatorChar; 
            }
            if (!Directory.Exists(aimPath)) {
                Directory.CreateDirectory(aimPath);
            }
            foreach (string srcPath in srcPaths) {
                // A source folder is copied as a subfolder of the same name. Only its top-level
                // files whose extension appears in imgType or videoType are passed to the
                // recursive call, so nested folders and other files are skipped.
                if (Directory.Exists(srcPath)) {
                    DirectoryInfo info = new DirectoryInfo(srcPath);
                    List<FileInfo> list = info.GetFiles().Where(x => GlobalConst.imgType.Contains(x.Extension) || GlobalConst.videoType.Contains(x.Extension)).ToList();//过滤掉无效文件
                    List<string> files = list.Select(x=>x.FullName).ToList<string>();
                    addFolder(files, aimPath + Path.GetFileName(srcPath));
                }
                else {
                    // Passing true overwrites a file of the same name already in the target
                    // folder.
                    File.Copy(srcPath, aimPath + Path.GetFileName(srcPath), true);
                }
            }
        }
        /// <summary>
        /// 加载Usb设备列表
        /// </summary>
        private void LoadUsb() {
            //再次导入钱更新一次 usb 设备数
            usbDevices.Clear();
            // The drive list is rebuilt on every call so that drives plugged in or removed since
            // the last click are counted.
            DriveInfo[] dis = DriveInfo.GetDrives();
            foreach (DriveInfo di in dis) {
                // IsReady skips drives with no usable media. Names are stored as roots such as
                // "E:\".
                if (di.IsReady && di.DriveType == DriveType.Removable) {
                    usbDevices.Add(di.Name);
                }
            }
        }

        private void Export_Click(object sender, MouseButtonEventArgs e) {
            CommonMethods.SetStoryboard(Export_bt, "/drawable/EditExport_NoRight.png", this);
            LoadUsb();
            //首先执行判空操作
            if ((currentSelectItem == null || string.IsNullOrEmpty(currentSelectItem.getFilePath())) && (CurrentMultSelectItem == null || CurrentMultSelectItem.Count == 0)) {
                MyNotification notification = MyNotification.getInstence();
                notification.SetDefaultSettings();
                notification.showMessage(598, 110, "请选择需要导出的相册或照片", false, this);
                return;
            }
            if (usbDevices.Count != 0) {
                // When multi-select is shown, the paths of all checked items are exported.
                // Otherwise only the single selected item's path is exported.
                if (currentShowCb) {
                    //执行导出操作

                    string[] fileNames = new string[CurrentMultSelectItem.Count];
                    for (int i = 0; i < CurrentMultSelectItem.Count; i++) {
                        fileNames[i] = CurrentMultSelectItem[i].getFilePath();
                    }
                    ExportNotice exportNotice = ExportNotice.GetInstance(usbDevices, fileNames);
                    exportNotice.Show();
                }
                else {
                    ExportNotice exportNotice = ExportNotice.GetInstance(usbDevices, new string[] { currentSelectItem.getFilePath() });
                    exportNotice.Show();
                }
            }
            else {
                MyNotification notification = MyNotification.getInstence();
                notification.SetDefaultSettings();
                notification.showErrorMessage("请先插入个人存储设备以便导出", this);
            }
        }
        private void ChangeImportBtn() {
            // Only refreshes usbDevices; no button state is changed here.
            LoadUsb();
        }
    }
}
