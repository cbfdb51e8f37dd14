/*
 * MessageHandle starts two background threads, each draining its own MessageWrapper queue, and
 * both loops run while MessageCommon.RunThreadFlag is true. Received text queued by OnMessage is
 * parsed with PointItemUtil.CreatePointItem against the local MAC, tagged as Pad input and passed
 * to the registered handler. Items queued by SendMessage are turned into text with
 * PointItemUtil.CreateMessage and sent through HiRemoteFactory.Client. Stop only clears the shared
 * flag; each loop ends at its next check.
 */
using Common;
using ZaldaLor.Draw;
using ZalvaLor;
using GardeFenRemote;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZaldaLor.Message.Handle
{
    // 处理中心
    class MessageHandle
    {
        public static void Start()
        {
            // The flag must be true before the threads start, or their loops would exit at once.
            MessageCommon.RunThreadFlag = true;
            SendMessageHandle.Start();
            ReceiveMessageHandle.Start();
        }

        public static void Stop()
        {
            // Items still queued stay in their queues, and nothing waits for the threads to
            // finish.
            MessageCommon.RunThreadFlag = false;
        }

        public static void SendMessage(PointItem point)
        {
            SendMessageHandle.SendMessage(point);
        }

        public static void OnMessage(string message)
        {
            ReceiveMessageHandle.OnMessage(message);
        }

        public static void SetReceiveHandle(Action<PointItem> handle)
        {
            ReceiveMessageHandle.SetReceiveHandle(handle);
        }
        public static int RemoteMessageLogLevel 
        {
            get { return MessageCommon.RemoteMessageLogLevel; }
            set { MessageCommon.RemoteMessageLogLevel = value; }
        }
    }
    
    class ReceiveMessageHandle
    {
        static Action<PointItem> handle = null;
        static MessageWrapper<string> list = new MessageWrapper<string>();

        public static void Start()
        {
            Thread thread = new Thread(new ThreadStart(OnHandleMessage));
            // Background threads do not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Start();
        }

        public static void SetReceiveHandle(Action<PointItem> handle)
        {
            ReceiveMessageHandle.handle = handle;
        }

        public static void OnMessage(string message)
        {
            list.Add(message);
        }

        private static void OnHandleMessage()
        {
            while (MessageCommon.RunThreadFlag)
            {
                // A null result means the queue was empty, and the 10 ms sleep keeps the loop from
                // spinning.
                List<string> copy = list.CopyAndClearEx();
                if (null == copy)
                {
                    Thread.Sleep(10);
                    continue;
                }
                // With no handler registered, the batch already taken off the queue is not
                // processed, and the loop continues without sleeping.
                if (null == handle)
                {
                    continue;
                }
                foreach (string str in copy)
                {
                    OnReceivePoint(str);
                }
                copy.Clear();
            }
        }

        /// <summary>
        /// Logging happens when log level is 2 or 3. A parse exception is logged and the message
        /// skipped. A null item, such as this sender's own echo or text that is too short, is
        /// skipped silently.
        /// </summary>
        private static void OnReceivePoint(string msg)
        {
            if (MessageCommon.IsWriteReceiveLog)
            {
                GlobalConst.LogError("receive:" + msg);
            }
            PointItem item = null;
            try
            {
                item = PointItemUtil.CreatePointItem(msg, PointItemUtil.MAC);
            }
            catch (Exception e)
            {
                GlobalConst.LogError("parse receive message failed:" + e.Message);
                return;
            }
            if (null == item)
            {
                return;
            }
            if (null != handle)
            {
                item.Device = PointItem.InputDevice.Pad;
                handle(item);
            }
        }
    }

    class SendMessageHandle
    {
        static MessageWrapper<PointItem> msgList = new MessageWrapper<PointItem>();

        public static void Start()
        {
            Thread thread = new Thread(new ThreadStart(SendMessageFunc));
            thread.IsBackground = true;
            thread.Start();
        }

        public static void SendMessage(PointItem message)
        {
            // Ids of 500000 and above are never queued. Since this check runs when SendMessage is
            // called, CreateMessage's folding of ids above 600000 does not apply here.
            if (message.DeviceId > 499999)
            {
                return;
            }
            // While the remote client is unusable, items are dropped rather than queued.
            if (HiRemoteFactory.Client.IsRemoteCanUsed)
            {
                msgList.Add(message);
            }
        }

        private static void SendMessageFunc()
        {
            while (MessageCommon.RunThreadFlag)
            {
                List<PointItem> copy = msgList.CopyAndClear();
                if (null == copy)
                {
                    Thread.Sleep(10);
                    continue;
                }
                foreach (PointItem element in copy)
                {
                    // BeforeSend runs before CreateMessage builds the string from the item.
                    RemoteHandler.BeforeSend(element);
                    string message = PointItemUtil.CreateMessage(element);
                    if (MessageCommon.IsWriteSendLog)
                    {
                        GlobalConst.LogError("send:" + message);
                    }
					HiRemoteFactory.Client.SendMessage(message);
				}
                copy.Clear();
            }
        }
    }
}
