/*
 * Copy, cut and paste for the album's edit mode on MainWindow. The copy and cut handlers collect
 * the checked or selected items of Current_PageType.myRes into two parallel lists:
 * tempCopyFilepath holds the paths and tempCopyMyItem holds the controls. They record moveType and
 * then leave multi-select mode. Paste checks the open album folder for protected access rules, for
 * nesting inside a source and, on a cut, for being the source folder. It then hands the work to a
 * ProgressDialog. When the dialog reports success, Pd_copyFinish pairs the returned paths by
 * position with tempCopyMyItem, builds new items from them and renders them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Media.Animation;
using Album.customXaml;
using Album.util;
using Album.customEnum;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows.Resources;
using System.Security.Principal;
using Album.common;
using Microsoft.Surface.Presentation.Controls;



namespace Album
{
    /// <summary> 
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, Album.customXaml.IMailShareCallback
    {
        #region 编辑模式

        /*单选  取消全部*/
        private void SingleButtonClick()
        {
            // Leaves multi-select mode by hiding the select-all panel and clearing the checkbox
            // flag. It then hides and unchecks every item's checkbox.
            ALLSelectOrCancel_SP.Visibility = Visibility.Hidden;
            currentShowCb = false;

            foreach (var myItem in Current_PageType.myRes)
            {
                myItem.setShowCb(false);
                myItem.setChecked(false);
            }

            AllSelect_bt.Visibility = Visibility.Visible;

            // The multi-select list is cleared only when single-select was off, so calling this
            // again while SigSelectState is already true keeps that list.
            if (SigSelectState==false)
                CurrentMultSelectItem.Clear();

            // New-file editing is enabled only for the wrap panel and waterfall layouts; in other
            // layouts the button keeps whatever state it had.
            if (layoutType == LayoutType.ALBUM_WRAPPANEL || layoutType == LayoutType.ALBUM_WATERFALL)
                editNewFile.IsEnabled = true;

            SigSelectState = true;

        }

        /*复制*/
        private void copyClick(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)e.Source).CaptureMouse();
        }

        /// <summary>
        /// Left empty; copying runs on touch up.
        /// </summary>
        private void editCopy_TouchDown(object sender, TouchEventArgs e)
        {
        }
        private void editCopy_TouchLeave(object sender, TouchEventArgs e)
        {
        }

        private void editCopy_TouchUp(object sender, EventArgs e)
        {
            CommonMethods.SetStoryboard(editCopy, "/drawable/ic_edit_copy.png", this);
            moveType = MoveType.FILE_COPY;

            // Both lists are cleared first, so a new copy replaces any pending copy or cut instead
            // of adding to it. An item counts if it is checked or selected.
            tempCopyFilepath.Clear();
            tempCopyMyItem.Clear();

            foreach (MyItem myItem in Current_PageType.myRes)
            {
                if (myItem.isChecked || myItem.isSelect)
                {
                    tempCopyFilepath.Add(myItem.getFilePath());
                    tempCopyMyItem.Add(myItem);
                }
            }

            // With an empty selection the paste button keeps its previous state, but paste still
            // returns at once because the path list is now empty.
            if (tempCopyFilepath != null && tempCopyFilepath.Count != 0)
            {
                editPaste.IsEnabled = true;
            }
            TouchAndMouse(e);
            // Multi-select mode is left only after the chosen items have been collected, because
            // SingleButtonClick unchecks every item.
            SingleButtonClick();
        }

        /*剪切*/
        private void shearClick(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Left empty; cutting runs on touch up.
        /// </summary>
        private void editShear_TouchDown(object sender, TouchEventArgs e)
        {
        }
        private void editShear_TouchLeave(object sender, TouchEventArgs e)
        {
        }

        private void editShear_TouchUp(object sender, EventArgs e)
        {
            CommonMethods.SetStoryboard(editClip, "/drawable/ic_edit_shear.png", this);
            // Cut gathers items exactly as copy does. It differs in setting FILE_CUT, which the
            // paste checks rely on, and in reporting an empty selection.
            moveType = MoveType.FILE_CUT;

            tempCopyFilepath.Clear();
            tempCopyMyItem.Clear();

            foreach (MyItem myItem in Current_PageType.myRes)
            {
                if (myItem.isChecked || myItem.isSelect)
                {
                    tempCopyFilepath.Add(myItem.getFilePath());
                    tempCopyMyItem.Add(myItem);
                }
            }
            if (tempCopyFilepath.Count == 0)
            {
                MyNotification.getInstence().showErrorMessage("当前没有选中的对象", this);
            }
            else
            {
                // A cut enables paste outside search. Otherwise paste keeps its previous state.
                if (tempCopyFilepath != null && tempCopyFilepath.Count != 0 && currentSearch == false)
                {
                    editPaste.IsEnabled = true;
                }
                SingleButtonClick();
            }
        }


        /*粘贴 */
        private void editPaste_TouchUp(object sender, EventArgs e)
        {
            CommonMethods.SetStoryboard(editPaste, "/drawable/ic_edit_paste.png", this);
            // Nothing is pending, so the handler stops before touching the target folder.
            if (!(tempCopyFilepath.Count > 0))
            {
                return;
            }
            // The target is the open album, which setLayOut records in selectFolder.
            currentFile = selectFolder;

            // Only the access section of the target's ACL is read. If its access rules are
            // protected, meaning inheritance is disabled, the paste is refused.
            System.Security.AccessControl.DirectorySecurity dirs = new System.Security.AccessControl.DirectorySecurity(currentFile.Trim(), System.Security.AccessControl.AccessControlSections.Access);
            if (dirs.AreAccessRulesProtected)
            {
                MyNotification.getInstence().showErrorMessage("禁止访问", this);
            }
            else
            {
                if (tempCopyFilepath.Count != 0)
                {
                    Boolean isChildDir = false;
                    foreach (string tempFilePath in tempCopyFilepath)
                    {
                        // A target folder that is a source path or lies under one is refused before
                        // any copy starts. This keeps a folder from being pasted into itself or
                        // into one of its own subfolders.
                        if (currentFile.Trim() == tempFilePath || currentFile.Trim().StartsWith(tempFilePath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar))
                        {
                            // Example: source C:\a and target C:\a\b match the prefix "C:\a\" and
                            // are refused. Target C:\ab does not start with "C:\a\" and is
                            // allowed; the appended separator is what keeps the sibling folder
                            // apart.
                            isChildDir = true;
                        }
                    }
                    if (isChildDir)
                    {
                        MyNotification.getInstence().showErrorMessage("当前目录为源文件的子目录", this);
                        return;
                    }

                    //是否是同目录
                    if (Directory.GetParent(tempCopyFilepath[0]).ToString().Trim() == currentFile.Trim() && moveType == MoveType.FILE_CUT)
                    {
                        // Only the first source's parent folder is compared with the target, and
                        // only a cut is refused; copying into the same folder goes on.
                        MyNotification.getInstence().showErrorMessage("源与目标文件夹相同", this);
                        return;
                    }

                    // Both callbacks are subscribed before the work starts, so the dialog's
                    // success or failure comes back to this window. Each callback closes the
                    // dialog and drops it.
                    progressDialog = new ProgressDialog(moveType);
                    progressDialog.copyAllFinishBack += this.Pd_copyFinish;
                    progressDialog.copyFailBack += this.Pd_copyFail;

                    if (tempCopyFilepath.Count > 1)
                    {
                        // Several sources are passed on as one list without the per-item checks
                        // that a single source gets below.
                        progressDialog.copyList(tempCopyFilepath, currentFile);
                    }
                    else
                    {
                        string indexValue = tempCopyFilepath.ElementAt(0);
                        // A single source must still exist on disk as either a file or a folder.
                        if (!File.Exists(indexValue) && !Directory.Exists(indexValue))
                        {
                            MyNotification.getInstence().showErrorMessage("源文件不存在", this);
                            return;
                        }

                        if (File.Exists(indexValue))
                        {
                            // A file that is in use blocks only a cut; copying an in-use file is
                            // still passed to the dialog.
                            if (FileUtils.IsFileOccupied(indexValue) && moveType == MoveType.FILE_CUT)
                            {
                                MyNotification.getInstence().showErrorMessage("文件正在被占用", this);
                                return;
                            }
                            if (moveType == MoveType.FILE_CUT)
                            {
                                string tempPath = System.IO.Path.GetDirectoryName(indexValue);
                                // Example: cutting C:\pics\a.jpg into C:\pics gives the parent
                                // C:\pics, which equals the target, so the cut is refused.
                                if (tempPath.Equals(currentFile))
                                {
                                    MyNotification.getInstence().showErrorMessage("源文件名与目标文件名相同", this);
                                    return;
                                }
                            }
                            progressDialog.copyFile(indexValue, currentFile);

                        }
                        else
                        {
                            // Folders get the same same-parent check for a cut, but no in-use
                            // check.
                            if (moveType == MoveType.FILE_CUT)
                            {
                                string tempPath = System.IO.Path.GetDirectoryName(indexValue);
                                if (tempPath.Equals(currentFile))
                                {
                                    MyNotification.getInstence().showErrorMessage("源文件夹与目标文件夹相同", this);
                                    return;
                                }
                            }

                            progressDialog.copyDirectory(indexValue, currentFile);
                        }
                    }
                }
                else
                {
                    MyNotification.getInstence().showErrorMessage("未选中任何文件", this);
                }

                // Paste is disabled and multi-select mode is left right after the work starts,
                // before the dialog reports back. The pending lists stay filled until the success
                // handler clears them.
                editPaste.IsEnabled = false;
                TouchAndMouse(e);
                SingleButtonClick();
            }

        }

        /// <summary>
        /// On failure the dialog is closed and the message is shown. The pending lists are left
        /// filled and no items are added.
        /// </summary>
        private void Pd_copyFail(string s)
        {
            if (progressDialog != null)
            {
                progressDialog.closeWindow();
                progressDialog = null;
            }
            MyNotification.getInstence().showErrorMessage(s, this);
        }

        private void Pd_copyFinish(List<string> FilePath)
        {
            if (progressDialog != null)
            {
                progressDialog.closeWindow();
                progressDialog = null;
            }
            int i = 0;
            //进入编辑模式时进入多选模式 所以 选中的item进入ItemCollection 需要刷新 
            try
            {
                // A fresh list is used so that addNewItemRender sees only the items from this
                // paste.
                Current_PageType.NewAddItems = new List<MyItem>();
                foreach (MyItem tempMyItem in tempCopyMyItem)
                {
                    MyItem newMyItem = new MyItem();
                    // Returned paths are matched by position with tempCopyMyItem. Example: with
                    // three items and two paths, FilePath[2] throws, and the catch below disables
                    // paste without rendering anything.
                    newMyItem.fileInfo = new FileInfo(FilePath[i]);
                    newMyItem.fileType = tempMyItem.fileType;
                    // The new item reuses the source's thumbnail, size and margin instead of
                    // loading them from the new file. Its label shows the new file name but stays
                    // hidden.
                    newMyItem.img.Source = tempMyItem.img.Source;
                    newMyItem.Width = tempMyItem.Width;
                    newMyItem.Height = tempMyItem.Height;
                    newMyItem.ItemOwner_List = Current_PageType.myRes;
                    newMyItem.itemClick += file_click;
                    newMyItem.Margin = tempMyItem.Margin;
                    newMyItem.lableButtom.Text = newMyItem.fileInfo.Name;
                    newMyItem.lableButtom.Visibility = Visibility.Hidden;
                    Current_PageType.NewAddItems.Add(newMyItem);
                    // The video overlay is shown only when the copied file's media type is video.
                    if (FrameWorkType.Video == CommonMethods.getMediaType(newMyItem.fileInfo))
                    {
                        newMyItem.VideoPlay.Visibility = Visibility.Visible;
                    }
                    i++;
                }
                // The pending lists are cleared only after every item has been built, just before
                // rendering.
                tempCopyMyItem.Clear();
                tempCopyFilepath.Clear();
                Current_PageType.addNewItemRender();

                ClearALLSelectAndSingleSelect();

                editPaste.IsEnabled = false;
                SingleButtonClick();
            }
            catch (Exception)
            {
                // Any exception leaves the pending lists filled and renders nothing; only the
                // paste button is disabled.
                editPaste.IsEnabled = false;
            }

        }
        /// <summary>
        /// Empty; pasted items are built in Pd_copyFinish instead.
        /// </summary>
        private void addWrapPanelItem(string fileName, string filePath, long fileSize, DateTime lastAccessTime, string extension, bool isChangeImg)
        {
        }

        /// <summary>
        /// Empty handler; nothing is done on delete completion.
        /// </summary>
        private void Dd_deleteFinish(List<PanelItem> tempDeleteFilepath)
        {
        }
        #endregion 编辑模式
    }
}
