/*
 * Stamps outgoing points with a MAC, a send time and a sequence index, and writes the time and
 * index as a fixed-width hex trailer. On receipt it parses the trailer back and logs delays and
 * index gaps. Senders call BeforeSend and then BeforeCreateSendMessage, so the values exist before
 * they are written. Receivers call OnParserReceiveMessage and then BeforeHandleRemoteMessage. The
 * trailer is 12 hex digits of time followed by 6 of index, which is why the parsers count back
 * from the last character.
 */
using Common;
using ZalvaLor;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;

namespace ZaldaLor.Draw
{
    /// <summary>
    /// 远端消息处理者
    /// </summary>
    public class RemoteHandler
    {
        /// <summary>
        /// 消息创建之前
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        public static void BeforeCreateSendMessage(StringBuilder msg, PointItem item)
        {

            // Time must be appended before index, because the parsers take the index from the last
            // 6 characters and the time from the 12 before them.
            SendTimeWrapper.SetMessageCreate(msg, item);
            SendIndexWrapper.SetMessageCreate(msg, item);
        }

        /// <summary>
        /// 发送之前
        /// </summary>
        /// <param name="item"></param>
        public static void BeforeSend(PointItem item)
        {
            // The MAC comes from the value that ClassProxy.MAC stores on PointItemUtil.
            item.Mac = PointItemUtil.MAC;
            SendTimeWrapper.OnSend(item);
            SendIndexWrapper.OnSend(item);
        }

        /// <summary>
        /// 解析出接收端消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        public static void OnParserReceiveMessage(string msg, PointItem item)
        {
            SendTimeWrapper.SetMessageParser(msg, item);
            SendIndexWrapper.SetMessageParser(msg, item);
        }

        /// <summary>
        /// 远端消息处理之前
        /// </summary>
        /// <param name="item"></param>
        public static void BeforeHandleRemoteMessage(PointItem item)
        {
            SendTimeWrapper.OnReceive(item);
            SendIndexWrapper.OnReceive(item);
        }

        /// <summary>
        /// Last index seen by LogLocalRemoteDelayAndLost. It starts at 0, so 1 is the first index
        /// that logs no gap.
        /// </summary>
        private static long lastIndex = 0;
        public static void LogLocalRemoteDelayAndLost(long index, long sendTime, int msgLength)
        {
            // Logs when more than 500 passes between sendTime and now. It also logs when the index
            // does not follow the previous one, for example 4 then 6.
            long delay = DateTimeUtil.CurMillSeconds - sendTime;
            if (delay > 500)
            {
                GlobalConst.LogError("Local Remote Test:Remote Point delay > 300, delay is " + delay + ";msgLength:" + msgLength);
            }
            if (lastIndex + 1 != index)
            {
                GlobalConst.LogError(string.Format("Local Remote Test:Send Index:lost some index, from {0} to {1}", lastIndex, index));
            }
            lastIndex = index;
        }
    }

    /// <summary>
    /// 消息索引包裹器
    /// </summary>
    class SendIndexWrapper
    {
        /// <summary>
        /// 发送端发送时设置
        /// </summary>
        /// <param name="item"></param>
        internal static void OnSend(PointItem item)
        {
            if (null == item)
            {
                return;
            }
            item.SendIndex = IndexWrapper.Value;

        }

        /// <summary>
        /// 接收到远端消息
        /// </summary>
        /// <param name="item"></param>
        internal static void OnReceive(PointItem item)
        {
            ReceiveIndexWarpper.OnReceive(item);
        }

        /// <summary>
        /// 设置消息先清解析器消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        internal static void SetMessageParser(string msg, PointItem item)
        {
            // Needs at least 6 characters; a trailer ending in "00002A" gives index 42. Non-hex
            // text makes Convert throw.
            if ((null == msg || null == item) || msg.Length < 6)
            {
                return;
            }
            item.SendIndex = System.Convert.ToInt64(msg.Substring(msg.Length - 6), 16);
        }

        /// <summary>
        /// 设置消息先消息构造器
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        internal static void SetMessageCreate(StringBuilder msg, PointItem item)
        {
            if (msg == null || null == item)
            {
                return;
            }
            // X6 pads to six hex digits. IndexWrapper keeps values at or below 16777200, within
            // the six-digit maximum of 16777215.
            msg.Append(string.Format("{0:X6}", item.SendIndex));
        }

        /// <summary>
        /// 接收端索引
        /// </summary>
        class ReceiveIndexWarpper
        {
            private static long lastIndex = 0;
            private static object mutex = new object();

            internal static void OnReceive(PointItem item)
            {
                string msg = null;
                long index;
                lock (mutex)
                {
                    index = item.SendIndex;
                    // Seeing the same index again counts as no gap. With last index 5, a 5 or a 6
                    // passes quietly, while 8 logs "from 5 to 8". When the sender wraps to 0, one
                    // gap is logged.
                    if (index != lastIndex + 1 && index != lastIndex)
                    {
                        msg = string.Format("Send Index:lost some index, from {0} to {1}", lastIndex, index);
                    }
                    lastIndex = index;
                }
                if (null == msg)
                {
                    return;
                }
                // Only the message text is built inside the lock; logging happens after it is
                // released.
                GlobalConst.DevDebug(msg);
            }
        }

        /// <summary>
        /// 发送端索引
        /// </summary>
        class IndexWrapper
        {
            private const long MAX = 16777200;
            private static long Index = 0;
            private static object mutex = new object();

            /// <summary>
            /// Returns the current index and then advances it. After returning MAX it resets, so
            /// the next call returns 0.
            /// </summary>
            internal static long Value
            {
                get
                {
                    long ret = 0;
                    lock (mutex)
                    {
                        ret = Index;
                        if (ret >= MAX)
                        {
                            Index = 0;
                        }
                        else
                        {
                            ++Index;
                        }
                        return ret;
                    }
                }
            }

        }
    }

    /// <summary>
    /// 发送时间包裹器
    /// </summary>
    class SendTimeWrapper
    {
        internal static void OnSend(PointItem item)
        {
            if (null == item)
            {
                return;
            }
            item.SendTime = Common.DateTimeUtil.CurMillSeconds;
        }

        internal static void OnReceive(PointItem item)
        {
            long delay = Common.DateTimeUtil.CurMillSeconds - item.SendTime;
            // Logs only delays above 500 and below 100000.
            if (delay > 500 && delay != 0 && delay < 100000)
            {
                GlobalConst.DevDebug("Remote Point delay > 300, delay is " + delay);
            }
        }

        internal static void SetMessageParser(string msg, PointItem item)
        {
            // Needs 18 characters; the 12 before the final 6 hold the send time in hex.
            if ((null == msg || null == item) || msg.Length < 12 + 6)
            {
                return;
            }
            item.SendTime = Convert.ToInt64(msg.Substring(msg.Length - 12 - 6, 12), 16);
        }

        internal static void SetMessageCreate(StringBuilder msg, PointItem item)
        {
            if (msg == null || null == item)
            {
                return;
            }
            msg.Append(string.Format("{0:X12}", item.SendTime));
        }
    }
}
