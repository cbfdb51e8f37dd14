/*
 * Creates, renames and deletes albums and media in the main window, and refreshes the layout after
 * a new folder is made or files are dragged in. The edit buttons' touch-up handlers open modeless
 * dialogs owned by the window. Those dialogs report back through Nfd_newFileFinish,
 * RDlg_ReNameBack and Nfd_errorBack, or, for deletion, through DeleItems. Deletion reads the
 * selection flags of the items in Current_PageType.myRes, removes their files or folders from disk
 * through deleteList, and then updates the visual tree according to layoutType. The handlers share
 * window state: layoutType, currentSelectItem, CurrentMultSelectItem and albumContainer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;

















using Album.util;


using System.Windows.Controls;
using System.Windows.Documents;

using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Interop;
 




using System.Windows.Media.Imaging;

using System.Windows.Ink;

using Album.customXaml;
using Album.customEnum;
using Album.common;


namespace Album
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IMailShareCallback
    {

        //图片回来，刷新图片
        public void Nfd_newFileFinish(String tempFile)
        {

            Object tempContaiage = ((ContentControl)albumContainer.Content).Content;
            try
            {

                // Only the time-line and waterfall layouts are rebuilt, which lists the new album.
                if (layoutType == LayoutType.ALBUM_TIME_LINE)
                {
                    // The layout's own click handler is called with null sender and arguments to
                    // rebuild the view; other layouts keep their current content.
                    albumTimeLine_Click(null, null);
                }

                else if (layoutType == LayoutType.ALBUM_WATERFALL)
                    albumWaterFall_Click(null, null);


            }
            catch (Exception ex)
            {
                // A failed refresh is only logged; the user sees no message.
                LogHelper.Logerror.Error("相册添加失败", ex);
            }

        }
        //拖拽刷新照片
        public void fileImported(List<String> files)
        {
            // An empty import list leaves the view untouched.
            if (files.Count > 0)
            {
                // The folder of the first file is taken as the album for the whole batch, e.g.
                // D:\Photos\A\1.jpg gives D:\Photos\A.
                var filePath = Directory.GetParent(files[0]).FullName;
                // The whole folder is reloaded, not just the imported files, so existing items are
                // rebuilt too.
                List<MyItem> newPItemList = FileUtils.MyItemgetRes(filePath, FileType.FILE_ALBUM_CONTENT);
                foreach (MyItem myItem in newPItemList)
                {
                    // Every item shares one list instance, so each item can reach its siblings.
                    myItem.ItemOwner_List = newPItemList;
                    myItem.itemClick += new MyItem.ITEMCLICK(file_click);
                }
                setButtonStatus(FileType.FILE_ALBUM_CONTENT);
                // layoutType is updated after setLayOut so later handlers see the media-waterfall
                // view.
                this.setLayOut<MyItem>("Album.customXaml.AlbumMediaWaterfall", newPItemList, filePath);
                layoutType = LayoutType.ALBUM_MEDIA_WATERFALL;
            }
        }



        //进入重命名页面
        private void editRename_TouchDown(Object sender, MouseButtonEventArgs e)
        {

        }
        private void editRename_TouchLeave(Object sender, TouchEventArgs e)
        {

        }

        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editRename_TouchUp(Object sender, MouseButtonEventArgs e)
        {
            CommonMethods.SetStoryboard(editRename, "/drawable/ic_edit_rename.png", this, null);
            // A single selection wins over a multi-selection; with several items selected, only
            // the first one is offered for renaming.
            if (currentSelectItem != null)
            {
                String fullName = currentSelectItem.fileInfo.FullName;
                String[] temp = fullName.Split(GlobalConst.DEFAULT_FILE_NAME_SEPARATOR);
                String tempPath = temp.Length >= 2 ? temp[0] : "";
                String tempName = temp.Length >= 2 ? fullName.Replace(tempPath, "") : fullName;
                // The dialog is modeless, so this handler returns at once and the outcome arrives
                // later through ReNameBack or errorBack.
                RenameDialog rDlg = new RenameDialog(currentSelectItem);
                rDlg.ReNameBack += new EventHandler(RDlg_ReNameBack);
                rDlg.errorBack += new RenameDialog.ERRORBACK(Nfd_errorBack);
                rDlg.Owner = this;
                rDlg.cancleGrid.Focus();
                rDlg.Topmost = true;
                rDlg.Show();

            }
            else if (CurrentMultSelectItem.Count > 0)
            {
                String fullName = CurrentMultSelectItem[0].fileInfo.FullName;
                String[] temp = fullName.Split(GlobalConst.DEFAULT_FILE_NAME_SEPARATOR);
                String tempPath = temp.Length >= 2 ? temp[0] : "";
                String tempName = temp.Length >= 2 ? fullName.Replace(tempPath, "") : fullName;
                RenameDialog rDlg = new RenameDialog(CurrentMultSelectItem[0]);
                rDlg.ReNameBack += new EventHandler(RDlg_ReNameBack);
                rDlg.errorBack += new RenameDialog.ERRORBACK(Nfd_errorBack);
                rDlg.Owner = this;
                rDlg.cancleGrid.Focus();
                rDlg.Topmost = true;
                rDlg.Show();
            }
            else
            {

                MyNotification.getInstence().showErrorMessage("当前没有选中的对象", this);
            }


            // Button state is reset whether or not a dialog was opened.
            SingleButtonClick();

            TouchAndMouse(e);
        }


        // 鼠标和触碰小于漏触发某些事件
        private static void TouchAndMouse(EventArgs e)
        {
            // Only touch input is marked handled, so the same gesture does not also raise
            // mouse-promoted events; other argument types pass through unchanged.
            if (e is TouchEventArgs)
            {
                ((TouchEventArgs)e).Handled = true;
            }

        }
        /// <summary>
        /// 回执，重命名成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RDlg_ReNameBack(object sender, EventArgs e)
        {
            // The dialog raises ReNameBack with its message string as the sender, which is shown
            // as a success notification.
            try
            {

                MyNotification mifc = MyNotification.getInstence();
                mifc.SetDefaultSettings();
                // SetDefaultSettings runs first so the success icon set here is not overwritten by
                // leftover state from an earlier notification.
                mifc.icon.Source = new BitmapImage(new Uri("/drawable/popok.png", UriKind.RelativeOrAbsolute));
                MyNotification.getInstence().showMessage((String)sender, this);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Nfd_errorBack Error", ex);
            }
        }
        /// <summary>
        /// 回执，重命名失败
        /// </summary>
        /// <param name="strFileName"></param>
        private void Rd_renameFinish(String strFileName)
        {

        }


        /// <summary>
        /// Capturing the mouse routes the following button-up to this element even if the pointer
        /// has moved off it.
        /// </summary>
        private void deleteClick(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)e.Source).CaptureMouse();
        }
        /// <summary>
        /// 删除相册
        /// </summary>
        private void editDelete_TouchUp(object sender, MouseButtonEventArgs e)
        {
            CommonMethods.SetStoryboard(editDelete, "/drawable/ic_edit_delete.png", this, null);

            // Nothing is deleted until the user confirms; cancelling clears every selection
            // instead.
            DialogYesOrNo dyn = new DialogYesOrNo();
            dyn.sure += new DialogYesOrNo.SUREORCANCLE(() =>
            {
                dyn.Close();
                DeleItems(e);
            });
            dyn.cancel += new DialogYesOrNo.SUREORCANCLE(() =>
            {
                dyn.Close();
                SingleButtonClick();
                ClearALLSelectAndSingleSelect();

            });
            dyn.Owner = this;
            String msg = "";
            // The prompt depends on whether albums (time-line or waterfall) or an album's photos
            // and videos are on screen.
            if (layoutType == LayoutType.ALBUM_TIME_LINE || layoutType == LayoutType.ALBUM_WATERFALL)
                msg = "确定要删除选中的相册吗？";
            else
                msg = "确定要删除选中的照片或视频吗？";
            dyn.Show(msg);
        }

        #region 删除图片
        /// <summary>
        /// index counts the selected items processed, so zero means nothing was selected.
        /// </summary>
        private void DeleItems(EventArgs e)
        {
            // The cast requires myRes to hold a List<MyItem>.
            List<MyItem> tempMyItems = (List<MyItem>)Current_PageType.myRes;
            int index = 0;
            // In the time line, items stay in the list and are only hidden together with the
            // element just before them, and then the whole view is rebuilt from disk.
            if (layoutType == LayoutType.ALBUM_TIME_LINE)
            {
                List<int> tempWPList = new List<int>();
                Panel tempTP = null;
                for (int i = 0; i < tempMyItems.Count; i++)
                {

                    if (tempMyItems[i].isSelect || tempMyItems[i].isChecked)
                    {
                        deleteList(new List<MyItem>() { tempMyItems[i] });
                        tempTP = (Panel)tempMyItems[i].Parent;
                        tempWPList.Add(tempTP.Children.IndexOf(tempMyItems[i]));
                        tempTP.Children[tempTP.Children.IndexOf(tempMyItems[i])].Visibility = Visibility.Hidden;
                        tempTP.Children[tempTP.Children.IndexOf(tempMyItems[i]) - 1].Visibility = Visibility.Hidden;
                        index++;
                    }
                }
                // Clearing the container and resetting fileType lets typeAllRb_Click rebuild the
                // view from scratch.
                albumContainer.Content = null;
                fileType = FileType.None;
                typeAllRb_Click(null, null);
            }
            else
            {
                // In the other layouts, each selected item is removed from both its panel and the
                // shared list.
                for (int i = 0; i < tempMyItems.Count; i++)
                {

                    if (tempMyItems[i].isSelect || tempMyItems[i].isChecked)
                    {
                        deleteList(new List<MyItem>() { tempMyItems[i] });
                        Panel tempTP = (Panel)tempMyItems[i].Parent;
                        tempTP.Children.Remove(tempMyItems[i]);
                        tempMyItems.Remove(tempMyItems[i]);
                        if (tempTP.Parent is Panel)
                        {
                            Panel temParent = (Panel)tempTP.Parent;
                            if (tempTP.Children.Count == 0)
                            {
                                // When an item's panel becomes empty, every child of the enclosing
                                // panel except the last is removed as well.
                                temParent.Children.RemoveRange(0, temParent.Children.Count - 1);
                            }
                        }
                        // Removal shifts the next item into slot i, so i is stepped back. For
                        // example, with [a,b,c] where a and b are selected, removing a at i=0
                        // leaves [b,c], and b is checked at 0 next.
                        --i;
                        index++;
                    }
                }

            }

            // A notification is shown only when no selected or checked item was found.
            if (index == 0)
            {

                MyNotification.getInstence().showErrorMessage("当前没有选中的对象", this);
            }


            // Selection and button state are reset after every delete, successful or not.
            SingleButtonClick();
            ClearALLSelectAndSingleSelect();
            TouchAndMouse(e);
        }

        /// <summary>
        /// Any exception stops the remaining items and shows one message, but DeleItems still
        /// updates the view as if the deletion had succeeded.
        /// </summary>
        private void deleteList(List<MyItem> fileListName)
        {
            try
            {
                foreach (MyItem item in fileListName)
                {
                    // Paths that are neither an existing folder nor an existing file are skipped
                    // silently.
                    if (Directory.Exists(item.getFilePath()))
                    {
                        DeleteFileByDirectory(new DirectoryInfo(item.getFilePath()));
                    }
                    else if (File.Exists(item.getFilePath()))
                    {
                        string path = item.getFilePath();
                        // SetAttributes with Normal replaces every attribute, not only ReadOnly,
                        // so the deletion is not refused.
                        if ((File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(path, FileAttributes.Normal);
                        }
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(item.getFilePath());
                    }

                }
            }
            catch
            {

                MyNotification.getInstence().showErrorMessage("删除失败", this);
            }


        }
        /// <summary>
        /// Deletes depth-first, so each folder is empty before its own Delete call. ReadOnly,
        /// Hidden and Archive are cleared on every file and folder first, since a read-only entry
        /// can block deletion.
        /// </summary>
        public void DeleteFileByDirectory(DirectoryInfo info)
        {
            foreach (DirectoryInfo d in info.GetDirectories())
            {
                DeleteFileByDirectory(d);
            }
            foreach (FileInfo f in info.GetFiles())
            {
                f.Attributes &= ~(FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.Archive);
                f.Delete();
            }
            info.Attributes &= ~(FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.Archive);
            info.Delete();
        }
        #endregion

        #region 新建文件夹
        private void editNewFile_TouchDown(object sender, TouchEventArgs e)
        {


        }
        private void editNewFile_TouchLeave(Object sender, TouchEventArgs e)
        {

        }

        private void editNewFile_TouchUp(Object sender, MouseButtonEventArgs e)
        {
            CommonMethods.SetStoryboard(editNewFile, "/drawable/ic_edit_newFile.png", this, null);
            // Searches for the first unused numbered folder name starting from 1; e.g. if names 1
            // and 2 exist, 3 is chosen. The path is built by plain string concatenation.
            int index = 1;
            String createFile = "";
            while (true)
            {
                if (!Directory.Exists(GlobalConst.DEFAULT_PATH + GlobalConst.DEFAULT_DCIM_NAME + index))
                {
                    createFile = GlobalConst.DEFAULT_DCIM_NAME + index;
                    break;
                }
                index++;
            }

            // The dialog receives the parent path, the suggested name and today's date formatted
            // as yyyy-MM-dd.
            NewFolderDialog nfd = new NewFolderDialog(GlobalConst.DEFAULT_PATH, createFile, DateTime.Now.ToString("yyyy-MM-dd"));
            nfd.newFileFinish += new NewFolderDialog.NEWFILEFINISH(Nfd_newFileFinish);
            nfd.errorBack += new NewFolderDialog.ERRORBACK(Nfd_errorBack);
            nfd.Owner = this;
            nfd.Show();
            // The dialog is shown modelessly, so button state resets right away and the layout
            // refresh happens later in Nfd_newFileFinish.
            SingleButtonClick();
            TouchAndMouse(e);
        }
        /// <summary>
        /// Receives error messages from both the rename and the new-folder dialogs; a failure while
        /// showing the message is logged instead of being thrown.
        /// </summary>
        private void Nfd_errorBack(String msg)
        {

            try
            {

                MyNotification.getInstence().showErrorMessage(msg, this);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Nfd_errorBack Error", ex);
            }
        }

        #endregion  新建文件夹

    }
}
