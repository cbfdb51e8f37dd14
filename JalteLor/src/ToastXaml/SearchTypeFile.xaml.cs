/*
 * Searches a directory tree for files by extension and name keyword on a background thread, inside
 * a WPF window that has at most one live instance. GetInstance closes any previous window before
 * creating a new one. getFiles starts the scan, and AddDirFiles walks files first and then
 * subdirectories, adding each match to the caller's list on the UI thread. When the walk ends,
 * allFinish is raised on the UI thread. closeWindow sets the stop flag that the walk checks,
 * interrupts the thread and closes the window, and the Closed handler then clears the static
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// SearchTypeFile.xaml 的交互逻辑
    /// </summary>
    public partial class SearchTypeFile : Window
    {
        /// <summary>
        /// Per instance, so stopping one window's scan does not depend on later windows.
        /// GetInstance sets it false on the new window after closing the previous one.
        /// </summary>
        private volatile bool isStop = false;
        /// <summary>
        /// Holds the scan thread started by getFiles; closeWindow interrupts it and sets it to
        /// null.
        /// </summary>
        private Thread thread;

        //定义自定义委托
        public delegate void ALLFINISH(string dir);

        //自定义事件
        public event ALLFINISH allFinish;

        //定义单例对象
        private static SearchTypeFile staticInstance = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SearchTypeFile()
        {
            InitializeComponent();


        }

        /// <summary>
        /// 单例对象返回方法
        /// </summary>
        /// <returns></returns>
        public static SearchTypeFile GetInstance()
        {
            // The first call only creates a window; later calls replace the existing one.
            if (staticInstance == null)
            {
                staticInstance = new SearchTypeFile();
            }
            else
            {
                // Closing the old window also stops its scan, and its Closed handler nulls the
                // static instance before the next line reassigns it.
                staticInstance.closeWindow();
                staticInstance = new SearchTypeFile();
            }
            staticInstance.isStop = false;
            return staticInstance;
        }

        

        /// <summary>
        /// 关键字搜索文件
        /// </summary>
        /// <param name="list">返回的文件列表</param>
        /// <param name="dir">当前路径</param>
        /// <param name="type">文件后缀类型</param>
        /// <param name="keyWord">搜索关键字</param>
        public void getFiles(List<FileInfo> list, string dir, string[] type, string keyWord)
        {
            // Both the search and the completion event run on this thread, so the caller returns
            // at once and the results arrive later through the list and allFinish.
            thread = new Thread(delegate ()
            {
                AddDirFiles(list, dir, type, keyWord);
                //当文件搜索完毕，调用界面关闭委托方法
                try
                {
                    // Marshals onto the window's dispatcher so allFinish handlers can touch UI
                    // elements; exceptions from the invoke or a handler are swallowed.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                  new Action(delegate ()
                  {
                      allFinish(dir);
                  }));
                }
                catch { }
            });
            // As a background thread, it does not keep the process alive if the application exits
            // mid-scan.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 递归收集所有文件
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dir"></param>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        private void AddDirFiles(List<FileInfo> list, string dir, string[] type, string keyWord)
        {
            try
            {
                // A missing or inaccessible path ends this branch quietly, and the catch below
                // also hides errors from unreadable folders.
                if (Directory.Exists(dir) == false)
                    return;
                DirectoryInfo ThisDir = new DirectoryInfo(dir);
                foreach (FileInfo fileInfo in ThisDir.GetFiles())
                {
                    // Each directory level checks the volatile flag, so a stop request ends the
                    // loop at every recursion depth.
                    if (isStop)
                    {
                        break;
                    }
                    //过滤文件类型
                    if (type.Contains(fileInfo.Extension.ToLower()) && fileInfo.Name.Contains(keyWord))
                    {
                        // Lists bound to the UI are changed on the dispatcher thread. The
                        // extension is lowercased with its dot, so type entries must look like
                        // ".txt", while the keyword match is case-sensitive.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                      new Action(delegate ()
                      {
                          list.Add(fileInfo);
                      }));

                    }
                }

                // Subfolders are searched depth-first, after all files in the current folder.
                foreach (DirectoryInfo InfoDir in ThisDir.GetDirectories())
                {
                    if (isStop)
                    {
                        break;
                    }
                    AddDirFiles(list, InfoDir.FullName, type, keyWord);
                }
            }
            catch { }
        }

        /// <summary>
        /// 彻底关闭界面
        /// </summary>
        public void closeWindow()
        {
            isStop = true;
            if (thread != null)
            {
                try
                {
                    // Gives the worker a short window to see isStop and exit before it is
                    // interrupted.
                    Thread.Sleep(100);
                    thread.Interrupt();
                    thread = null;
                }
                catch { }
            }

            this.Close();
        }

        /// <summary>
        /// 窗口关闭单例置空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs for every close, including user closes, so the next GetInstance builds a fresh
            // window.
            if (staticInstance != null)
            {
                staticInstance = null;
            }
        }

        /// <summary>
        /// 屏蔽鼠标点击穿透
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled so it does not bubble further from the grid.
            e.Handled = true;
        }
    }
}
