/*
 * Starts the application as a single instance once a touch device is ready. The constructor blocks
 * in WaitInitUsb, which polls CheckTouch between sleeps, and only then wires the Startup handler
 * and the two global exception loggers. Application_Startup configures log4net and takes the named
 * mutex, and the process exits if another copy holds it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalteLor
{
    public partial class App : Application
    {
        private Mutex mutex;

        /// <summary>
        /// Runs before any window exists, so the touch wait delays the whole startup on this
        /// thread.
        /// </summary>
        public App()
        {
            WaitInitUsb();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            Startup += Application_Startup;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.Current.DispatcherUnhandledException += currentThreadId_Exception;
        }

        private void currentThreadId_Exception(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Common.GlobalConst.SAGER_REC_LOG("currentThreadId_Exception全局异常：" + e.Exception.StackTrace.ToString(), Common.GlobalConst.DebugLevelType.Error);
            // Marking the exception handled keeps the dispatcher running, so UI-thread exceptions
            // are only logged and the app carries on.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs the stack trace; this handler does not stop the process from ending.
            Common.GlobalConst.SAGER_REC_LOG("CurrentDomain_UnhandledException全局异常：" + ((Exception)e.ExceptionObject).StackTrace.ToString(), Common.GlobalConst.DebugLevelType.Error);
        }

        /// <summary>
        /// Called by SingleInstanceApplicationWrapper when a second copy is started.
        /// </summary>
        public void showWindow()
        {
            Common.GlobalConst.DevDebug(@"more than 1 instance started,exit process");
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();
            bool createdNew;
            // The named mutex is held in a field for the app's lifetime. createdNew is false when
            // another process already owns "JalteLor", and then this copy exits at once.
            mutex = new Mutex(true, "JalteLor", out createdNew);
            if (!createdNew)
            {
                Common.GlobalConst.SAGER_REC_LOG("已有一个白板程序实例运行", Common.GlobalConst.DebugLevelType.Error);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Waits longer just after boot. TickCount is milliseconds since system start, so remaining
        /// is what is left of the first 30 seconds of uptime. At 10000 ms uptime it is 20000 and
        /// the first sleep is capped at 15000; at 40000 ms it is negative and becomes 5000.
        /// </summary>
        private static void WaitInitUsb()
        {
            int tickCount = Environment.TickCount;
            int maxWait = 15000;
            int remaining = 30000 - tickCount;
            Exception exception = null;
            if (!CheckTouch(out exception))
            {
                remaining = remaining <= 0 ? 5000 : remaining;
                if (remaining > 0)
                {
                    Thread.Sleep(Math.Min(remaining, maxWait));
                    int retries = 0;
                    // CheckTouch runs up to seven more times, with a 2000 ms sleep after each of
                    // the first six failures, so at most 12 more seconds.
                    while (!CheckTouch(out exception) && retries <= 5)
                    {
                        Thread.Sleep(2000);
                        retries++;
                    }
                }
            }
        }

        /// <summary>
        /// True when any tablet device has a stylus device and a positive width. The size is read
        /// by reflection from non-public TabletDeviceImpl and TabletSize; the device itself is used
        /// if TabletDeviceImpl is absent, and a device without a Size is skipped. On an exception
        /// it fills the out parameter and returns false.
        /// </summary>
        private static bool CheckTouch(out Exception exception)
        {
            exception = null;
            bool found = false;
            try
            {
                foreach (TabletDevice device in (IEnumerable)Tablet.TabletDevices)
                {
                    PropertyInfo implProperty = device.GetType().GetProperty("TabletDeviceImpl", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);
                    object impl = implProperty == null ? device : implProperty.GetValue(device);
                    PropertyInfo sizeProperty = impl.GetType().GetProperty("TabletSize", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);
                    object sizeValue = null;
                    if (sizeProperty != null)
                    {
                        sizeValue = sizeProperty.GetValue(impl, null);
                    }
                    if (sizeValue is Size)
                    {
                        Size size = (Size)sizeValue;
                        if (device.StylusDevices.Count > 0 && size.Width > 0d)
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        return found;
                    }
                }
                return found;
            }
            catch (Exception ex)
            {
                exception = ex;
                return found;
            }
        }
    }
}
