/*
 * Starts the WPF application: it sets up logging, holds a named mutex, records the UI thread and
 * builds the main window, sizing it from command-line arguments. It also hooks the dispatcher and
 * AppDomain exception events so failures are logged. On startup it resets a system menu-alignment
 * flag through reflection. A UDP helper sends text to a local address on the window's connect
 * port.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using Common;
using ZalvaLor;
using ZalvaLor.Util;
using GardeFenControl;

namespace JalteLor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 实例互斥体
        /// </summary>
        Mutex mutex;
        /// <summary>
        /// 主窗体
        /// </summary>
        private MainWindow main = null;

        /// <summary>
        /// Holds the bytes of the last message sent by sendMsg, encoded with Encoding.Default.
        /// </summary>
        byte[] sendData = null;

        /// <summary>
        /// init app
        /// </summary>
        public App()
        {
            // Application_Startup runs when base.OnStartup raises the Startup event inside the
            // OnStartup override below.
            this.Startup += new StartupEventHandler(Application_Startup);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            App.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(currentThreadId_Exception);
        }

        /// <summary>
        /// 当前线程异常
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        void currentThreadId_Exception(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                GlobalConst.LogError(string.Format("Error encountered for current dispatcher!exception:{0}, Environment.NewLine:{1}, Environment stack:{2},  exception stack:{3}", e.Exception, Environment.NewLine, Environment.StackTrace, e.Exception.StackTrace));
                // Marking the exception handled keeps the dispatcher running instead of ending the
                // app.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                GlobalConst.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 当前domain异常
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // This handler only logs; it does not mark the exception handled as the dispatcher
                // handler does.
                GlobalConst.LogError(string.Format("Error unhandle for current domain!.NewLine:{0},Environment stack:{1},exception:{2} ", Environment.NewLine, Environment.StackTrace, e.ExceptionObject.ToString()));
            }
            catch (Exception ex)
            {
                GlobalConst.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// show
        /// </summary>
        public void showWindow()
        {
            // Only writes a debug line; no window is shown or activated here.
            GlobalConst.DevDebug(@"more than 1 instance started,exit process");
        }

        /// <summary>
        /// 启动函数
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Configures log4net before any GlobalConst logging call below.
            log4net.Config.XmlConfigurator.Configure();

            //获得互斥体   和之前程序的判断如果是重复的则不能启动
            bool createdNew;
            // The mutex is kept in a field so it stays referenced for the life of the app;
            // createdNew is false when another process already holds this name.
            mutex = new Mutex(true, "TalmeRaWhiteBoardNote", out createdNew);
            bool initSingle = false;
            if (!createdNew && initSingle)//没有互斥体新建  也就是第二套程序  多余的
            {
                GlobalConst.DevDebug(@"more than 1 instance started,exit process");
                Environment.Exit(0);
                this.Shutdown();
                return;
            }

            // Records the UI thread's managed ID so UIUtil can check which thread it is on.
            UIUtil.MainThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            string[] args = e.Args;
            MainWindow.OnStartForLocal(args);

            try
            {
                // With no arguments the window opens resizable at its default position and size.
                if (e.Args.Length == 0)
                {
                    main = new MainWindow();
                    main.ResizeMode = ResizeMode.CanResize;
                    main.Show();
                }
                else if (e.Args[0] == "local")
                {
                    main = new MainWindow();
                    main.ResizeMode = ResizeMode.CanResize;
                    main.Show();

                    // With "local" the geometry comes from args 3 to 6. For example, "local a b 10
                    // 20 800 600" gives Left 10, Top 20, Width 800, Height 600, and
                    // menuUpMoveHeight also 600.
                    if (e.Args.Length >= 7)
                    {
                        main.Left = int.Parse(e.Args[3]);
                        main.Top = int.Parse(e.Args[4]);
                        main.Width = int.Parse(e.Args[5]);
                        main.Height = int.Parse(e.Args[6]);
                    }
                    if (e.Args.Length >= 7)
                    {
                        main.menuUpMoveHeight = int.Parse(e.Args[6]);
                    }
                }
                else
                {
                    main = new MainWindow();

                    main.ResizeMode = ResizeMode.CanResize;
                    // Here the geometry comes from args 2 to 5, and menuUpMoveHeight from args[6]
                    // only when there are seven arguments. The window is shown after it is
                    // positioned.
                    if (e.Args.Length >= 6)
                    {
                        main.Left = int.Parse(e.Args[2]);
                        main.Top = int.Parse(e.Args[3]);
                        main.Width = int.Parse(e.Args[4]);
                        main.Height = int.Parse(e.Args[5]);
                    }
                    if (e.Args.Length >= 7)
                    {
                        main.menuUpMoveHeight = int.Parse(e.Args[6]);
                    }
                    main.Show();
                }
            }
            catch
            {
                // Any parse failure, such as a non-numeric size, ends the process rather than
                // opening a window.
                Environment.Exit(0);
                this.Shutdown();
            }
        }

        private void sendMsg(string str)
        {
            UdpClient udpcSend = null;
            // Expects the host name to resolve to at least two addresses. The send tries the
            // second one first and falls back to the first.
            IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
            IPAddress ipadress = ips[1];
            int port = main.ConnectPort;
            IPEndPoint edpoint = new IPEndPoint(ipadress, port);
            // Encoding.Default is the system ANSI code page, so the receiver must decode with the
            // same encoding.
            sendData = Encoding.Default.GetBytes(str);
            udpcSend = new UdpClient();            
            try
            {
                udpcSend.Send(sendData, sendData.Length, edpoint);
            }
            catch (SocketException ex)
            {
                if (ex != null)
                {
                    // The retry uses the same port and payload. An error from it is not caught
                    // here.
                    ipadress = ips[0];
                    edpoint = new IPEndPoint(ipadress, port);
                    udpcSend.Send(sendData, sendData.Length, edpoint);
                }
            }
            LogHelper.Info(str);
            udpcSend.Close();
        }      

        /// <summary>
        /// 修复菜单不关闭的问题
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The base call raises Startup first, so FixPopupBug runs after the main window is
            // shown.
            base.OnStartup(e);
            FixPopupBug();
        }
        /// <summary>
        /// 修复菜单不关闭的问题
        /// </summary>
        public static void FixPopupBug()
        {
            // When MenuDropAlignment is true, menus and popups open aligned to the right edge of
            // their anchor.
            bool dropAlignment = System.Windows.SystemParameters.MenuDropAlignment;
            if (dropAlignment)
            {
                Type t = typeof(System.Windows.SystemParameters);
                System.Reflection.FieldInfo field = t.GetField("_menuDropAlignment",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Static);
                // Writes false into the private static backing field, so later reads of
                // MenuDropAlignment in this process return the left-aligned setting.
                field.SetValue(null, false);
            }
        }

    }
}
