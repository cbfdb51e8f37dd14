/*
 * A dictionary wrapper in which every operation takes one shared lock. Add and Remove report
 * whether they changed anything, and two locked iteration helpers are provided, one of which lets
 * the callback choose entries to delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 线程安全的字典
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="V"></typeparam>
    public class HiThreadSafeDict<K, V>
    {
        private object mutex = new object();
        private Dictionary<K, V> map = null;

        public HiThreadSafeDict()
        {
            map = new Dictionary<K, V>();
        }

        public HiThreadSafeDict(int defaultCount)
        {
            map = new Dictionary<K, V>(defaultCount);
        }

        /// <summary>
        /// When k is already present, returns false and leaves the stored value unchanged, instead
        /// of the ArgumentException that Dictionary.Add would throw.
        /// </summary>
        public bool Add(K k, V v)
        {
            lock (mutex)
            {
                if (map.ContainsKey(k))
                {
                    return false;
                }
                map.Add(k, v);
                return true;
            }
        }

        /// <summary>
        /// Removing and then adding gives the same result as assigning through the indexer: after
        /// the call, k maps to v.
        /// </summary>
        public void AddOrEdit(K k, V v)
        {
            lock (mutex)
            {
                if(map.ContainsKey(k))
                {
                    map.Remove(k);
                }
                map.Add(k, v);
            }
        }

        public bool Remove(K k)
        {
            lock (mutex)
            {
                if (map.ContainsKey(k))
                {
                    V v = map[k];
                    map.Remove(k);
                    return true;
                }
                return false;
            }
        }

        public void Clear()
        {
            lock (mutex)
            {
                map.Clear();
            }
        }

        public int Count
        {
            get
            {
                lock (mutex)
                {
                    return map.Count;
                }
            }
        }

        /// <summary>
        /// Delegates to Enumerable.Last over the dictionary, which throws InvalidOperationException
        /// when the dictionary is empty.
        /// </summary>
        public KeyValuePair<K, V> Last()
        {
            lock(mutex)
            {
                return map.Last();
            }
        }

        public bool ContainsKey(K k)
        {
            lock (mutex)
            {
                return map.ContainsKey(k);
            }
        }


        public V Get(K k, V defaultValue)
        {
            lock(mutex)
            {
                if (!map.ContainsKey(k))
                {
                    return defaultValue;
                }
                return map[k];
            }
        }

        /// <summary>
        /// Iterates over a copy of the keys so that removing entries does not break the loop; a
        /// callback that returns true removes that entry. Example: for keys a, b, c with true for
        /// a, a leaves both the map and the copy, j drops to -1 and then steps to 0, which now
        /// holds b.
        /// </summary>
        public void ForeachByRemove(Func<K, V, bool> callback)
        {
            if (null == callback)
            {
                return;
            }
            lock(mutex)
            {
                List<K> keys = new List<K>(map.Keys);
                for (int j = 0; j < keys.Count; j++)
                {
                    bool b = callback(keys[j], map[keys[j]]);
                    if(b)
                    {
                        map.Remove(keys[j]);
                        keys.Remove(keys[j]);
                        j--;
                    }
                }
            }
        }

        public void Foreach(Action<K,V> callback)
        {
            if (null == callback)
            {
                return;
            }
            // The callback runs during enumeration of the live map, so adding or removing through
            // this dictionary from inside it makes Dictionary throw InvalidOperationException.
            lock (mutex)
            {
                foreach(KeyValuePair<K, V> pair in map)
                {
                    callback(pair.Key, pair.Value);
                }
            }
        }
    }
}
