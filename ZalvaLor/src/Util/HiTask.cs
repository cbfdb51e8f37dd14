/*
 * Runs a caller-supplied loop on one background thread and gives it a queue to read from:
 * producers call Push, and the loop calls Take, which blocks while the queue is empty. Stop pushes
 * the exit object given to Start and waits for the thread, so the loop must return once it takes
 * that object.
 */
using System;
using System.Threading;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 任务队列
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HiTask<T> where T: class
    {
        private Thread thread = null;
        private Action fun = null;
        private bool isRunning = false;
        private bool isWantExit = false;
        private T exitObject = null;
        private HiQueue<T> queue = null;

        public HiTask()
        {
            queue = new HiQueue<T>();
        }

        public HiTask(int defaultLen)
        {
            queue = new HiQueue<T>(defaultLen);
        }

        public void Start(Action onThread, T exitObj )
        {
            exitObject = exitObj;
            fun = onThread;
            thread = new Thread(OnThreadFun);
            // A background thread does not keep the process alive after the foreground threads
            // end.
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            if (null == thread)
            {
                return;
            }
            // The exit object wakes a loop that is blocked in Take; Join then waits until fun
            // returns.
            queue.Push(exitObject);
            thread.Join();
        }

        public void Push(T t)
        {
            queue.Push(t);
        }

        public T Take()
        {
            return queue.Take();
        }

        public bool WantExit
        {
            get
            {
                return isWantExit;
            }
            set
            {
                isWantExit = true;
            }
        }

        public bool Running
        {
            get
            {
                return isRunning;
            }
        }

        /// <summary>
        /// Running reads true from here until fun returns.
        /// </summary>
        private void OnThreadFun()
        {
            isRunning = true;
            isWantExit = false;
            if (null != fun)
            {
                fun();
            }
            isRunning = false;
        }
    }
}
