/*
 * Lock-guarded queue between producer callers and one consumer thread. Add appends under the lock.
 * CopyAndClear and CopyAndClearEx have identical bodies: each takes the whole batch as a new list
 * and empties the queue in one locked step, returning null instead of an empty list. Clearing the
 * returned list does not touch the queue.
 */
using ZalvaLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldaLor.Message
{
    class MessageWrapper<T>
    {
        List<T> msgList = new List<T>();

        public void Add(T message)
        {
            lock (msgList)
            {
                msgList.Add(message);
            }
        }

        public List<T> CopyAndClear()
        {
            // The count is read without the lock as a quick empty test. An item added just after
            // it is picked up on a later call.
            if (msgList.Count <= 0)
            {
                return null;
            }
            List<T> list = null;
            lock (msgList)
            {
                list = new List<T>(msgList.ToArray());
                msgList.Clear();
            }
            return list;
        }

        public List<T> CopyAndClearEx()
        {
            if ( msgList.Count <= 0 )
            {
                return null;
            }
            List<T> list = null;
            lock (msgList)
            {
                list = new List<T>(msgList.ToArray());
                msgList.Clear();
            }
            return list;
        }
    }
}
