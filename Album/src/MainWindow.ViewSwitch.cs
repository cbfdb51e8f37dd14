/*
 * Switches the main window between the album, all-image and video views and their time-line,
 * waterfall and hanger layouts, and turns item clicks into selection, multi-select or opening.
 * Each view handler loads a fresh list with FileUtils.MyItemgetRes under GlobalConst.DEFAULT_PATH,
 * points every item's ItemOwner_List at that list, subscribes a click handler, passes the list to
 * setLayOut with a layout type name, then records layoutType. The fields fileType and layoutType
 * are shared state: the type buttons read fileType to skip reloading the current view, and the
 * layout buttons read both to pick what to load and to skip a repeat.
 */
namespace Album
{
    using Album.customEnum;
    using Album.customXaml;
    using Album.UI;
    using Album.util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class MainWindow : Window, Album.customXaml.IMailShareCallback
    {
        /// <summary>
        /// Counts clicks in clickTimes and compares the item with tempSelectItem to tell a double
        /// click from a single one. Example: a click on A makes the count 1 (odd), so A becomes
        /// tempSelectItem and is selected; a second click on A within 300 ms makes it 2 (even, same
        /// item), so A is opened.
        /// </summary>
        private void file_click(MyItem item)
        {
            currentSelectItem = item;
            clickTimes++;
            // Each click starts its own one-shot 300 ms timer, and when it fires it resets
            // clickTimes to 0, so clicks further apart than that never pair up.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += delegate(object s, EventArgs e) {
                timer.IsEnabled = false;
                clickTimes = 0;
            };
            timer.IsEnabled = true;
            // An even count alone is not enough: clicks on A then B give 2, but B differs from
            // tempSelectItem, so B is handled as a fresh single click.
            if (clickTimes % 2 == 0 && item.Equals(tempSelectItem))
            {
                if (currentShowCb) {
                    item.setChecked(true);
                }
                // Media items open on their own; any other type opens the whole current page list,
                // which requires Current_PageType.myRes to be a List<MyItem> for the cast to
                // succeed.
                if (item.fileType == FileType.FILE_MEDIA)
                {
                    this.OpenProcess(new List<MyItem> { item });
                }
                else
                {
                    this.OpenProcess((List<MyItem>) this.Current_PageType.myRes);
                }
            }else{
                tempSelectItem = item;
                if (currentShowCb)
                {  
                    item.setChecked(!item.isChecked);
                    // In checkbox mode there is no single selection, only the toggled membership
                    // in CurrentMultSelectItem.
                    currentSelectItem = null;
                    if(item.isChecked){
                        CurrentMultSelectItem.Add(item);
                   }else{
                        CurrentMultSelectItem.Remove(item);
                    }
                }
                else
                {
                    // Items without an owner list get no selection change, because deselecting the
                    // siblings needs that list.
                    if (item.ItemOwner_List != null)
                    {
                        item.setSelect(true, layoutType);
                        currentSelectItem = item;
                        // A single selection replaces any multi-selection, then every other item
                        // in the same list is deselected.
                        CurrentMultSelectItem.Clear();
                        foreach (MyItem item2 in item.ItemOwner_List)
                        {
                            if (!item2.Equals(item))
                                item2.setSelect(false, layoutType);
                        }
                    }
                }
            }
        }
        private void typeAllRb_Click(object sender, RoutedEventArgs e)
        {
            // Only reloads when switching from another type, so clicking the album type again
            // keeps the current layout.
            if (fileType != FileType.FILE_ALL_ALBUM)
            {
                //文件改变，重新读记载
                layoutType = LayoutType.ALBUM_TIME_LINE;
                albumTimeLine.IsChecked = true;
                ChangeImportBtn();
                this.fileType = FileType.FILE_ALL_ALBUM;
                ShowTimeLine_Button.IsChecked = true; // 默认显示时间线
                this.initAlbum();
                this.SingleButtonClick();
                ShowEditBar_Button.IsChecked = false;
                this.Import_bt.IsEnabled=true;
            }
        }
        public void typeImgRb_Click(object sender, RoutedEventArgs e)
        {
            if (fileType != FileType.FILE_ALL_IMAGE)
            {
                //文件改变 重新读取
                fileType = FileType.FILE_ALL_IMAGE;
                ShowTimeLine_Button.IsChecked = true; // 默认显示时间线
                mediaTime.IsChecked = true;
                ChangeImportBtn();
                List<MyItem> allFile = null;
                // The image view always starts in the media time-line layout with its own freshly
                // loaded list.
                allFile = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, FileType.FILE_ALL_IMAGE);
                foreach (MyItem myItem in allFile)
                {
                    // Marking items FILE_PIC, not FILE_MEDIA, makes a double click in file_click
                    // open the whole list instead of the single item.
                    myItem.fileType = FileType.FILE_PIC;
                    myItem.ItemOwner_List = allFile;
                    myItem.itemClick += new MyItem.ITEMCLICK(file_click);
                }
                // Drops selections left over from the previous view, whose items are no longer
                // shown.
                ClearALLSelectAndSingleSelect();
                this.setButtonStatus(fileType);
                this.setLayOut<MyItem>("Album.customXaml.MediaTime", allFile, null);
                layoutType = LayoutType.MEDIA_TIME;
                this.SingleButtonClick();
                ShowEditBar_Button.IsChecked = false;
                this.Import_bt.IsEnabled = false;
            }
        }
        private void typeVideoRb_Click(object sender, RoutedEventArgs e)
        {
            if (fileType != FileType.FILE_ALL_MEDIA)
            {
                fileType = FileType.FILE_ALL_MEDIA;
                List<MyItem> allFile = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, FileType.FILE_ALL_MEDIA);
                ShowTimeLine_Button.IsChecked = true; // 默认显示时间线
                foreach (MyItem myItem in allFile)
                {
                    // FILE_MEDIA makes a double click open only the clicked video.
                    myItem.fileType = FileType.FILE_MEDIA;
                    myItem.ItemOwner_List = allFile;
                    myItem.itemClick += new MyItem.ITEMCLICK(file_click);
                }
                mediaTime.IsChecked = true;
                ChangeImportBtn();
                this.setButtonStatus(fileType);
                this.setLayOut<MyItem>("Album.customXaml.MediaTime", allFile, null);
                layoutType = LayoutType.MEDIA_TIME;
                this.SingleButtonClick();
                ShowEditBar_Button.IsChecked = false;
                this.Import_bt.IsEnabled = false;
            }
        }
        /// <summary>
        /// Has no guard, so every click reloads the album time line.
        /// </summary>
        private void albumTimeLine_Click(object sender, RoutedEventArgs e)
        {
            this.initAlbum();
            this.SingleButtonClick();
        }
        private void albumWaterFall_Click(object sender, RoutedEventArgs e)
        {
             /* 按钮改变显示的图片 */
            ChangeImportBtn();
            /* 初始化当前文件，并存到resList里 */
            List<MyItem> resList = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, FileType.FILE_ALL_ALBUM);
            // Newest albums first, by file creation time.
            resList = resList.OrderByDescending(x => x.fileInfo.CreationTime).ToList<MyItem>();
            foreach (MyItem item in resList)
            {
                item.ItemOwner_List = resList;
                // Album tiles use album_click, not file_click, so their clicks follow the album
                // handler rather than the select/open logic above.
                item.itemClick += new MyItem.ITEMCLICK(album_click);
            }
            this.setLayOut<MyItem>("Album.customXaml.AlbumWaterfall", resList, null);
            layoutType = LayoutType.ALBUM_WATERFALL;
            // Kept apart from layoutType so the last album layout chosen is remembered.
            this.lastAlubmlayoutType = LayoutType.ALBUM_WATERFALL;
            //刷新布局
            this.SingleButtonClick();
            
        }
        private void mediaTime_Click(object sender, RoutedEventArgs e)
        {
            if (layoutType != LayoutType.MEDIA_TIME)
            {
                
                this.SingleButtonClick();
                ChangeImportBtn();
            
                // Only the image view loads images; every other fileType, the album type included,
                // loads media.
                FileType f = FileType.FILE_ALL_ALBUM;
                if (fileType == FileType.FILE_ALL_IMAGE)
                {
                    f = FileType.FILE_ALL_IMAGE;
                }
                else
                {
                    f = FileType.FILE_ALL_MEDIA;
                }
                List<MyItem> at = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, f);
                for (int i = 0; i < at.Count; i++)
                {
                    // This sets fileType to FILE_MEDIA in video mode and to the list type
                    // (FILE_ALL_IMAGE) otherwise, so only a double click on an image takes the
                    // whole-list branch of file_click.
                    at[i].fileType = f == FileType.FILE_ALL_MEDIA ? FileType.FILE_MEDIA : f;
                    at[i].ItemOwner_List = at;//  ItemOwner_List是父层容器的集合 
                    at[i].itemClick += new MyItem.ITEMCLICK(this.file_click);
                }
                this.setLayOut<MyItem>("Album.customXaml.MediaTime", at, null);
                layoutType = LayoutType.MEDIA_TIME;
                lastAlubmlayoutType = LayoutType.MEDIA_TIME;
                
            }
        }
        /// <summary>
        /// Subscriptions to this event are stored in and removed from the jw delegate field.
        /// </summary>
        private event DoWork DoWorkEvent
        {
            add { jw += value; }
            remove { jw -= value; }
        }

        /// <summary>
        /// Same flow as mediaTime_Click, but lays the list out as a waterfall.
        /// </summary>
        private void mediaWaterFall_Click(object sender, RoutedEventArgs e)
        {
            if (layoutType != LayoutType.MEDIA_WATERFALL)
            {
                this.SingleButtonClick();
                ChangeImportBtn();
                FileType t = FileType.FILE_ALL_ALBUM;
                if (fileType == FileType.FILE_ALL_IMAGE)
                {
                    t = FileType.FILE_ALL_IMAGE;
                }
                else
                {
                    t = FileType.FILE_ALL_MEDIA;
                }
                List<MyItem> resList = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, t);
                for (int i = 0; i < resList.Count; i++)
                {
                    resList[i].fileType = t == FileType.FILE_ALL_MEDIA ? FileType.FILE_MEDIA : t;
                    resList[i].ItemOwner_List = resList;
                    resList[i].itemClick += new MyItem.ITEMCLICK(this.file_click);
                }
                this.setLayOut<MyItem>("Album.customXaml.MediaWaterfall", resList);
                layoutType = LayoutType.MEDIA_WATERFALL;
                lastAlubmlayoutType = LayoutType.MEDIA_WATERFALL;
                
            }
        }

        private void Hanger_Click(object sender, RoutedEventArgs e)
        {
            if (layoutType != LayoutType.ALBUM_MEDIA_HANGER)
            {
           
                 //背景蓝色
                 albumMediaHanger.IsChecked = true;
                // The nested content is read as dynamic, so albumName is resolved at run time and
                // a content object without that member throws when accessed.
                dynamic albumName = ((ContentControl)albumContainer.Content).Content;
                // 再遍历
                
                List<MyItem> resList = FileUtils.MyItemgetRes(GlobalConst.DEFAULT_PATH, albumName.albumName, FileType.FILE_ALBUM_CONTENT);
                foreach (MyItem item in resList)
                {
                    item.ItemOwner_List = resList;
                    item.itemClick += new MyItem.ITEMCLICK(file_click);
                }

                // The album name is passed as the third argument, as well as being used to load
                // that album's contents.
                this.setLayOut<MyItem>("Album.customXaml.AlbumMediaHanger", resList, albumName.albumName);   //src为这些路径，路径为“Album.customXaml.AlbumMediaHanger”
                layoutType = LayoutType.ALBUM_MEDIA_HANGER;
                lastAlubmlayoutType = LayoutType.ALBUM_MEDIA_HANGER;
                // 刷新
                SingleButtonClick();
            }

        }
    }
}
