    /*
     * Copies or moves a file, a directory tree or a list of paths on a background thread while
     * this window shows progress, and the MoveType given to the constructor decides whether
     * sources are deleted afterwards. Each public entry point builds destination names through
     * FileUtils and rejects any destination longer than 200. It then starts a background STA
     * thread. Directory work first walks the tree with calculate to collect file pairs and
     * directories, and then creatDirectoryAndCopyFile creates those directories and streams each
     * file through startCopyFile. The outcome reaches the caller through copyAllFinishBack or
     * copyFailBack, both raised on the UI thread, so handlers should be attached before a copy
     * starts. The shared isIntter flag, set by the cancel button or by copyFail, stops the worker
     * between chunks and files.
     */
    using Album.common;
using Album.customEnum;
using Album.util;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Album.customXaml
{
    public partial class ProgressDialog : Window
    {
        /*
         * 全部复制完成
         */

        public delegate void COPY_All_FINISH(List<string> ArrayPath);

        /// <summary>
        /// Raised on the UI thread with destination paths: one path for copyFile, and for directory
        /// and list copies only the destination files, never the directories.
        /// </summary>
        public event COPY_All_FINISH copyAllFinishBack;

        public delegate void COPYFAIL(string msg);

        /// <summary>
        /// Raised on the UI thread with the failure text; copyFail sets isIntter first, so the
        /// worker stops at its next check.
        /// </summary>
        public event COPYFAIL copyFailBack;


        /// <summary>
        /// The running worker; Button_Click interrupts it and clears this reference.
        /// </summary>
        private System.Threading.Thread copyThread;

        /// <summary>
        /// Stop flag, reset at the start of each copy method and polled by the worker after every
        /// chunk and every file.
        /// </summary>
        private bool isIntter = false;

        /// <summary>
        /// Cleared by calculate when any nested destination exceeds the length limit; only
        /// copyDirectory sets it back to true.
        /// </summary>
        private bool isCanPast = true;

        /// <summary>
        /// FILE_CUT deletes each source after its copy completes; FILE_COPY leaves sources in
        /// place.
        /// </summary>
        private MoveType type;

        public ProgressDialog(MoveType type)
        {
            this.type = type;
            InitializeComponent();

        }

        /*
         * 复制文件
         */
        public void copyFile(string sourcepath, string currentFile)
        {
            string destpath;
            isIntter = false;
            copyflag.Text = "正在粘贴...";

            destpath = FileUtils.getDestfileName(sourcepath, currentFile, 0);
            // Destinations longer than 200 are refused before any thread starts, so nothing is
            // written.
            if (FileUtils.GetLength(destpath) > 200)
            {
                copyFail("目标文件名过长，不能复制");

            }
            else
            {
                copyThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {

                    // true makes the progress text show the remaining size, because a single file
                    // has no count to display.
                    startCopyFile(sourcepath, destpath, true);
                    // A cancelled copy keeps the source and raises no finish event, leaving a
                    // partial destination file.
                    if (isIntter)
                        return;
                    if (type == MoveType.FILE_CUT)
                    {
                        // For a cut, the source is deleted only after the whole file has been
                        // streamed.
                        FileSystem.DeleteFile(sourcepath);
                    }
                    copyFinish(new List<string>() { destpath });
                }));
                copyThread.SetApartmentState(System.Threading.ApartmentState.STA);
                //这个参数一定要写，否则窗口关闭的时候
                copyThread.IsBackground = true;
                copyThread.Start();
                // The window is shown after the worker starts here, while copyDirectory shows it
                // first.
                this.Show();
            }
        }
        /*
         * 复制文件夹
         */
        public void copyDirectory(string sourcePath, string currentFile)
        {
            string destpath;
            isCanPast = true;
            isIntter = false;

            destpath = FileUtils.getDestdirectoryName(sourcePath, currentFile, 0);
            // An empty name from getDestdirectoryName is treated as a too-long destination.
            if (string.IsNullOrEmpty(destpath))
            {
                isCanPast = false;
                copyFail("目标文件名过长，不能复制");

            }
            else
            {
                this.Show();
                copyThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    upDateCopyFlag("正在整理...");
                    DirectoryInfo di = new DirectoryInfo(sourcePath);
                    List<CopyFileInfoBean> neadCopyFileList = new List<CopyFileInfoBean>();
                    List<string> neadCopyDirectoryList = new List<string>();
                    // The root destination is listed first, so it is created before the
                    // subdirectories that calculate appends.
                    neadCopyDirectoryList.Add(destpath);
                    // The whole tree is measured before any file is written, so a too-long nested
                    // name aborts with nothing copied.
                    calculate(di, destpath, neadCopyFileList, neadCopyDirectoryList);
                    if (!isCanPast)
                    {
                        copyFail("目标文件名过长，不能复制");
                    }
                    else
                    {
                        // Raises copyFinish or copyFail itself once every file is processed.
                        creatDirectoryAndCopyFile(neadCopyFileList, neadCopyDirectoryList);
                        // Individual files were already deleted one by one during a cut; this
                        // removes the source tree with whatever remains in it.
                        if (type == MoveType.FILE_CUT && !isIntter)
                        {
                            FileSystem.DeleteDirectory(sourcePath, DeleteDirectoryOption.DeleteAllContents);
                        }
                    }
                }));
                copyThread.SetApartmentState(System.Threading.ApartmentState.STA);
                //这个参数一定要写，否则窗口关闭的时候
                copyThread.IsBackground = true;
                copyThread.Start();
            }
        }


        public void copyList(List<string> fileListName, string currentFile)
        {
            List<string> FilePath = new List<string>();
            isIntter = false;
            this.Show();
            copyThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                List<CopyFileInfoBean> neadCopyFileList = new List<CopyFileInfoBean>();
                List<string> neadCopyDirectoryList = new List<string>();

                // Every entry is validated and merged into the same two lists, so any too-long
                // name returns before anything is copied.
                foreach (string sourcePath in fileListName)
                {
                    if (isIntter)
                        return;

                    // Paths that are neither an existing directory nor an existing file are
                    // skipped without a message.
                    if (Directory.Exists(sourcePath))
                    {
                        /*
                         *  复制文件夹
                         */
                        string destpath = FileUtils.getDestdirectoryName(sourcePath, currentFile, 0);
                        if (string.IsNullOrEmpty(destpath))
                        {
                            copyFail("存在部分文件名过长，不能复制");
                            return;
                        }
                        DirectoryInfo di = new DirectoryInfo(sourcePath);
                        neadCopyDirectoryList.Add(destpath);
                        calculate(di, destpath, neadCopyFileList, neadCopyDirectoryList);
                        if (!isCanPast)
                        {
                            copyFail("存在部分文件名过长，不能复制");
                            return;
                        }
                    }
                    else if (File.Exists(sourcePath))
                    {
                        string destpath = FileUtils.getDestfileName(sourcePath, currentFile, 0);
                        if (FileUtils.GetLength(destpath) > 200)
                        {
                            copyFail("存在部分文件名过长，不能复制");
                            return;
                        }
                        else
                        {
                            neadCopyFileList.Add(new CopyFileInfoBean(sourcePath, destpath));
                            FilePath.Add(destpath);
                        }
                    }
                }
                // All collected directories and files are processed in one pass, producing a
                // single finish or fail event.
                creatDirectoryAndCopyFile(neadCopyFileList, neadCopyDirectoryList);

                if (type == MoveType.FILE_CUT && !isIntter)
                {
                    // Loose files were deleted per file during the cut, so only source directories
                    // remain to be removed here.
                    foreach (string sourcePath in fileListName)
                    {
                        if (Directory.Exists(sourcePath))
                        {
                            FileSystem.DeleteDirectory(sourcePath, DeleteDirectoryOption.DeleteAllContents);
                        }
                    }


                }
            }));
            copyThread.SetApartmentState(System.Threading.ApartmentState.STA);
            //这个参数一定要写，否则窗口关闭的时候
            copyThread.IsBackground = true;
            copyThread.Start();
        }

        /*
        * 计算剪切或者复制文件个数
        *
        */
        private void calculate(DirectoryInfo Folders, string destpath, List<CopyFileInfoBean> neadCopyFileList, List<string> neadCopyDirectoryList)
        {
            // Depth-first walk: the files of a folder are queued before its subfolders are
            // visited.
            foreach (FileInfo NextFile in Folders.GetFiles())
            {


                if (NextFile.Exists)
                {
                    string sourcePath = NextFile.FullName;
                    // The destination is destpath plus the source text from its last backslash;
                    // for example, D:\a\b.txt under E:\x\a gives E:\x\a\b.txt.
                    neadCopyFileList.Add(new CopyFileInfoBean(sourcePath, destpath + sourcePath.Substring(sourcePath.LastIndexOf(@"\"))));
                    if (FileUtils.GetLength(destpath + sourcePath.Substring(sourcePath.LastIndexOf(@"\"))) > 200)
                    {
                        // The walk continues after a too-long name; callers check isCanPast only
                        // once it returns.
                        isCanPast = false;
                    }
                }
                // Invoke is synchronous, so the worker waits for the UI to show each new count.
                upDateCopyFlag("正在计算文件个数 " + neadCopyFileList.Count);
            }

            //   处理子目录   

            foreach (DirectoryInfo NextFolder in Folders.GetDirectories())
            {
                //获从父地址中剪掉目标地址中所在名字长度，然后目的地录+子路径目录
                //i/全剧终 一辈子的事/yy/正在观看.html   到i/全剧终 一辈子的事/正在观看.html
                String dirName = NextFolder.FullName.Substring(NextFolder.FullName.LastIndexOf('\\'));
                string destpath2 = destpath + dirName;
                if (FileUtils.GetLength(destpath2) > 200)
                {
                    isCanPast = false;
                }
                // Each parent is added before the recursion adds its children, so the list runs
                // from parent to child.
                neadCopyDirectoryList.Add(destpath2);

                calculate(NextFolder, destpath2, neadCopyFileList, neadCopyDirectoryList);
            }
        }

        private void creatDirectoryAndCopyFile(List<CopyFileInfoBean> neadCopyFileList, List<string> neadCopyDirectoryList)
        {

            List<string> FilePath = new List<string>();

            // Directories are created before the try, so only file-copy errors are turned into
            // copyFail.
            foreach (string destpath in neadCopyDirectoryList)
            {
                if (!Directory.Exists(destpath))
                {
                    Directory.CreateDirectory(destpath);//建立目录
                }
            }
            try
            {
                if (neadCopyFileList.Count != 0)
                {

                    for (int num = 0; num < neadCopyFileList.Count; num++)
                    {

                        CopyFileInfoBean bean = neadCopyFileList.ElementAt(num);
                        // A cut copies and then deletes each source file unless the copy was
                        // cancelled.
                        if (type == MoveType.FILE_CUT)
                        {
                            upDateCopyFlag("开始移动  " + (num + 1) + "/" + neadCopyFileList.Count);
                            startCopyFile(bean.sourcepath, bean.destpath, false);
                            if (type == MoveType.FILE_CUT && !isIntter)
                                FileSystem.DeleteFile(bean.sourcepath);
                        }
                        else if (type == MoveType.FILE_COPY)
                        {
                            upDateCopyFlag("开始复制  " + (num + 1) + "/" + neadCopyFileList.Count);
                            startCopyFile(bean.sourcepath, bean.destpath, false);
                        }
                        // A cancel returns without copyFinish, leaving earlier files copied and
                        // the current one possibly partial.
                        if (isIntter)
                            return;
                        FilePath.Add(neadCopyFileList[num].destpath);
                    }
                }
                // Also raised with an empty list when a directory contains no files.
                copyFinish(FilePath);
            }
            catch (Exception ex)
            {
                copyFail(ex.Message);
            }

        }

        /// <summary>
        /// 复制文件中
        /// </summary>
        /// <param name="sourcepath">源文件</param>
        /// <param name="destpath">复制到的文件</param>
        private void startCopyFile(string sourcepath, string destpath, bool isUpdateFlag)
        {
            FileInfo info = new FileInfo(sourcepath);
            long filelength = info.Length;
            using (var inFile = new FileStream(sourcepath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                using (var outFile = new FileStream(destpath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // The file is streamed in 1 MiB chunks, with progress posted for each chunk.
                    var buffer = new byte[1048576];

                    while (true)
                    {
                        // BeginInvoke at SystemIdle does not block the copy; the position is
                        // posted before each read, so the last update reports the full length.
                        copyprogress.Dispatcher.BeginInvoke(
                                               DispatcherPriority.SystemIdle,
                                               new Action<long, long, bool>(updateCopyFileProgress),
                                               filelength,
                                               inFile.Position, isUpdateFlag
                                               );

                        var len = inFile.Read(buffer, 0, buffer.Length);
                        if (len == 0) break;
                        outFile.Write(buffer, 0, len);
                        outFile.Flush();
                        // The cancel check follows the write, so a stop leaves the destination
                        // holding whole chunks only.
                        if (isIntter)
                        {
                            break;
                        }

                    }
                    inFile.Close();
                    outFile.Close();
                }
            }
        }

        private void upDateCopyFlag(string s)
        {
            try
            {
                // Blocking Invoke; when the thread is interrupted while waiting here, the
                // resulting ThreadInterruptedException is swallowed.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    copyflag.Text = s;
                }));
            }
            catch (System.Threading.ThreadInterruptedException)
            {
            }
        }


        /// <summary>
        /// Runs on the UI thread; the remaining size is filelength minus currentlength, formatted
        /// by CountSize.
        /// </summary>
        private void updateCopyFileProgress(long filelength, long currentlength, bool isUpdateFlag)
        {
            copyprogress.Maximum = filelength;
            copyprogress.Value = currentlength;
            if (isUpdateFlag)
            {
                copyflag.Text = "当前剩余 " + FileUtils.CountSize(filelength - currentlength);
            }
        }


        private void Button_Click(object sender, TouchEventArgs e)
        {
            // The flag is set first so the worker can leave its loops on its own.
            isIntter = true;
            if (copyThread != null)
            {
                //强制关闭线程
                try
                {
                    // The 300 ms pause gives the worker time to see the flag, and Interrupt then
                    // breaks it out of any blocking wait.
                    System.Threading.Thread.Sleep(300);
                    copyThread.Interrupt();
                    copyThread = null;
                }
                catch (Exception)
                {
                    LogHelper.WriteLog("关闭复制的线程");
                }
            }
            closeWindow();
        }
        private void copyFinish(List<string> FilePath)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The handler receives the list built on the worker thread.
                copyAllFinishBack.Invoke(FilePath);
            }));
        }

        /*
         * 复制失败
         */
        private void copyFail(string msg)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Setting the flag on the UI thread halts any worker loop that is still running.
                isIntter = true;
                copyFailBack.Invoke(msg);
            }));

        }

        /// <summary>
        /// Public so callers can close the dialog from their finish or fail handlers.
        /// </summary>
        public void closeWindow()
        {
            this.Close();
        }
    }

}
