/*
 * Lock-guarded list that producers append to and a consumer drains one batch at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldaLor.Message
{
    class MessageWrapper<T>
    {
        private List<T> msgList = new List<T>();

        public void Add(T message)
        {
            lock (msgList)
            {
                msgList.Add(message);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing is queued; otherwise copies and
        /// empties the list under the lock, so items added afterwards land in the next batch.
        /// </summary>
        public List<T> CopyAndClear()
        {
            if (msgList.Count <= 0)
                return null;

            List<T> copyMsgList = null;
            lock (msgList)
            {
                copyMsgList = new List<T>(msgList.ToArray());
                msgList.Clear();
            }
            return copyMsgList;
        }

        /// <summary>
        /// Behaves exactly like CopyAndClear.
        /// </summary>
        public List<T> CopyAndClearEx()
        {
            if (msgList.Count <= 0)
                return null;

            List<T> copyMsgList = null;
            lock (msgList)
            {
                copyMsgList = new List<T>(msgList.ToArray());
                msgList.Clear();
            }
            return copyMsgList;
        }
    }
}
