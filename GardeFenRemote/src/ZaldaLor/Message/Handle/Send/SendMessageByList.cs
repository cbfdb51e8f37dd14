/*
 * Turns points into remote messages on background threads, in two interchangeable ways.
 * SendMessageByList buffers points in a locked list that one thread drains: each point goes
 * through RemoteHandler.BeforeSend and the parser, then to the remote client, and idle passes ask
 * the client to reconnect. SendMessageTask chains two HiTask queues: one thread converts points to
 * bytes, the other sends them.
 */
using ZalvaLor;
using GardeFenParser;
using GardeFenParser.Handler;
using GardeFenRemote;
using System.Collections.Generic;
using System.Threading;

namespace ZaldaLor.Message.Handle.Send
{
    class SendMessageByList : ISendMessage
    {
        #region 线程模式
        private MessageWrapper<PointItem> msgList = new MessageWrapper<PointItem>();

        public void Start()
        {
            // Set before the thread starts so the loop condition holds on its first check; each
            // call starts another thread reading the same static flag.
            MessageCommon.RunThreadFlag = true;
            Thread thread = new Thread(this.SendMessageFunc);
            thread.IsBackground = true;
            thread.Start();
        }

        public void SendMessage(PointItem message)
        {
            // Points with DeviceId 500000 or higher are dropped; the rest are queued only while
            // the remote client reports it can be used, and discarded otherwise.
            if (message.DeviceId > 499999) return;

            if (HiRemoteFactory.Client.IsRemoteCanUsed)
            {
                //需要发送远控
                msgList.Add(message);
            }
        }

        public void Stop()
        {
            // Only clears the shared flag; the loop exits after its current pass, and points still
            // queued stay unsent.
            MessageCommon.RunThreadFlag = false;
        }

        private void SendMessageFunc()
        {
            while (MessageCommon.RunThreadFlag)
            {
                List<PointItem> pointItemList = msgList.CopyAndClear();
                // Idle pass: wait 10 ms, then ask the client to reconnect, so this check repeats
                // roughly every 10 ms while nothing is queued.
                if (null == pointItemList)
                {
                    Thread.Sleep(10);
                    //检查心跳
                    HiRemoteFactory.Client.ReconnectServer();
                    continue;
                }

                // Points are sent in the order they were added.
                foreach (PointItem e in pointItemList)
                {
                    RemoteHandler.BeforeSend(e);
                    byte[] bytes = RemoteParserFactory.Instancee.CreateMessage(e);
                    HiRemoteFactory.Client.SendMessage(bytes);
                }
                pointItemList.Clear();
            }
        }
        #endregion
    }

    class SendMessageTask : ISendMessage
    {
        #region 任务队列模式
        /// <summary>
        /// Byte stage, fed only by OnPointThread.
        /// </summary>
        private ZalvaLor.Util.HiTask<byte[]> task = new ZalvaLor.Util.HiTask<byte[]>(2048);

        const int POINT_MAX_LENGTH = 8 * 128;
        /// <summary>
        /// Point stage; 8 * 128 = 1024 is passed to its constructor.
        /// </summary>
        private ZalvaLor.Util.HiTask<PointItem> pointTask = new ZalvaLor.Util.HiTask<PointItem>(POINT_MAX_LENGTH);

        public void Start()
        {
            task.Start(OnMessageThread, null);
            pointTask.Start(OnPointThread, null);
        }

        public void Stop()
        {
            // The point stage stops before the byte stage it feeds.
            pointTask.Stop();
            task.Stop();
        }

        public void SendMessage(PointItem message)
        {
            // Unlike SendMessageByList, no DeviceId filter, usability check or BeforeSend runs
            // here.
            pointTask.Push(message);
        }

        private void OnMessageThread()
        {
            while (true)
            {
                byte[] bytes = task.Take();
                // A null from Take ends this thread.
                if (null == bytes)
                {
                    return;
                }
                HiRemoteFactory.Client.SendMessage(bytes);
            }
        }

        private void OnPointThread()
        {
            while (true)
            {
                PointItem point = pointTask.Take();
                if (null == point)
                {
                    return;
                }
                byte[] bytes = RemoteParserFactory.Instancee.CreateMessage(point);
                // Points for which the parser returns null are skipped.
                if (bytes != null)
                {
                    task.Push(bytes);
                }
            }
        }
        #endregion
    }
}
