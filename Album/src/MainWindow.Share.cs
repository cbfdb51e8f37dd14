/*
 * Shares the selected files and handles device plumbing for the main window. A scan-code share
 * collects the selected paths and rejects totals over 200 MB. It then zips them into a GUID-named
 * archive under TempCache and passes that archive to ScanCodeShare for upload. A mail share is
 * deferred through a 300 ms DispatcherTimer and handed to MailShare with finish and error
 * callbacks. Other members start or stop an external share process named in app settings, send
 * XOR-checksummed commands through a serial helper executable, listen on a UDP port, react to
 * device-change messages, and tell single from double clicks on album items through the shared
 * clickTimes counter.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Web;
using Album.common;
using Album.customEnum;
using Album.customXaml;
using Album.UI;
using Album.util;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;

namespace Album
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IMailShareCallback
    {
        /// <summary>
        /// Runs the scan-code share. It needs either a single selection or, in checkbox mode, a
        /// non-empty multi-selection. Every return path sets shareFinised back to true, as the
        /// caller's finally does when it throws, because editCode_TouchUp ignores taps until then.
        /// </summary>
        private void shareCodeTimer_Tick()
        {
            // The share is refused only when the single selection has no path and the
            // multi-selection is also null or empty.
            if ((currentSelectItem == null || string.IsNullOrEmpty(currentSelectItem.getFilePath())) && (CurrentMultSelectItem == null || CurrentMultSelectItem.Count == 0))
            {
                MyNotification.getInstence().SetDefaultSettings();
                MyNotification.getInstence().showMessage(598, 110, "当前没有选中的文件", false, this);
                this.shareFinised = true;             
                return;
            }
            string[] path;
            // In checkbox mode every checked item is shared and the single selection is ignored;
            // otherwise exactly one path is shared.
            if (currentShowCb)
            {
                path = new string[CurrentMultSelectItem.Count];
                for (int i = 0; i < CurrentMultSelectItem.Count; i++)
                {
                    path[i] = CurrentMultSelectItem[i].getFilePath();
                }

            }
            else
            {
                path = new string[] { currentSelectItem.getFilePath() };
            }
            //limit 200M
            List<String> filePath = new List<string>();
            // The total is summed before anything is written. FileInfo.Length throws for a missing
            // file, and that exception reaches the finally in editCode_TouchUp.
            long total = 0;
            foreach(string file in path)
            {
                total += new FileInfo(file).Length;
            }

            // 200 * 1024 * 1024 is 209,715,200 bytes, which fits in an int before it is compared
            // with the long total. For example, three 80 MB files total 240 MB and are rejected
            // before any archive is created.
            if(total > 200 * 1024 * 1024)
            {
                this.shareFinised = true;
                MyNotification.getInstence().showErrorMessage("不能超过200M", this);
                return;
            }

            // CreateDirectory does nothing if TempCache already exists. A fresh GUID file name
            // keeps one share's archive from overwriting another's.
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\TempCache");
            String destPath = Environment.CurrentDirectory + "\\TempCache\\" + Guid.NewGuid().ToString() + ".zip";
            ZipFileFromFilesPath(path, destPath, 6);

            LogHelper.WriteLog("isLocalNetWork:" + GlobalConst.isLocalNetWork);
            // The loading view is made visible before the window is shown and started, and only
            // then is the archive path passed to UploadFile.
            ScanCodeShare.getInstence().loadShowView.Visibility = Visibility.Visible;
            ScanCodeShare.getInstence().Show();
            ScanCodeShare.getInstence().onStart();
            LogHelper.WriteLog("外网上传");
            ScanCodeShare.getInstence().UploadFile(destPath);
            this.shareFinised = true;
        }

        /// <summary>
        /// Zips only the top-level files of rootPath, because GetFiles does not recurse. Each entry
        /// is named by stripping the "rootPath\" prefix, so C:\logs\a.txt under C:\logs becomes the
        /// entry a.txt.
        /// </summary>
        public void ZipFileFromDirectory(string rootPath, string destinationPath, int compressLevel)
        {
            string[] logPath = Directory.GetFiles(rootPath);
            string rootPathTS = rootPath + @"\";
            Crc32 crc32 = new Crc32();
            ZipOutputStream s = new ZipOutputStream(File.Create(destinationPath));
            s.SetLevel(compressLevel);
            foreach (var item3 in logPath)
            {
                FileStream fs = File.OpenRead(item3);
                // Each file is read whole into a buffer of its own length, so memory use grows
                // with the largest file.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                ZipEntry entry = new ZipEntry(item3.Replace(rootPathTS, string.Empty));
                entry.DateTime = DateTime.Now;
                entry.Size = fs.Length;
                fs.Close();
                // The CRC and Size are set on the entry before PutNextEntry, so the entry header
                // already carries them when the data is written.
                crc32.Reset();
                crc32.Update(buffer);
                entry.Crc = crc32.Value;
                s.PutNextEntry(entry);
                s.Write(buffer, 0, buffer.Length);
            }
            // Finish writes the zip's central directory, and Close then closes the underlying file
            // stream.
            s.Finish();
            s.Close();
            GC.Collect();
        }


        /// <summary>
        /// Works like ZipFileFromDirectory but takes an explicit list of paths, and the archive has
        /// no folders.
        /// </summary>
        public void ZipFileFromFilesPath(string[] FilesPath, string destinationPath, int compressLevel)
        {
            string[] logPath = FilesPath;
            Crc32 crc32 = new Crc32();

            ZipOutputStream s = new ZipOutputStream(File.Create(destinationPath));
            s.SetLevel(compressLevel);
            foreach (var itemFilePath in logPath)
            {
                FileStream fs = File.OpenRead(itemFilePath);
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                // The entry name is the text after the last backslash, so D:\pics\a.jpg becomes
                // a.jpg. A path with no backslash gives LastIndexOf -1 and keeps the whole string.
                // Two files with the same name in different folders get the same entry name.
                ZipEntry entry = new ZipEntry(itemFilePath.Substring(itemFilePath.LastIndexOf('\\') + 1));
                entry.DateTime = DateTime.Now;
                entry.Size = fs.Length;
                fs.Close();
                crc32.Reset();
                crc32.Update(buffer);
                entry.Crc = crc32.Value;
                s.PutNextEntry(entry);
                s.Write(buffer, 0, buffer.Length);
            }

            s.Finish();
            s.Close();
            GC.Collect();
        }

        /// <summary>
        /// Capturing the mouse makes the button release reach this same element even if the pointer
        /// moves off it.
        /// </summary>
        private void shareCodeClick(object sender, MouseButtonEventArgs e)
        {
           ((UIElement)e.Source).CaptureMouse();
        }


        private void editCode_TouchUp(object sender, MouseEventArgs e)
        {
            // The button image is restored on every release, before the busy check.
            CommonMethods.SetStoryboard(editCode, "/drawable/ic_edit_share_code.png", this, null);
            if (shareFinised == false)
            {
                return;
            }
            // The flag is cleared before the share runs, so a second release during the share
            // returns early. The finally sets it back even if the share throws.
            shareFinised = false;
            try
            {
                shareCodeTimer_Tick();
            }
            finally
            {
                shareFinised = true;
            }
        }


        /// <summary>
        /// Parses space-separated hex bytes, XORs them together and returns the result as two hex
        /// digits; for example "0A 0F" gives 0x05, returned as "05". Any parse failure, including
        /// an empty token from a doubled space, is caught and yields null.
        /// </summary>
        private string CalcXOR(string str)
        {
            try
            {
                string[] bytes = new string[10];

                bytes = str.Split(' ');

                // The cast keeps only the low 8 bits, so a token such as "1FF" counts as 0xFF.
                byte result = (byte)Convert.ToInt32(bytes[0], 16);


                for (int n = 1; n < bytes.Count(); n++)
                {
                    result = (byte)(result ^ (byte)Convert.ToInt32(bytes[n], 16));
                }


                // X2 pads to two digits, so a result of 5 becomes "05" rather than "5".
                string strResult = result.ToString("X2").ToUpper();

                return strResult;
            }
            catch
            {
                return null;
            }
        }



        /// <summary>
        /// Launches SerialPortPath\SerialPortName.exe hidden, passing the command and the port as
        /// two quoted arguments, and does not wait for it to exit. The working directory is the
        /// subfolder SerialPortPath\SerialPortName, not the folder holding the executable.
        /// </summary>
        public void SendCMDMsg(string cmd, string port)
        {
            #region //发送指令到串口
            ProcessStartInfo p = new ProcessStartInfo();
            p.UseShellExecute = true;
            p.WindowStyle = ProcessWindowStyle.Hidden;
            p.FileName = Path.Combine(SerialPortPath + Path.DirectorySeparatorChar + SerialPortName + ".exe");
            p.WorkingDirectory = Path.Combine(SerialPortPath, SerialPortName);
            String first = "\"" + cmd + "\"";
            String second = "\"" + port + "\"";
            p.Arguments = first + " " + second;

            Process process1 = new System.Diagnostics.Process();
            process1 = System.Diagnostics.Process.Start(p);
            #endregion

        }

        private void getAndroidIP()
        {
            string cmdData = "DD FF 00 06 C1 46 00 00 01";

            // The checksum covers only the bytes after the first three of the frame. It is placed
            // between the payload and the two closing bytes.
            string crc8 = CalcXOR("06 C1 46 00 00 01");
            cmdData = cmdData + " " + crc8 + " BB CC";

            // "12005" is passed to the helper as its second, port argument.
            SendCMDMsg(cmdData, "12005");

        }

        //监听是否有相关设备进行连接
        public void ReceiveData()
        {
            // Blocks forever in the receive loop, so the caller must run it on its own thread. It
            // returns only when creating the UdpClient fails, for example when LOCAL_PORT is
            // already bound, and that error is logged.
            try
            {
                UdpClient udpClient = new UdpClient(GlobalConst.LOCAL_PORT);
                IPEndPoint ipEndPoint = null;
                while (true)
                {
                    try
                    {
                        // Receive fills ipEndPoint with the sender's address, which the code does
                        // not use afterwards.
                        byte[] data = udpClient.Receive(ref ipEndPoint);
                        // Each datagram is decoded with Encoding.Default and given to both
                        // parsers. An error in one datagram is logged and the loop keeps
                        // listening.
                        string strData = System.Text.Encoding.Default.GetString(data);

                        AndriodInteraction.GetIP_PortFromReceive(strData);
                        AndriodInteraction.GetIsLocalNetWorkFromReceive(strData);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteLog(e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.ToString());
            }
        }


        private void startShareBat()
        {
            // A missing ShareBatExeName setting yields null, and then nothing is started.
            string shatBatExeName = System.Convert.ToString(ConfigurationManager.AppSettings["ShareBatExeName"]);

            if (shatBatExeName != null)
            {
                // GetProcessesByName matches the process name without its extension. A new
                // instance starts only when none is already running.
                Process[] procs = Process.GetProcessesByName(shatBatExeName);

                if (procs.Length <= 0)
                {
                    try
                    {
                        string exePath = System.Convert.ToString(ConfigurationManager.AppSettings["ShareBatExePath"]);
                        // File.Exists is false for a null or empty path, so a missing
                        // ShareBatExePath setting takes the logged failure branch.
                        if (File.Exists(exePath))
                        {
                            LogHelper.WriteLog("启动分享服务");
                            // The share server runs hidden, in its own folder.
                            string exeDir = Path.GetDirectoryName(exePath);
                            Process.Start(new ProcessStartInfo(exePath) { WorkingDirectory = exeDir, WindowStyle = ProcessWindowStyle.Hidden });
                        }
                        else
                        {
                            LogHelper.WriteLog("初始化ShareBat失败:" + exePath + "不存在");
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteLog("初始化ShareBat失败:" + e.Message);
                    }
                }
            }
        }



        private void RunCmd(string cmd1, string cmd2)
        {
            try
            {
                // Starts a hidden cmd.exe with redirected streams, types the two commands and then
                // exit. Nothing waits for it or reads its output, and a start failure is written
                // only to the console.
                Process p = new Process();
                p.StartInfo.FileName = "cmd.exe";  //设定需要执行的命令
                p.StartInfo.UseShellExecute = false;  //不使用系统外壳程序启动
                p.StartInfo.RedirectStandardInput = true;  //重定向输入
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;  //重定向错误输出
                p.StartInfo.CreateNoWindow = true;  //设置不显示窗口
                p.Start();   //启动程序
                p.StandardInput.WriteLine(cmd1);
                p.StandardInput.WriteLine(cmd2);
                // Setting AutoFlush to true flushes the two lines already written; later lines,
                // such as exit, are flushed as they are written.
                p.StandardInput.AutoFlush = true;
                p.StandardInput.WriteLine("exit");

            }
            catch (Exception e)
            {
                Console.WriteLine("执行命令失败:" + e.ToString());
            }
        }



        private void stopShareBat()
        {
            string exeName = System.Convert.ToString(ConfigurationManager.AppSettings["ShareBatExeName"]);

            Process[] procs = Process.GetProcessesByName(exeName);

            // killProcess is called once for each running instance found, always with the same
            // name.
            foreach (Process proc in procs)
            {
                killProcess(exeName);
            }

        }


        private void shareMailTimer_Tick(object sender, EventArgs e)
        {
           
            // Disabling the timer on its first tick makes the mail share run once for each touch.
            closeAlbumTimer(shareMailTimer);
            List<String> filePath = new List<string>();
            long total = 0;
            foreach (MyItem item in Current_PageType.myRes)
            {
                // Every item on the current page that is either selected or checked is included.
                // Its size comes from the item's fileInfo, not from the path.
                if (item.isSelect || item.isChecked)
                {
                    total += item.fileInfo.Length;
                    filePath.Add(item.getFilePath());
                }
            }
            foreach (string tmpPath in filePath)
            {
                // A single path longer than 255 characters cancels the whole share before the size
                // check.
                if (tmpPath.Length > 255)
                {
                    MyNotification.getInstence().showErrorMessage("已选文件名过长，不能分享", this);
                    closeAlbumTimer(shareMailTimer);
                    return;
                }
            }
            if (total > 200 * 1024 * 1024)
            {
                MyNotification.getInstence().showErrorMessage("不能超过200M", this);
                return;
            }

            // The finish and error handlers are attached on every share before showMs opens the
            // mail view with the collected paths. The address is cleared each time.
            MailShare ms = MailShare.getInstence(this);
            ms.opreateFinish += new MailShare.OPREATEFINISH(this.Ms_opreateFinish);
            ms.errorBack += new MailShare.ERRORBACK(this.Nfd_errorBack);
            ms.MailAddress = "";
            ms.showMs(filePath);
            LogHelper.WriteLog("showMs");
        }


        /// <summary>
        /// Part of IMailShareCallback; nothing is done on failure here.
        /// </summary>
        public void onFail()
        {
        }

        /// <summary>
        /// Part of IMailShareCallback; nothing is done on start here.
        /// </summary>
        public void onStart()
        {
        }

        private void shareMailClick(object sender, MouseButtonEventArgs e)
        {

        }



        //点击启动邮件分享文件
        private void editMail_TouchUp(object sender, EventArgs e)
        {
            CommonMethods.SetStoryboard(editMail, "/drawable/ic_edit_share_mail.png", this, null);
           
            // Any earlier timer is stopped first, so repeated taps start one new timer each rather
            // than leaving older ones running.
            closeAlbumTimer(shareMailTimer);

            LogHelper.WriteLog("启动计时器：shareMailTimer");
            this.shareMailTimer = new System.Windows.Threading.DispatcherTimer();
            this.shareMailTimer.Tick += new EventHandler(shareMailTimer_Tick);
            // The share runs from the dispatcher at least 300 ms after this handler returns.
            this.shareMailTimer.Interval = TimeSpan.FromMilliseconds(300);
            this.shareMailTimer.Start();
        }


        private void Ms_opreateFinish(string msg, Boolean result)
        {

            // The flag from MailShare chooses between a normal and an error notification for the
            // same message.
            if (result)
            {
                MyNotification.getInstence().showMessage(msg, this);
            }
            else
            {
                MyNotification.getInstence().showErrorMessage(msg, this);
            }
        }
        


        #region usb监听

        /// <summary>
        /// usb状态改变处理事件
        /// </summary>
        private IntPtr DeveiceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 0x0219 is WM_DEVICECHANGE. Within it, 0x8000 is device arrival and 0x8004 is removal
            // completion. Other wParam values are ignored.
            switch (msg)
            {
                case 0x0219:
                    switch (wParam.ToInt32())
                    {
                        case 0x8000://usb插入
                            // On arrival the view returns to all albums. The notice is closed, the
                            // USB list reloaded and the notice then shown again.
                            fileType = FileType.FILE_ALL_ALBUM;
                            this.typeAllRb.IsChecked = true;
                            ImportNotice.GetInstance(usbDevices, layoutType, selectFolder).Close();
                            LoadUsb();
                            ImportNotice.GetInstance(usbDevices, layoutType, selectFolder).Show();
                            break;
                        case 0x8004://usb移除
                            // On removal the USB list is reloaded before the insert and notice
                            // windows are closed.
                            fileType = FileType.FILE_ALL_ALBUM;
                            this.typeAllRb.IsChecked = true;
                            LoadUsb();
                            InsertImg.GetInstance("", layoutType, selectFolder).Close();
                            ImportNotice.GetInstance(usbDevices, layoutType, selectFolder).Close();
                            break;
                    }
                    break;
            }
            // handled is never set, so other hooks still receive every message.
            return IntPtr.Zero;
        }

        #endregion

        #region Help Function

        /// <summary>
        /// Only disables the timer. Setting the parameter to null does not clear the caller's
        /// field, which still refers to the stopped timer.
        /// </summary>
        private void closeAlbumTimer(DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.IsEnabled = false;
                timer = null;
            }
        }

        /// <summary>
        /// 单击计时结束：停止计时并清零点击次数
        /// </summary>
        private void doubleClickTimer_Tick(DispatcherTimer timer)
        {
            // When 300 ms pass after a click without a second one, the count resets, so two clicks
            // must fall within that window to count as a double click.
            timer.IsEnabled = false;
            clickTimes = 0;
        }

        //单选关联的图片
        private void album_click(MyItem item)
        {
            // The selection fields are set on every click, including the first click of a double
            // click.
            currentSelectItem = item;
            currentFile = item.getFilePath();
            saveFilePath = currentFile;

            clickTimes++;
            // Each click gets its own timer. For example, clicks at 0 and 200 ms bring the count
            // to 2 and open the album; clicks at 0 and 400 ms do not, because the first timer
            // reset the count at 300 ms.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += delegate
            {
                doubleClickTimer_Tick(timer);
            };

            timer.IsEnabled = true;
            //在畅显相册列表中进行双击选择

            if (clickTimes % 2 == 0)
            {
                timer.IsEnabled = false;
                this.clickTimes = 0;
                tempSelectItem = null;
                // The album's contents are loaded newest first by creation time. Each item gets
                // the shared list as its owner and file_click as its click handler.
                List<MyItem> arry = FileUtils.MyItemgetRes(item.fileInfo.FullName, FileType.FILE_ALBUM_CONTENT);

                arry = arry.OrderByDescending(x => x.fileInfo.CreationTime).ToList();
                //为关联的数据添加点击回调事件
                foreach (MyItem i in arry)
                {
                    i.ItemOwner_List = arry;
                    i.itemClick += new MyItem.ITEMCLICK(file_click);
                }
                // All selections are cleared both before and after the waterfall layout is set,
                // and then the layout state and panels switch to album content.
                setButtonStatus(FileType.FILE_ALBUM_CONTENT);
                ClearALLSelectAndSingleSelect();
                this.setLayOut<MyItem>("Album.customXaml.AlbumMediaWaterfall", arry,item.fileInfo.FullName);
               
                ClearALLSelectAndSingleSelect();
                layoutType = LayoutType.ALBUM_MEDIA_WATERFALL;
                AlbumStatePanel.Visibility = Visibility.Collapsed;
                BackPanel.Visibility = Visibility.Visible;

                this.ShowWaterFall_Button.IsChecked = true;
                this.ShowTimeLine_Button.Visibility = Visibility.Hidden;
            }
            else
            {
                tempSelectItem = item;
                // In checkbox mode a click toggles the item's check, keeps CurrentMultSelectItem
                // in step and drops the single selection.
                if (currentShowCb)
                {
                    item.setChecked(!item.isChecked);
                    currentSelectItem = null;
                    if (item.isChecked)
                    {
                        CurrentMultSelectItem.Add(item);
                    }
                    else
                    {
                        CurrentMultSelectItem.Remove(item);
                    }
                }
                else
                {
                    // Outside checkbox mode, only an item with an owner list is selected. Every
                    // other item in that list is deselected and the multi-selection is emptied.
                    if(item.ItemOwner_List != null)
                    {
                        item.setSelect(true, this.layoutType);
                        currentSelectItem = item;
                        CurrentMultSelectItem.Clear();

                        //将其他引用设置为非选中状态
                        foreach (var others in item.ItemOwner_List)
                        {
                            if (!others.Equals(item))
                                others.setSelect(false, this.layoutType);
                        }

                    }
                    

                }
            }
        }
        #endregion
    }
}
