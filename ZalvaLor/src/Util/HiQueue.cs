/*
 * A blocking FIFO queue shared between threads. Push enqueues an item and wakes one waiting taker,
 * and Take waits on the same monitor while the queue is empty.
 */
using System.Collections.Generic;
using System.Threading;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 线程安全的队列
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class HiQueue<T> where T: class
    {
        private Queue<T> queue;
        public HiQueue()
        {
            queue = new Queue<T>();
        }

        /// <summary>
        /// The initial capacity is clamped: values below 10 become 10, and values above 102400
        /// become 5120.
        /// </summary>
        public HiQueue(int  defaultLen)
        {
            if(defaultLen<10)
            {
                defaultLen = 10;
            }
            if(defaultLen>102400)
            {
                defaultLen = 5120;
            }
            queue = new Queue<T>(defaultLen);
        }

        private object mutex = new object();

        /// <summary>
        /// When the queue is empty, Monitor.Wait releases mutex until a Push pulses it, then takes
        /// the lock back before dequeuing.
        /// </summary>
        public T Take()
        {
            Monitor.Enter(mutex);
            T value = null;
            try
            {
                if (queue.Count > 0)
                {
                    value = queue.Dequeue();
                }
                else
                {
                    Monitor.Wait(mutex);
                    value = queue.Dequeue();
                }
            }
            finally
            {
                Monitor.Exit(mutex);
            }
            return value;
        }

        public void Push(T t)
        {
            Monitor.Enter(mutex);
            queue.Enqueue(t);
            Monitor.Pulse(mutex);
            Monitor.Exit(mutex);
        }
    }
}
