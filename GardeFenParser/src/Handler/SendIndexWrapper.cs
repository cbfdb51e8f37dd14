/*
 * Gives each outgoing item a sequence index and writes it as the last six hex digits of a string
 * message, then reads it back from there. On receipt it compares the index with the previously
 * received one to log gaps. The generator and the receive record are separate static counters,
 * each guarded by its own lock.
 */
using Common;
using ZalvaLor;
using System.Text;

namespace GardeFenParser.Handler
{
    /// <summary>
    /// 发送序列号
    /// </summary>
    class SendIndexWrapper
    {
        public static void OnSend(PointItem item)
        {
            if (null == item)
            {
                return;
            }

            // Each call takes the next value from the generator, so calling OnSend twice on one
            // item uses up two indexes.
            item.SendIndex = IndexWrapper.Value;
        }

        public static void OnReceive(PointItem item)
        {
            ReceiveIndexWarpper.OnReceive(item);
        }

        public static  void SetMessageParser(string msg, PointItem item)
        {
            if (null == msg || null == item || msg.Length < 6)
            {
                return;
            }

            // Reads the last six characters as hex; a message ending in 00002A gives index 42.
            // Non-hex trailing text makes ToInt64 throw.
            item.SendIndex = System.Convert.ToInt64(msg.Substring(msg.Length - 6), 16);
        }

        public static void SetMessageCreate(StringBuilder msg, PointItem item)
        {
            if (null == msg || null == item)
            {
                return;
            }

            // Pads to six uppercase hex digits, so 42 becomes 00002A. Values up to 0xFFFFFF fit,
            // and the generator's wrap keeps every index within that range.
            msg.Append(string.Format("{0:X6}", item.SendIndex));
        }

        /// <summary>
        /// 接收序列记录，用于统计丢包
        /// </summary>
        class ReceiveIndexWarpper
        {
            static long lastIndex = 0;
            static object mutex = new object();
            public static void OnReceive(PointItem item)
            {
                string log = null;
                lock (mutex)
                {
                    // A repeat of the last index is accepted as well as the next one. Starting
                    // from 0, a first index of 0 or 1 logs nothing, while 5 logs a gap from 0 to
                    // 5.
                    long index = item.SendIndex;
                    if (index != lastIndex + 1 && index != lastIndex)
                    {
                        log = string.Format("Send Index:lost some index, from {0} to {1}", lastIndex, index);
                    }

                    lastIndex = index;
                }

                if (null == log)
                {
                    return;
                }

                // The log is written after the lock is released, so the lock covers only the
                // comparison and the counter update.
                GlobalConst.DevDebug(log);
            }
        }

        /// <summary>
        /// 发送序列号生成器
        /// </summary>
        class IndexWrapper
        {
            static long Index = 0;
            static object mutex = new object();
            public static long Value
            {
                get
                {
                    lock (mutex)
                    {
                        // Returns the value before advancing it. After 0xfffff0 is handed out the
                        // counter restarts at 0, so every value fits the six hex digits that
                        // SetMessageCreate writes.
                        long index = Index;
                        if (index >= 0xfffff0)      //16进制最大为ffffff
                        {
                            Index = 0;
                        }
                        else
                        {
                            Index++;
                        }

                        return index;
                    }
                }
            }
        }
    }
}
