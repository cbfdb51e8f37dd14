/*
 * Nests MyList, a List<T> whose Add, Insert, Remove, indexer and Clear are hidden with versions
 * that raise events. Add and Insert raise AddInform and a successful Remove raises RemoveInform,
 * each passing the item as sender. Clear and a changed indexer value raise PropertyChanged with
 * the index as the property name. Because these members hide List<T> members with new instead of
 * overriding them, calls made through a List<T> or IList<T> reference raise no events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Album.util
{
    public class InheritClass
    {
        #region MyList
        public class MyList<T> : List<T>, INotifyPropertyChanged
        {
            /// <summary>
            /// Serializes Add, Insert, Remove and Clear, and their handlers also run while it is
            /// held; the indexer is not locked.
            /// </summary>
            private object ThreadLocker = new object();
            public event EventHandler AddInform = null;
            public event EventHandler RemoveInform = null;
            public event PropertyChangedEventHandler PropertyChanged = null;

            new public void Add(T item)
            {
                lock (ThreadLocker)
                {
                    base.Add(item);
                    if (AddInform != null)
                    {
                        AddInform(item, null);
                    }
                }
            }
            new public void Insert(int Index, T item)
            {
                lock (ThreadLocker)
                {
                    base.Insert(Index, item);
                    if (AddInform != null)
                    {
                        AddInform(item, null);
                    }
                }
            }


            /// <summary>
            /// Returns false and raises nothing when the item is absent, and only the first equal
            /// item is removed.
            /// </summary>
            new public bool Remove(T item)
            {
                lock (ThreadLocker)
                {
                    bool removeSuccess = base.Remove(item);
                    if (removeSuccess)
                    {
                        if (RemoveInform != null) RemoveInform(item, null);
                        return true;
                    }
                    return false;
                }
            }

            new public T this[int index]
            {
                get
                {
                    return base[index];
                }
                set
                {
                    // The event fires before the new value is stored, so a handler that reads
                    // this[index] still sees the old value.
                    if (!EqualityComparer<T>.Default.Equals(this[index], value))
                    {
                        if (PropertyChanged != null)
                        {
                            // For example, changing the element at index 3 raises PropertyChanged
                            // with "3".
                            NotifyPropertyChanged((index).ToString());
                        }
                    }
                    base[index] = value;
                }
            }

            new public void Clear()
            {
                lock (ThreadLocker)
                {
                    base.Clear();
                    // "-1" names no index and stands for the whole list being emptied.
                    NotifyPropertyChanged((-1).ToString());
                }
            }

            

            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    PropertyChanged(this, e);
                }
            }
        }
        #endregion
    }
}
