/*
 * A lock-protected map that fills itself on demand. GetValue returns a stored value, or builds one
 * with the creator callback, stores it and returns it; when no creator is given it falls back to a
 * fixed default.
 */
using Common;
using System;
using System.Collections.Generic;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 线程安全的字典
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="T"></typeparam>
    public sealed class HiMap<K, T>
    {
        private T defaultValue;
        private Func<K, T> creator = null;
        public HiMap(T defaultValue, Func<K, T> creator)
        {
            this.defaultValue = defaultValue;
            this.creator = creator;
        }

        private object mutex = new object();

        private IDictionary<K, T> map = new Dictionary<K, T>();

        public void Add(K k, T t)
        {
            // The first check returns early in the common case; it is repeated under the lock
            // so that a concurrent Add cannot insert a duplicate key.
            if (Exist(k))
            {
                return;
            }

            lock (mutex)
            {
                if (Exist(k))
                {
                    return;
                }
                map.Add(k, t);
            }
        }

        public bool Exist(K k)
        {
            lock (mutex)
            {
                return map.ContainsKey(k);
            }
        }

        /// <summary>
        /// The creator runs outside the lock, so it may call back into this map, but two threads
        /// can then create a value for the same key. The re-check below keeps whichever value was
        /// stored first. Without a creator the default is returned and nothing is stored.
        /// </summary>
        public T GetValue(K k)
        {
            lock (mutex)
            {
                T found;
                if (map.TryGetValue(k, out found))
                {
                    return found;
                }
            }

            if (null == creator)
            {
                return defaultValue ;
            }
            T t = creator(k);
            lock (mutex)
            {
                // Exist takes mutex again, but Monitor locks are re-entrant, so the thread already
                // holding it is not blocked.
                if (Exist(k))
                {
                    return map[k];
                }
                // This only logs and the insertion still happens; every insert made while more
                // than 50 entries are held logs again.
                if (map.Count > 50)
                {
                    Common.GlobalConst.LogError("HiMap<K, T>: count > 50, K:" + k.ToString() + ";T:" + t.ToString());
                }
                map.Add(k, t);
                return t;
            }
        }



        /// <summary>
        /// Returns the internal dictionary itself, so reads and writes through it do not take
        /// mutex.
        /// </summary>
        public IDictionary<K, T> Map
        {
            get 
            { 
                return map; 
            }
        }

    }

}
