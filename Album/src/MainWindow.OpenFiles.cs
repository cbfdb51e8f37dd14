/*
 * Handles the window's open action. In album-level layouts it drills into one selected album's
 * contents; in other layouts it gathers the selected items and starts an external image viewer or
 * video player with their paths. OpenMouseDown picks between the two paths. OpenProcess checks
 * that the selection is all one kind, orders the paths, joins them into one argument string and
 * starts the matching process. Assigning layoutType always clears both the single and the multi
 * selection, which the open path depends on. The file also holds a local UDP send helper and a
 * timer-stop helper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Surface.Presentation.Controls;
using Album.util;
using Album.customXaml;
using static Album.util.InheritClass;
using System.Net;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using Album.customEnum;
using System.Windows.Interop;
using System.Windows.Documents;
using Album.common;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Windows.Media.TextFormatting;
namespace Album
{
    public partial class MainWindow : Window, IMailShareCallback
    {
        /// <summary>
        /// Plays the button storyboard first, then branches on the current layout.
        /// </summary>
        private void OpenMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CommonMethods.SetStoryboard(editOpen,
                                            "/drawable/ic_edit_open.png", this, null);
            List<MyItem> list;
            // In the three album-level layouts, opening means showing one album's media as a
            // waterfall, not launching a viewer.
            if (layoutType == LayoutType.ALBUM_CONTENT || layoutType == LayoutType.ALBUM_WATERFALL || layoutType == LayoutType.ALBUM_TIME_LINE)
            {
                if (currentSelectItem != null)
                {
                    // Each loaded item gets the shared list as its owner and the file_click
                    // handler, so clicks inside the new view act on that list.
                    list = FileUtils.MyItemgetRes(currentSelectItem.fileInfo.FullName,
                                            FileType.FILE_ALBUM_CONTENT);
                    foreach (MyItem item in list)
                    {
                        item.ItemOwner_List = list;
                        item.itemClick += new MyItem.ITEMCLICK(file_click);
                    }
                    setButtonStatus(FileType.FILE_ALBUM_CONTENT);
                    setLayOut("Album.customXaml.AlbumMediaWaterfall", list, currentSelectItem.fileInfo.FullName);
                    // Assigned after setLayOut because the layoutType setter clears
                    // currentSelectItem; the album path has to be read before this line.
                    layoutType = LayoutType.ALBUM_MEDIA_WATERFALL;
                }
                else if (CurrentMultSelectItem != null && CurrentMultSelectItem.Count == 1)
                {
                    list = FileUtils.MyItemgetRes(((MyItem)CurrentMultSelectItem[0]).fileInfo.FullName,
                                           FileType.FILE_ALBUM_CONTENT);
                    foreach (MyItem item in list)
                    {
                        item.ItemOwner_List = list;
                        item.itemClick += new MyItem.ITEMCLICK(file_click);
                    }
                    setButtonStatus(FileType.FILE_ALBUM_CONTENT);
                    setLayOut("Album.customXaml.AlbumMediaWaterfall",
                                list, ((MyItem)CurrentMultSelectItem[0]).fileInfo.FullName);
                    layoutType = LayoutType.ALBUM_MEDIA_WATERFALL;
                }
                else
                {
                    MyNotification.getInstence().showErrorMessage("当前没有选中的对象", this);
                    // Returning here skips the panel changes and SingleButtonClick.
                    return;
                }
                BackPanel.Visibility = Visibility.Visible;
                AlbumStatePanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Other layouts pass the current page's resource list; the cast requires myRes to
                // hold a List<MyItem>.
                OpenProcess((List<MyItem>)Current_PageType.myRes);
            }
            this.SingleButtonClick();
        }
        private void OpenProcess(List<MyItem> _list)
        {
            if (this.ShowTimeLine_Button.IsChecked.Value)
            {
                // With the time-line toggle checked, items are ordered newest creation time first,
                // with ties ordered by name; ToList builds a new list, so the caller's list keeps
                // its order.
                _list = _list.OrderByDescending(x => x.fileInfo.CreationTime).ThenBy(t => t.fileInfo.Name).ToList();
            }
            List<MyItem> list = _list;
            List<string> args = new List<string>();
            string message = "";
            // FileNum counts selected non-media items, VidCount counts selected media items, and
            // IndentifyNum counts every selected item.
            int FileNum = 0, VidCount = 0, IndentifyNum = 0, i = 0;
            for (i = 0; i < list.Count; i++)
            {
                if (list[i].isSelect || list[i].isChecked)
                {
                    if (list[i].fileType == Album.customEnum.FileType.FILE_MEDIA || list[i].fileType == Album.customEnum.FileType.FILE_ALL_MEDIA)
                    {
                        VidCount++;
                    }
                    else
                    {
                        FileNum++;
                    }
                    IndentifyNum++;
                }
            }
            // Rejects mixed selections. For example, 2 non-media plus 1 media gives FileNum 2,
            // VidCount 1 and IndentifyNum 3; neither count equals the total, so an error is shown.
            if (FileNum != IndentifyNum && VidCount != IndentifyNum)
            {
                MyNotification.getInstence().showErrorMessage("图片或视频只能选择同一种类型打开", this);
                return;
            }
            bool isPickSelect = false;
            List<MyItem> tempList = new List<MyItem>();
            // With nothing selected, every non-media item is marked isSelect so the later loop
            // picks all of them; this changes the items' state. A list with only media items still
            // ends at zero and shows the error.
            if (IndentifyNum == 0)
            {
                //说明列表一张图片都没选中，那预览默认为预览全部
                for (i = 0; i < list.Count; i++)
                {
                    if (list[i].fileType != FileType.FILE_MEDIA && list[i].fileType != FileType.FILE_ALL_MEDIA)
                    {
                        list[i].isSelect = true;
                        FileNum++;
                        IndentifyNum++;
                    }
                }
            }
            else if (FileNum == 1)
            {
                //说明列表只选中了一张图片或视频，那需要以选中的图片为第一张，然后后面为选中图片的下一张，依次排列，如已到末尾则从头开始，最终完整预览列表所有图片
                if (ALLSelectOrCancel_SP.Visibility != Visibility.Visible)
                {
                    isPickSelect = true;
                    FileNum = 0;
                    VidCount = 0;
                    IndentifyNum = 0;
                    bool isFind = false;
                    List<MyItem> tempLast = new List<MyItem>();
                    // For non-media items A, B, C, D with C selected: A and B go to tempLast, C
                    // and D go to tempList, and the next loop appends A and B, giving C, D, A, B.
                    // Media items are left out, and the counters are rebuilt from zero.
                    for (i = 0; i < list.Count; i++)
                    {
                        if (!isFind)
                        {
                            if (list[i].fileType != FileType.FILE_MEDIA && list[i].fileType != FileType.FILE_ALL_MEDIA)
                            {
                                if (list[i].isSelect || list[i].isChecked)
                                {
                                    isFind = true;
                                    FileNum++;
                                    IndentifyNum++;
                                    tempList.Add((MyItem)list[i]);
                                }
                                else
                                {
                                    tempLast.Add((MyItem)list[i]);
                                }
                            }
                        }
                        else
                        {
                            if (list[i].fileType != FileType.FILE_MEDIA && list[i].fileType != FileType.FILE_ALL_MEDIA)
                            {
                                FileNum++;
                                IndentifyNum++;
                                tempList.Add((MyItem)list[i]);
                            }
                        }
                    }
                    for (i = 0; i < tempLast.Count; i++)
                    {
                        FileNum++;
                        IndentifyNum++;
                        tempList.Add((MyItem)tempLast[i]);
                    }
                }
            }
            if (IndentifyNum == 0)
            {
                MyNotification.getInstence().showErrorMessage("当前没有选中的对象", this);
            }
            else
            {
                //拼接出路径字符串数组和字符串组
                if (isPickSelect)
                {
                    for (i = 0; i < tempList.Count; i++)
                    {
                        // Spaces become '*', so each path stays one token inside the argument
                        // string passed to the viewer.
                        args.Add(tempList[i].fileInfo.FullName.Replace(" ", "*")); //替换过渡
                        message += tempList[i].fileInfo.FullName.Replace(" ", "*") + "\r\n";
                    }
                }
                else
                {
                    for (i = 0; i < list.Count; i++)
                    {
                        if (list[i].isSelect || list[i].isChecked)
                        {
                            args.Add(list[i].fileInfo.FullName.Replace(" ", "*")); //替换过渡
                            message += list[i].fileInfo.FullName.Replace(" ", "*") + "\r\n";
                        }
                    }
                }
                // Removes the trailing "\r\n" left by the last path.
                if (message.Length > 0) message = message.Substring(0, message.Length - 2);
                LogHelper.WriteLog("VidCount=IndentifyNum:" + VidCount + ":" + IndentifyNum);
                // Opens the video player only when every selected item is media; any other
                // non-empty selection goes to the image viewer.
                if (VidCount == IndentifyNum)
                {
                    // If the video player is already running, every instance is killed, and kill
                    // failures are ignored. A new instance starts after a 2000 ms delay; without a
                    // running instance it starts at once.
                    if (Process.GetProcessesByName("MediaVideo").Length > 0)
                    {
                        try
                        {
                            Process[] processes = Process.GetProcessesByName("MediaVideo");
                            if (processes.Length > 0)
                            {
                                foreach (Process pro in processes)
                                {
                                    pro.Kill();
                                }
                            }
                        }
                        catch
                        {
                        }
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = new TimeSpan(0, 0, 0, 0, 2000);
                        timer.Tick += (s, ev) =>
                        {
                            // Disabling the timer first makes it fire only once.
                            timer.IsEnabled = false;
                            Process.Start("MediaVideo\\MediaVideo.exe", message);
                        };
                        timer.IsEnabled = true;
                    }
                    else
                    {
                        Process.Start("MediaVideo\\MediaVideo.exe", message);
                    }
                }
                else
                {
                    LogHelper.WriteLog("打开HiImageViewer");
                    // The relative executable path is resolved against the process's current
                    // working directory.
                    Process.Start("ImageViewer\\HiImageViewer.exe", message);
                }
            }
        }
        /// <summary>
        /// 布局状态
        /// </summary>
        public LayoutType layoutType
        {
            // Every assignment clears the selection, even when the value is unchanged.
            set
            {
                _layoutType = value;
                ClearALLSelectAndSingleSelect();
            }
            get { return _layoutType; }
        }
        /// <summary>
        /// 清空全选或是取消全选
        /// </summary>
        private void ClearALLSelectAndSingleSelect()
        {
            // Deselects the item through setSelect with the current layout before the reference is
            // dropped.
            if (currentSelectItem != null)
            {
                currentSelectItem.setSelect(false, layoutType);
            }
            currentSelectItem = null;
            // CurrentMultSelectItem must be non-null here, or Clear throws.
            CurrentMultSelectItem.Clear();
        }
        /// <summary>
        /// UDP发送消息
        /// </summary>
        public void sendMsg(string str, int port)
        {
            // Sends str, encoded with the system default code page, to this machine's own address
            // on the given port.
            UdpClient udpClient = null;
            IPAddress[] ip = Dns.GetHostAddresses(Dns.GetHostName());
            // Starts with the second host address if there is more than one, otherwise the first;
            // the loop below replaces it with the first IPv4 address if one exists.
            IPAddress ipad = ip.Length > 1 ? ip[1] : ip[0];
            foreach (IPAddress address in ip)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork) //IPV4
                {
                    ipad = address;
                    break;
                }
            }
            int iport = port;
            IPEndPoint iPEndPoint = new IPEndPoint(ipad, iport);
            byte[] sendBytes = Encoding.Default.GetBytes(str);
            udpClient = new UdpClient();
            try
            {
                udpClient.Send(sendBytes, sendBytes.Length, iPEndPoint);
            }
            catch (SocketException e)
            {
                if (e != null)
                {
                    // On a SocketException, retries once with the first host address; an exception
                    // from the retry is not caught here.
                    ipad = ip[0];
                    iPEndPoint = new IPEndPoint(ipad, iport);
                    udpClient.Send(sendBytes, sendBytes.Length, iPEndPoint);
                }
            }
            udpClient.Close();
        }
        #region 关闭文件浏览器
        /// <summary>
        /// Disables the timer so it stops ticking; setting the parameter to null changes only this
        /// local copy, not the caller's reference.
        /// </summary>
        private void closeFileExplorerTimer(DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.IsEnabled = false;
                timer = null;
            }
        }
        #endregion
    }
}
