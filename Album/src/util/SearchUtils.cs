/*
 * Searches already gathered lists of files and directories, on a background thread, for names
 * containing a keyword, and reports each match on the WPF dispatcher thread. toSearch clears the
 * shared stop flag and starts a worker that checks files first, then directories, skipping hidden
 * entries. For each match it raises fileFinish or directoryFinish, and raises searchFinish at the
 * end. stop sets the flag under a lock, interrupts the worker and drops the shared instance, so
 * the next GetInstance builds a new object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Album.common;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Album.util
{
    class SearchUtils
    {
        public delegate void SEARCHDirectory(DirectoryInfoBean fi);//委托定义
        public event SEARCHDirectory directoryFinish;//定义委托类型事件

        public delegate void SEARCHFILE(FileInfoBean fi);//委托定义
        public event SEARCHFILE fileFinish;//定义委托类型事件

        public delegate void SEARCHFINISH();//委托定义
        public event SEARCHFINISH searchFinish;//定义委托类型事件

        public delegate void SEARCHCANCLE();//委托定义
        public event SEARCHCANCLE searchCancle;//定义委托类型事件

        private Thread thread;

        private static SearchUtils staticInstance = null;

        private static object obj = new object();
        /// <summary>
        /// The stop flag is written under the obj lock by toSearch and stop, and the worker reads
        /// it without the lock before each match is reported.
        /// </summary>
        private bool isIntter;
        private SearchUtils() {

        }

        public static SearchUtils GetInstance() {
            if (staticInstance == null)
            {
                staticInstance = new SearchUtils();
            }
            return staticInstance;
        }

        /// <summary>
        /// The worker reads both lists after this method returns, and the handlers for every event
        /// it raises must already be attached.
        /// </summary>
        public void toSearch( List<DirectoryInfoBean> currentAllDirectory, List<FileInfoBean> currentAllFile, string keyword ) {
            lock (obj)
            {
                isIntter = false;
            }
            thread = new Thread(delegate()
            {
                // An interrupt from stop() ends the search quietly and skips searchFinish; any
                // other exception ends the search and still raises searchFinish.
                try
                {
                    if(isIntter){
                        return;
                    }
                    foreach (FileInfoBean file in currentAllFile)
                    {
                        FileInfo fileInfo = file.fileInfo;
                        // Tests the Hidden bit of the attribute flags, so entries that are hidden
                        // among other attributes are skipped too.
                        if ((fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            continue;
                        }

                        // Contains is ordinal and case-sensitive, so the keyword "Photo" does not
                        // match "photo.jpg".
                        if ((fileInfo.Name + fileInfo.Extension).Contains(keyword))
                        {
                            if(isIntter){
                                return;
                            }
                            // Invoke blocks the worker until the handler has run on the UI thread,
                            // and an Interrupt from stop during this wait throws into the catch
                            // below.
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                this.fileFinish(file);
                            }));
                        }
                    }

                    // Directories are reported only after every file has been checked.
                    foreach (DirectoryInfoBean dir in currentAllDirectory)
                    {
                        DirectoryInfo directoryInfo = dir.directoryInfo;
                        if ((directoryInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            continue;
                        }

                        if (directoryInfo.Name.Contains(keyword))
                        {
                            if (isIntter)
                            {
                                return;
                            }
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                this.directoryFinish(dir);
                            }));
                        }
                    }

                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                    {
                        searchFinish();
                    }));

                }
                catch (Exception)
                {
                    if (!isIntter)
                    {
                        // A failure while reporting completion, such as having no current
                        // Application, is swallowed so that the thread ends quietly.
                        try
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                searchFinish();
                            }));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            });

            thread.SetApartmentState(ApartmentState.STA);

            // As a background thread, it does not keep the process alive after the foreground
            // threads end.
            thread.IsBackground = true;

            thread.Start();
        }

        /// <summary>
        /// With no search started, thread is null, so stop only sets the flag and the shared
        /// instance is kept.
        /// </summary>
        public void stop() {
            lock (obj)
            {
                isIntter = true;
            }
           
            try
            {
                if (thread != null)
                {
                    // The interrupt takes effect only when the worker blocks, for example inside
                    // Dispatcher.Invoke; otherwise the flag checks end it at the next match.
                    thread.Interrupt();
                    thread = null;
                    staticInstance = null;
                }
            }
            catch (ThreadInterruptedException)
            {
                Console.WriteLine("线程被打断抛出异常");
            }
        }
    }
}
