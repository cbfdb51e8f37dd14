/*
 * Hooks that run around sending and receiving a remote point message. BeforeSend stamps the item
 * with the local MAC, a send time and a send index, and BeforeCreateSendMessage appends those
 * stamps to an outgoing string. OnParserReceiveMessage reads the stamps back from a received
 * string, and BeforeHandleRemoteMessage checks delay and index gaps. LogLocalRemoteDelayAndLost
 * runs the same checks on a message that carries the local MAC.
 */
using Common;
using ZalvaLor;
using ZalvaLor.Touch;
using GardeFenParser.Protobuf;
using GardeFenParser.StringEx;
using System;
using System.Collections.Concurrent;
using System.Text;

namespace GardeFenParser.Handler
{
    public class RemoteHandler
    {
        /// <summary>
        /// Last send index seen by LogLocalRemoteDelayAndLost. It is separate from the counter that
        /// ReceiveIndexWarpper keeps.
        /// </summary>
        static long lastIndex = 0;

        public static void BeforeCreateSendMessage(StringBuilder msg,PointItem item)
        {
            // Time is appended before the index, so the string ends with 12 hex digits of time
            // followed by 6 of index. The parsers read that layout back from the end. The values
            // written come from item.SendTime and item.SendIndex, which BeforeSend sets.
            SendTimeWrapper.SetMessageCreate(msg, item);
            SendIndexWrapper.SetMessageCreate(msg, item);
            #region for log
            if (RemoteParserFactory.IsWriteSendLog)
            {
                GlobalConst.LogError("send:" + msg);
            }
            #endregion
        }
        public static void BeforeSend(PointItem item)
        {
            item.Mac = PointItemUtil.MAC;

            SendTimeWrapper.OnSend(item);
            SendIndexWrapper.OnSend(item);
        }

        public static void OnParserReceiveMessage(string msg,PointItem item)
        {
            SendTimeWrapper.SetMessageParser(msg, item);
            SendIndexWrapper.SetMessageParser(msg, item);
        }

        public static void BeforeHandleRemoteMessage(PointItem item)
        {
            SendTimeWrapper.OnReceive(item);
            SendIndexWrapper.OnReceive(item);
        }

        /// <summary>
        /// RemoteParser calls this for a message whose MAC equals the local one. Example: sendTime
        /// 1000 and now 1700 give a diff of 700, which is logged. With lastIndex 4 and index 6, a
        /// gap from 4 to 6 is logged.
        /// </summary>
        public static void LogLocalRemoteDelayAndLost(long index, long sendTime,int msgLength)
        {
           long  diff = DateTimeUtil.CurMillSeconds - sendTime;
            if (diff > 500)
            {
                GlobalConst.LogError("Local Remote Test:Remote Point delay > 300, delay is " + diff+";msgLength:"+msgLength);
            }
            if (lastIndex + 1 != index)
            {
                GlobalConst.LogError(string.Format("Local Remote Test:Send Index:lost some index, from {0} to {1}", lastIndex, index));
            }
            lastIndex = index;
        }
    }
}
