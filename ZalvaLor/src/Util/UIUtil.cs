/*
 * Runs actions on the WPF UI thread. OnDispatcher calls the action directly when the current
 * thread id equals MainThreadID, and otherwise blocks in Dispatcher.Invoke; BeginDispatcher always
 * queues the action without waiting. Every action is wrapped so that any exception is logged and
 * then rethrown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Common;

namespace ZalvaLor.Util
{
    public class UIUtil
    {
        private static int mainThreadId;

        private UIUtil()
        {
        }

        public static void OnDispatcher(Action action)
        {
            if (IsMainThread())
            {
                OnException(action);
            }
            else
                Application.Current.Dispatcher.Invoke(() => { OnException(action); });
        }

        /// <summary>
        /// The thread test compares against MainThreadID, not against the thread of the given
        /// object's dispatcher.
        /// </summary>
        public static void OnDispatcher(DispatcherObject dispatcher, Action action)
        {
            if (IsMainThread())
            {
                OnException(action);
            }
            else
                dispatcher.Dispatcher.Invoke(() => { OnException(action); });
        }

        public static void BeginDispatcher(DispatcherObject dispatcher, Action action)
        {

            dispatcher.Dispatcher.BeginInvoke(new Action(() => { OnException(action); }));
        }

        private static bool IsMainThread()
        {
            if (Thread.CurrentThread.ManagedThreadId == MainThreadID)
            {
                return true;
            }
            return false;
        }

        private static void OnException(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw e;
            }
        }

        /// <summary>
        /// Must be set to the UI thread's ManagedThreadId for OnDispatcher to take its direct path.
        /// </summary>
        public static int MainThreadID { get => mainThreadId; set => mainThreadId = value; }
    }
}
