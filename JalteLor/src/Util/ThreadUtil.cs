/*
 * Creates, starts and returns DispatcherTimers bound to the calling thread's Dispatcher, so their
 * Tick handlers run on that thread. Callers keep the returned timer in order to stop it.
 */
using System;
using System.Windows.Threading;

namespace JalteLor.Util
{
    class ThreadUtil
    {
        /// <summary>
        /// 启动DispatcherTimer
        /// </summary>
        /// <param name="handle">事件响应函数</param>
        public static DispatcherTimer StartDispatcherTimer(double seconds, EventHandler handle)
        {
            // The interval is given in seconds as a double, so 0.5 gives a 500 ms interval.
            DispatcherTimer m_Timer = new DispatcherTimer();
            m_Timer.Interval = TimeSpan.FromSeconds(seconds);
            m_Timer.Tick += handle;

            m_Timer.Start();
            return m_Timer;
        }

        public static DispatcherTimer StartDispatcherTimerByMilliSeconds(int milliSeconds, Action<DispatcherTimer, EventArgs> handle, bool isEnable = false)
        {
            DispatcherTimer m_Timer = new DispatcherTimer();
            m_Timer.Interval = TimeSpan.FromMilliseconds(milliSeconds);
            // The wrapper casts sender back to DispatcherTimer, so the handler receives the timer
            // itself and can stop it from inside a tick. A null handle makes each tick do nothing.
            m_Timer.Tick += (sender, eventArg) =>
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (null == timer)
                {
                    return;
                }
                if (null != handle)
                {
                    handle(timer, eventArg);
                }
            };
            // Both branches start the timer: setting IsEnabled to true has the same effect as
            // calling Start.
            if (isEnable)
            {
                m_Timer.IsEnabled = isEnable;
            }
            else
            {
                m_Timer.Start();
            }
            return m_Timer;
        }

        public static DispatcherTimer StartDispatcherTimerEx(double seconds, Action<DispatcherTimer, EventArgs> handle)
        {
            DispatcherTimer m_Timer = new DispatcherTimer();
            // Ticks every given number of seconds.
            m_Timer.Interval = TimeSpan.FromSeconds(seconds);
            // The same wrapper as the millisecond version, but with the interval given in seconds.
            m_Timer.Tick += (sender, eventArg) =>
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (null == timer)
                {
                    return;
                }
                if (null != handle)
                {
                    handle(timer, eventArg);
                }
            };

            m_Timer.Start();
            return m_Timer;
        }

        private static void OnDispatcherTimer(object sender, EventArgs e)
        {
        }
    }
}
