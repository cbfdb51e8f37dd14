/*
 * Switches the main album area between layouts and keeps the edit toolbar and layout-toggle
 * buttons in step with the current layout and selection. initAlbum lists the albums under the
 * default path, sorts them newest first and wires their click handler. It then passes them to
 * setLayOut, which builds a layout control from its type name by reflection, gives it the item
 * list and shows it inside a Frame in albumContainer. Several pieces of window state are shared
 * across these methods: layoutType, Current_PageType, currentSelectItem, CurrentMultSelectItem,
 * SigSelectState, tempCopyFilepath and selectFolder. CurrentMultSelectItem_PropertyChanged
 * recomputes which edit buttons are enabled from that state, and MultSelect_Click moves between
 * single and multi-select mode.
 */
using Album;
using Album.customEnum;
using Album.customXaml;
using Album.util;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using static Album.util.InheritClass;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Album
{
    public partial class MainWindow : Window, customXaml.IMailShareCallback
    {
        /// <summary>
        /// Recomputes the edit buttons from layoutType and the selection. A non-null
        /// currentSelectItem wins over the multi-select list, so its branch is taken whatever the
        /// list count is. Any layout type outside the five handled cases leaves every button as it
        /// was.
        /// </summary>
        private void CurrentMultSelectItem_PropertyChanged(object sender, EventArgs e)
        {
            switch (layoutType)
            {
                //选项类型为相册
                case LayoutType.ALBUM_TIME_LINE:
                // Album list layouts never enable cut, copy, code or mail here. Rename is enabled
                // only for a single item, either through single select or a list count of 1. With
                // 3 items checked, only delete stays enabled.
                case LayoutType.ALBUM_WATERFALL:
                    editPaste.IsEnabled = false;
                    editRename.IsEnabled = true;
                    if (currentSelectItem != null)
                    {
                        editClip.IsEnabled = false;
                        editCopy.IsEnabled = false;
                        editRename.IsEnabled = true;
                        editDelete.IsEnabled = true;
                        editOpen.IsEnabled = true;
                        editCode.IsEnabled = false;
                        editMail.IsEnabled = false;
                    }
                    else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 0)
                    {
                        editClip.IsEnabled = false;
                        editCopy.IsEnabled = false;
                        editRename.IsEnabled = false;
                        editDelete.IsEnabled = false;
                        editOpen.IsEnabled = false;
                        editCode.IsEnabled = false;
                        editMail.IsEnabled = false;
                    }
                    else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 1)
                    {
                        editClip.IsEnabled = false;
                        editCopy.IsEnabled = false;
                        editRename.IsEnabled = true;
                        editDelete.IsEnabled = true;
                        editOpen.IsEnabled = true;
                        editCode.IsEnabled = false;
                        editMail.IsEnabled = false;
                    }
                    else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count > 1)
                    {
                        editClip.IsEnabled = false;
                        editCopy.IsEnabled = false;
                        editRename.IsEnabled = false;
                        editDelete.IsEnabled = true;
                        editOpen.IsEnabled = false;
                        editCode.IsEnabled = false;
                        editMail.IsEnabled = false;
                    }
                    else
                    {
                        // Reached only when currentSelectItem and CurrentMultSelectItem are both
                        // null, because every non-null count falls into one of the branches above.
                        throw new Exception("还有其它的情况");
                    }
                    break;
                //选项类型为文件
                case LayoutType.MEDIA_TIME:
                // In the media layouts, rename starts disabled. The Count > 1 branch does not
                // touch it, so with 2 items checked rename keeps the false set just below while
                // open, code and mail are enabled.
                case LayoutType.MEDIA_WATERFALL:
                    {
                        editNewFile.IsEnabled = false;
                        editRename.IsEnabled = false;
                        if (currentSelectItem != null)
                        {
                            editClip.IsEnabled = false;
                            editCopy.IsEnabled = false;
                            editRename.IsEnabled = true;
                            editDelete.IsEnabled = true;
                            editOpen.IsEnabled = true;
                            editCode.IsEnabled = true;
                            editMail.IsEnabled = true;
                        }
                        else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 0)
                        {
                            editClip.IsEnabled = false;
                            editCopy.IsEnabled = false;
                            editRename.IsEnabled = false;
                            editDelete.IsEnabled = false;
                            editOpen.IsEnabled = false;
                            editCode.IsEnabled = false;
                            editMail.IsEnabled = false;
                        }
                        else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 1)
                        {
                            editClip.IsEnabled = false;
                            editCopy.IsEnabled = false;
                            editRename.IsEnabled = true;
                            editDelete.IsEnabled = true;
                            editOpen.IsEnabled = true;
                            editCode.IsEnabled = true;
                            editMail.IsEnabled = true;
                        }
                        else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count > 1)
                        {
                            editClip.IsEnabled = false;
                            editCopy.IsEnabled = false;
                            editDelete.IsEnabled = true;
                            editOpen.IsEnabled = true;
                            editCode.IsEnabled = true;
                            editMail.IsEnabled = true;
                        }
                        else
                        {
                            throw new Exception("还有其它的情况");
                        }
                    }
                    break;
                //选项类型为专辑的内容 可以进行复制粘贴
                case LayoutType.ALBUM_MEDIA_WATERFALL:
                    // Paste is turned on only when at least one copied path is waiting in
                    // tempCopyFilepath. This handler never turns it off again, so it keeps
                    // whatever state it had otherwise.
                    editNewFile.IsEnabled = false;
                    editRename.IsEnabled = true;
                    if (tempCopyFilepath != null && tempCopyFilepath.Count >= 1)
                    {
                        editPaste.IsEnabled = true;
                    }
                    // Inside album content, cut and copy follow the selection. Any non-empty
                    // selection enables them, and rename again needs exactly one item.
                    if (currentSelectItem != null)
                    {
                        editClip.IsEnabled = true;
                        editCopy.IsEnabled = true;
                        editRename.IsEnabled = true;
                        editDelete.IsEnabled = true;
                        editOpen.IsEnabled = true;
                        editCode.IsEnabled = true;
                        editMail.IsEnabled = true;
                    }
                    else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 0)
                    {
                        editClip.IsEnabled = false;
                        editCopy.IsEnabled = false;
                        editRename.IsEnabled = false;
                        editDelete.IsEnabled = false;
                        editOpen.IsEnabled = false;
                        editCode.IsEnabled = false;
                        editMail.IsEnabled = false;
                    }
                    else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 1)
                    {
                        editClip.IsEnabled = true;
                        editCopy.IsEnabled = true;
                        editRename.IsEnabled = true;
                        editDelete.IsEnabled = true;
                        editOpen.IsEnabled = true;
                        editCode.IsEnabled = true;
                        editMail.IsEnabled = true;
                    }
                    else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count > 1)
                    {
                        editClip.IsEnabled = true;
                        editCopy.IsEnabled = true;
                        editRename.IsEnabled = false;
                        editDelete.IsEnabled = true;
                        editOpen.IsEnabled = true;
                        editCode.IsEnabled = true;
                        editMail.IsEnabled = true;
                    }
                    else
                    {
                        throw new Exception("还有其它的情况");
                    }
                    break;
            }
        }

        /// <summary>
        /// Resets the toolbar to the nothing-selected state. All item actions are disabled and only
        /// new file stays enabled.
        /// </summary>
        private void EditControlPanelInit()
        {
            editClip.IsEnabled = false;
            editCopy.IsEnabled = false;
            editRename.IsEnabled = false;
            editDelete.IsEnabled = false;
            editNewFile.IsEnabled = true;
            editOpen.IsEnabled = false;
            editPaste.IsEnabled = false;
            editCode.IsEnabled = false;
            editMail.IsEnabled = false;
        }

        /// <summary>
        /// Disables every item action. editNewFile is not touched, so it keeps its current state.
        /// </summary>
        private void EditControlPanelALLFalse()
        {
            editClip.IsEnabled = false;
            editCopy.IsEnabled = false;
            editRename.IsEnabled = false;
            editDelete.IsEnabled = false;
            editOpen.IsEnabled = false;
            editPaste.IsEnabled = false;
            editCode.IsEnabled = false;
            editMail.IsEnabled = false;
        }

        private void initAlbum()
        {
            //生成相册数据
            if (!Directory.Exists(GlobalConst.DEFAULT_PATH))
            {
                Directory.CreateDirectory(GlobalConst.DEFAULT_PATH);
            }
            // Collects only entries of the FILE_ALL_ALBUM kind under the default path.
            var lstRes = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, FileType.FILE_ALL_ALBUM);
            // Sorts by creation time, newest first. An album created later appears before an older
            // one in the timeline.
            lstRes = lstRes.OrderByDescending(x => x.fileInfo.CreationTime).ToList();
            foreach (var item in lstRes)
            {
                // Each item gets a reference to the same full list, which lets an item reach its
                // siblings.
                item.ItemOwner_List = lstRes;
                item.itemClick += new MyItem.ITEMCLICK(album_click);
            }

            // Passes the layout by full type name. setLayOut resolves it with Type.GetType, so the
            // name must include the namespace.
            setLayOut("Album.customXaml.AlbumTimeLine", lstRes);
            layoutType = LayoutType.ALBUM_TIME_LINE;
            // Recording the album layout separately lets later code return to the album view that
            // was last used.
            lastAlubmlayoutType = LayoutType.ALBUM_TIME_LINE;
            //设置菜单状态
            setButtonStatus(FileType.FILE_ALL_ALBUM);
            // Clears any selection left over from the previous view before the new list is shown.
            ClearALLSelectAndSingleSelect();
            ChangeImportBtn();
        }

        /// <summary>
        /// Shows the layout toggles that belong to the given file type. Image and media share one
        /// set of buttons. Album content shows back, slide view and its two content toggles, and it
        /// checks the waterfall toggle while unchecking the hanger toggle. Any other type falls
        /// back to the album buttons.
        /// </summary>
        private void setButtonStatus(FileType fileType)
        {
            switch (fileType)
            {
                case FileType.FILE_ALL_ALBUM:
                    albumTimeLine.Visibility = Visibility.Visible;
                    albumWaterFall.Visibility = Visibility.Visible;
                    mediaTime.Visibility = Visibility.Hidden;
                    mediaWaterFall.Visibility = Visibility.Hidden;
                    backToAlbum.Visibility = Visibility.Hidden;
                    slideView.Visibility = Visibility.Hidden;
                    albumMediaWaterFall.Visibility = Visibility.Hidden;
                    albumMediaHanger.Visibility = Visibility.Hidden;
                    break;
                case FileType.FILE_ALL_IMAGE:
                case FileType.FILE_ALL_MEDIA:
                    albumTimeLine.Visibility = Visibility.Hidden;
                    albumWaterFall.Visibility = Visibility.Hidden;
                    mediaTime.Visibility = Visibility.Visible;
                    mediaWaterFall.Visibility = Visibility.Visible;
                    backToAlbum.Visibility = Visibility.Hidden;
                    slideView.Visibility = Visibility.Hidden;
                    albumMediaWaterFall.Visibility = Visibility.Hidden;
                    albumMediaHanger.Visibility = Visibility.Hidden;
                    break;
                case FileType.FILE_ALBUM_CONTENT:
                    albumTimeLine.Visibility = Visibility.Hidden;
                    albumWaterFall.Visibility = Visibility.Hidden;
                    mediaTime.Visibility = Visibility.Hidden;
                    mediaWaterFall.Visibility = Visibility.Hidden;
                    backToAlbum.Visibility = Visibility.Visible;
                    slideView.Visibility = Visibility.Visible;
                    albumMediaWaterFall.Visibility = Visibility.Visible;
                    albumMediaWaterFall.IsChecked = true;
                    albumMediaHanger.Visibility = Visibility.Visible;
                    albumMediaHanger.IsChecked = false;
                    break;
                default:
                    albumTimeLine.Visibility = Visibility.Visible;
                    albumWaterFall.Visibility = Visibility.Visible;
                    mediaTime.Visibility = Visibility.Hidden;
                    mediaWaterFall.Visibility = Visibility.Hidden;
                    backToAlbum.Visibility = Visibility.Hidden;
                    slideView.Visibility = Visibility.Hidden;
                    albumMediaWaterFall.Visibility = Visibility.Hidden;
                    albumMediaHanger.Visibility = Visibility.Hidden;
                    break;

            }
        }

        /// <summary>
        /// Passes an empty album name, so the overload below skips setting albumName and
        /// selectFolder.
        /// </summary>
        private void setLayOut<T>(string strLayoutName, List<T> lstRes)
        {
            this.setLayOut(strLayoutName, lstRes, "");
        }

        private void setLayOut<T>(string strLayoutName, List<T> lstRes, string albumName)
        {
            try
            {
                // Type.GetType returns null when the name cannot be resolved.
                // Activator.CreateInstance then throws, and the catch below logs the error,
                // leaving the container showing the previous layout.
                Type layoutType = Type.GetType(strLayoutName);

                //使用Activator创建布局实例
                dynamic myLayout = Activator.CreateInstance(layoutType, true);

                // Current_PageType is assigned before the remaining steps, so it already refers to
                // the new instance even if a later step throws.
                Current_PageType = myLayout;

                // Bound at run time through dynamic. The layout type must expose a myRes member
                // that accepts List<T>, or a binder exception is thrown and logged below.
                myLayout.myRes = lstRes;
                // Only a non-empty album name is pushed to the layout and remembered in
                // selectFolder. Calls from the two-argument overload leave selectFolder unchanged.
                if (!string.IsNullOrEmpty(albumName))
                {
                    myLayout.albumName = albumName;
                    selectFolder = albumName;
                }

                // The old content is detached before a fresh Frame wrapping the new layout
                // replaces it.
                albumContainer.Content = null;
                albumContainer.Content = new Frame()
                {
                    Content = myLayout
                };
            }
            catch (Exception e)
            {
                // Errors from every step are swallowed here after logging, so callers continue
                // with their own state updates even when the layout was not replaced.
                LogHelper.WriteLog("获取相册容器失败 原因如下");
                LogHelper.WriteLog(e.Message);
            }
        }

        private void OpenFile_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Toggles between single and multi-select mode, with SigSelectState recording the current
        /// mode.
        /// </summary>
        private void MultSelect_Click(object sender, RoutedEventArgs e)
        {
            if (SigSelectState)
            {
                //改变页面项
                if (layoutType == LayoutType.ALBUM_TIME_LINE || layoutType == LayoutType.ALBUM_WATERFALL)
                {
                    editOpen.IsEnabled = false;
                    editRename.IsEnabled = false;
                }
                // Shows the select-all/cancel panel and hides the AllSelect_bt button.
                ALLSelectOrCancel_SP.Visibility = Visibility.Visible;
                AllSelect_bt.Visibility = Visibility.Hidden;
                currentShowCb = true;
                // Current_PageType.myRes is the list handed to setLayOut. Each item is deselected,
                // unchecked and given a visible checkbox, so multi-select always starts from an
                // empty selection.
                foreach (var item in Current_PageType.myRes)
                {
                    item.setSelect(false, layoutType);
                    item.setChecked(false);
                    item.setShowCb(true);
                }
                // The single selection is cleared so that CurrentMultSelectItem_PropertyChanged
                // falls through to its count-based branches.
                currentSelectItem = null;
                SigSelectState = false;
                editNewFile.IsEnabled = false;
            }
            else
            {
                // SingleButtonClick runs first, and the multi-select list is then emptied, which
                // drops all checked items when leaving multi-select mode.
                SingleButtonClick();
                CurrentMultSelectItem.Clear();
            }
        }
    }
}
