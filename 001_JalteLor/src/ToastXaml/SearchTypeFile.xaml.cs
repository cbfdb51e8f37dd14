/*
 * Walks a directory tree on a background thread and collects files whose lower-cased extension is
 * in the given list and whose name contains a keyword. Matches are added to the caller's list on
 * the UI thread, and allFinish is then raised with the root directory. GetInstance keeps one
 * window, closing and stopping the previous one before making a new one. closeWindow sets both
 * stop flags, which the walk checks between files and between subdirectories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Threading;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// SearchTypeFile.xaml 的交互逻辑
    /// </summary>
    public partial class SearchTypeFile : Window
    {
        public delegate void ALLFINISH(string dir);
        /// <summary>
        /// Raised on the UI thread after the walk finishes. A handler must be attached before
        /// getFiles; otherwise the exception from the call is swallowed by the empty catch.
        /// </summary>
        public event ALLFINISH allFinish;
        /// <summary>
        /// Static, so it is shared by every instance. GetInstance resets it to false after closing
        /// the old window, which leaves stopRequested as the flag that stops the old walk.
        /// </summary>
        private static bool isStop = false;
        private volatile bool stopRequested = false;
        private Thread thread;
        private static SearchTypeFile staticInstance = null;
        public SearchTypeFile()
        {
            this.InitializeComponent();
        }

        public static SearchTypeFile GetInstance()
        {
            if (staticInstance == null)
            {
                staticInstance = new SearchTypeFile();

            }
            else
            {
                staticInstance.closeWindow();
                staticInstance = new SearchTypeFile();
            }

            isStop = false;
            return staticInstance;

        }

        /// <summary>
        /// Type entries must be lower case with a leading dot, for example ".txt", because
        /// Extension is lowered and compared exactly. The keyword match is case-sensitive, and an
        /// empty keyword matches every name.
        /// </summary>
        public void getFiles(List<FileInfo> list, string dir, string[] type, string keyWord)
        {
            thread = new Thread(delegate()
            {

                AddDirFiles(list, dir, type, keyWord);
                try
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
                    {
                        allFinish(dir);

                    }));
                }
                catch
                {
                }
            });

            thread.SetApartmentState(ApartmentState.STA);

            thread.IsBackground = true;

            thread.Start();


        }

        /// <summary>
        /// Depth-first: a directory's files are checked before its subdirectories. An exception,
        /// such as denied access, abandons the rest of that directory, but the caller's loop goes
        /// on with its siblings.
        /// </summary>
        private void AddDirFiles(List<FileInfo> list, String dir, string[] type, string keyWord)
        {
            try
            {
                if (!Directory.Exists(dir))
                    return;
                DirectoryInfo dis = new DirectoryInfo(dir);
                FileInfo[] files = dis.GetFiles();//获取文件(可以使用SearchOption.AllDirectories到全部文件夹里去找)
                foreach (var item in files)
                {
                    if (isStop == true || stopRequested)
                        break;
                    if (type.Contains(item.Extension.ToLower()) && item.Name.Contains(keyWord))
                    {
                        // Invoke makes the worker wait until the item is added, so the list is
                        // changed only on the UI thread.
                        this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
                        {

                            list.Add(item);

                        }));

                    }

                }

                DirectoryInfo[] dirs = dis.GetDirectories();
                foreach (var item in dirs)
                {
                    if (isStop == true || stopRequested)
                        break;
                    AddDirFiles(list, item.FullName, type, keyWord);
                }
            }
            catch
            { }
        }


        public void closeWindow()
        {
            isStop = true;
            stopRequested = true;
            if (thread != null)
            {
                try
                {
                    // The pause gives the worker time to see the stop flags. Interrupt then wakes
                    // it if it is blocked in a wait.
                    Thread.Sleep(100);
                    thread.Interrupt();
                    thread = null;
                }
                catch
                {

                }
            }

            Close();

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (staticInstance != null)
            {
                staticInstance = null;
            }
        }

        /// <summary>
        /// Marks the click as handled so that mouse-downs inside the grid do not travel further up
        /// the element tree.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
