/*
 * Extension helpers that make adding to and removing from dictionaries, collections and WPF
 * UIElementCollection tolerant of keys or items that are already present or already absent, so
 * callers can skip their own Contains checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;


namespace ZalvaLor
{
    static class HiDictUtil
    {
        /// <summary>
        /// Replaces any existing entry for k with v, because dict.Add alone would throw
        /// ArgumentException on a duplicate key.
        /// </summary>
        public static void RemoveAndAdd<K, V>(this IDictionary<K, V> dict, K k, V v)
        {
            if (dict.ContainsKey(k))
            {
                dict.Remove(k);
            }
            dict.Add(k, v);
        }

        public static void RemoveIfExist<K,V>(this IDictionary<K, V> dict, K k)
        {
            if (dict.ContainsKey(k))
            {
                dict.Remove(k);
            }
        }

        /// <summary>
        /// A null item returns at once, before Contains or Remove is reached.
        /// </summary>
        public static void RemoveIfExist<T>(this ICollection<T> collection, T t) where T : class
        {
            if (null == t)
            {
                return;
            }
            if (collection.Contains(t))
            {
                collection.Remove(t);
            }
        }


        public static void RemoveIfExist<T>(this UIElementCollection collection,  T path) where T: UIElement
        {
            if (null == path)
            {
                return;
            }
            if (collection.Contains(path))
            {
                collection.Remove(path);
            }
        }

        public static void AddIfNotExist<T>(this ICollection<T> collection, T t) where T : class
        {
            if (null == t)
            {
                return;
            }
            if (!collection.Contains(t))
            {
                collection.Add(t);
            }
        }


        /// <summary>
        /// An existing key has its value overwritten with v, and a missing key is added, so after
        /// the call dict[k] equals v either way.
        /// </summary>
        public static void AddIfNotExist<K, V>(this IDictionary<K, V> dict, K k, V v)
        {

            if (dict.ContainsKey(k))
            {
                dict[k] = v;
            }
            else
            {
                dict.Add(k, v);
            }
        }

        /// <summary>
        /// Skips null and any element already among the children, so repeated calls through this
        /// method add an element only once.
        /// </summary>
        public static void AddIfNotExist<T>(this UIElementCollection collection, T path) where T : UIElement
        {
            if (null == path)
            {
                return;
            }
            if (!collection.Contains(path))
            {
                collection.Add(path);
            }
        }
    }
}
