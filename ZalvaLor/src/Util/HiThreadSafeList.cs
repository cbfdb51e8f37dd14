/*
 * A list guarded by a ReaderWriterLockSlim. Count, OnList, Exist and Foreach with an Action take
 * the read lock and may run at the same time, while Add, Remove, Clear and Foreach with a Func
 * take the write lock and run alone. Add refuses items that are already present, so the list holds
 * no duplicates as long as it is changed only through these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 线程安全的ReadWrite允许多线程读同时执行;但是写只允许一个线程执行
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HiThreadSafeList<T>
    {
        /// <summary>
        /// Built with the default constructor, which allows no recursion, so a callback that calls
        /// back into this list on the same thread gets a LockRecursionException.
        /// </summary>
        System.Threading.ReaderWriterLockSlim _LockSlim = new System.Threading.ReaderWriterLockSlim();

        private object mutex = new object();
        private List<T> list = null;

        public HiThreadSafeList()
        {
            list = new List<T>();
        }

        public HiThreadSafeList(int defaultCount)
        {
            list = new List<T>(defaultCount);
        }

        /// <summary>
        /// Contains scans the whole list, so each Add takes time in proportion to Count.
        /// </summary>
        public bool Add(T t)
        {
            try
            {
                _LockSlim.EnterWriteLock();
                if (list.Contains(t))
                {
                    return false;
                }
                list.Add(t);
                return true;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        public bool Remove(T t)
        {
            try
            {
                _LockSlim.EnterWriteLock();
                if (!list.Contains(t))
                {
                    return false;
                }
                list.Remove(t);
                return true;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        public void Clear()
        {
            try
            {
                _LockSlim.EnterWriteLock();
                list.Clear();
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        public int Count
        {
            get
            {
                try
                {
                    _LockSlim.EnterReadLock();
                    return list.Count;
                }
                finally
                {
                    _LockSlim.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// 允许在回调函数中remove item,并将该item从列表中删除
        /// </summary>
        /// <param name="callback"></param>
        public void Foreach(Func<T, bool> callback)
        {
            if (null == callback)
            {
                return;
            }
            try
            {
                _LockSlim.EnterWriteLock();
                // list.Remove drops the first equal element, which is the one at j because Add
                // keeps duplicates out; j-- then makes the loop read index j again, which now
                // holds the next item. Example: for x, y, z with true for y, y is removed and j
                // goes from 1 to 0 and then back to 1, which is z.
                for (int j = 0; j < list.Count; j++)
                {
                    bool b = callback(list[j]);
                    if(b)
                    {
                        list.Remove(list[j]);
                        j--;
                    }
                }
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="callback"></param>
        public void OnList(Action<List<T>> callback)
        {
            if (null == callback)
            {
                return;
            }
            try
            {
                _LockSlim.EnterReadLock();
                // The callback receives the internal list itself, not a copy, while only the read
                // lock is held, so it should only read the list and should not keep the reference
                // after it returns.
                callback(list);
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
        }


        public void Foreach(Action<T> callback)
        {
            if (null == callback)
            {
                return;
            }
            try
            {
                _LockSlim.EnterReadLock();
                foreach(T t in list)
                {
                    callback(t);
                }
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Stops at the first item the predicate accepts; the finally block still releases the read
        /// lock on that early return.
        /// </summary>
        public bool Exist(Func<T, bool> callback)
        {
            if (null == callback)
            {
                return false;
            }
            try
            {
                _LockSlim.EnterReadLock();
                foreach (T t in list)
                {
                    if(callback(t))
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
        }
    }

}
