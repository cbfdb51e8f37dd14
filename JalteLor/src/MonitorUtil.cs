/*
 * Runs a caller-supplied callback once per second on a static DispatcherTimer until StopMonitor
 * stops it. StartMonitor stores the callback and starts the timer, and each tick invokes the
 * callback.
 */
using System;

namespace JalteLor
{
    class MonitorUtil
    {
        private static System.Action _onMointParentProcess;

        /// <summary>
        /// Created when the class is first used, so it binds to that thread's Dispatcher and ticks
        /// only while that dispatcher runs.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer monitorTimer = new System.Windows.Threading.DispatcherTimer();


        private static void StartMonitorParentPorcess()
        {
            monitorTimer.Interval = TimeSpan.FromSeconds(1);
            monitorTimer.Tick += new EventHandler(monitorTimer_Tick);
            monitorTimer.Start();
        }

        public static void StartMonitor(System.Action onMointParentProcess)
        {
            //启动监视父进程的定时器

            _onMointParentProcess = onMointParentProcess;

            StartMonitorParentPorcess();
        }

        private static void monitorTimer_Tick(object sender, EventArgs e)
        {
            _onMointParentProcess.Invoke();
        }

        public static void StopMonitor()
        {
            monitorTimer.Stop();
        }
    }
}
