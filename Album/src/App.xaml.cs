/*
 * Runs as the WPF application object and keeps only one instance running at a time. The
 * constructor configures log4net and subscribes the startup, exit and exception handlers. On
 * startup, a named mutex decides whether this process carries on to load the main window or exits
 * at once. Exceptions on the UI dispatcher are logged and swallowed, while other unhandled
 * exceptions are only logged.
 */
using System;
using System.Threading;
using System.Windows;
using Album.util;
using System.Runtime.InteropServices;

namespace Album
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        private MainWindow main = null;
        private Mutex mutex;


        public App()
        {
            // Closing the window loaded from StartupUri in App_Startup ends the application, even
            // if other windows are still open.
            this.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;

            // With no arguments, log4net reads its settings from the application configuration
            // file.
            log4net.Config.XmlConfigurator.Configure();

            this.Exit += App_Exit;
            this.Startup += new StartupEventHandler(App_Startup);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            //全局异常
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(currentThreadId_Exception);
        }
        #region -- 窗口 API --
         
        [DllImport("user32", CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow(string cls, string win); //查找窗口句柄

        [DllImport("user32")]
        static extern IntPtr SetForegroundWindow(IntPtr hWnd); //置前显示窗口

        [DllImport("user32")]
        static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32")]
        static extern bool OpenIcon(IntPtr hWnd);

        private byte[] sendData = null;
        #endregion
        #region -- 程序退出 --
        private void App_Exit(object sender, ExitEventArgs e)
        {
        }
        #endregion

        //全局异常
        void currentThreadId_Exception(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog("currentThreadId_Exception全局异常" + e.Exception.StackTrace.ToString());
            // Marking the exception handled keeps the dispatcher running, so the app continues
            // after the stack trace is logged.
            e.Handled = true;
        }
        //全局异常
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This handler only logs, and the runtime still terminates the process after this
            // event.
            LogHelper.WriteLog("currentThreadId_Exception全局异常：" + ((Exception)e.ExceptionObject).StackTrace.ToString());
        }
        /// <summary>
        /// 程序启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void App_Startup(object sender, StartupEventArgs e)
        {
            //首先判断是否重复启动，如果重复则直接退出
            bool ret;

            // ret is true only when this call created the mutex named "Album", so a second
            // instance gets false and exits.
            mutex = new Mutex(true, "Album", out ret);
            string[] args = e.Args;
           
            if (!ret)
            {
                Environment.Exit(0);
                this.Shutdown();
            }
            else
            {
                // WPF loads this window after Startup returns, and it becomes the main window.
                StartupUri = new Uri("Mainwindow.xaml", UriKind.Relative);
            }
        }
    }
}
