/*
 * Stamps an item with the current millisecond time on send and writes that time as twelve hex
 * digits into a string message. It reads the time back from the twelve characters just before the
 * six index digits. On receipt it logs when the time since sending falls in a set range.
 */
using Common;
using ZalvaLor;
using System.Text;

namespace GardeFenParser.Handler
{
    /// <summary>
    /// 发送时间
    /// </summary>
    class SendTimeWrapper
    {
        /// <summary>
        /// 消息发送
        /// </summary>
        /// <param name="item"></param>
        public static void OnSend(PointItem item)
        {
            if (null == item)
            {
                return;
            }

            item.SendTime = DateTimeUtil.CurMillSeconds;
        }

        /// <summary>
        /// 消息接收
        /// </summary>
        /// <param name="item"></param>
        public static void OnReceive(PointItem item)
        {
            // Only delays between 500 and 100000 ms are logged. A send time of 0 gives a diff
            // equal to the current clock value, which is above 100000, so it stays quiet.
            long diff = DateTimeUtil.CurMillSeconds - item.SendTime;
            if (diff > 500 && diff != 0 && diff < 100000)
            {
                GlobalConst.DevDebug("Remote Point delay > 300, delay is " + diff);
            }
        }

        /// <summary>
        /// 解析消息时结算本地发送时间
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        public static void SetMessageParser(string msg, PointItem item)
        {
            if (null == msg || null == item || msg.Length < 18)
            {
                return;
            }

            // Takes the twelve characters that end six before the end of the string, since the six
            // index digits are appended after the time. For a 30-character message that is
            // positions 12 through 23.
            item.SendTime = System.Convert.ToInt64(msg.Substring(msg.Length - 18, 12), 16);
        }

        /// <summary>
        /// 创建消息时，附加发送时间
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="item"></param>
        public static void SetMessageCreate(StringBuilder msg, PointItem item)
        {
            if (null == msg || null == item)
            {
                return;
            }

            msg.Append(string.Format("{0:X12}", item.SendTime));
        }
    }
}
