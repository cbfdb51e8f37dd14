/*
 * Queues remote messages and turns them into points for a registered handler. The static
 * ReceiveMessageHandle forwards every call to one ReceiveMessageByList instance: OnMessage appends
 * raw bytes to a shared list, and a background thread started by Start takes the queued batch,
 * parses each entry with the local MAC, marks it as coming from the remote side and calls the
 * handler. ReceiveMessageTask implements the same interface as a two-stage pipeline of HiTask
 * queues, one for raw bytes and one for parsed points. Start must run before queued messages are
 * processed, and Stop ends the loop through a shared static flag.
 */
using System;
using System.Linq;
using Common;
using ZalvaLor;
using ZalvaLor.Util;
using GardeFenParser;
using GardeFenParser.StringEx;
using System.Threading;

namespace ZaldaLor.Message.Handle
{
    /// <summary>
    /// 接受消息处理类
    /// </summary>
    class ReceiveMessageHandle
    {
        /// <summary>
        /// 启动
        /// </summary>
        public static void Start()
        {
            instance.Start();
        }

        /// <summary>
        /// 设置处理句柄
        /// </summary>
        /// <param name="handle"></param>
        public static void SetReceiveHandle(Action<PointItem> handle)
        {
            instance.SetReceiveHandle(handle);
        }

        /// <summary>
        /// 接收到远端数据
        /// </summary>
        /// <param name="bytes"></param>
        public static void OnMessage(byte[] bytes)
        {
            instance.OnMessage(bytes);
        }        

        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop()
        {
            instance.Stop();
        }

        /// <summary>
        /// The list-based implementation is the one all static calls reach.
        /// </summary>
        private static IReceiveMessage instance = new ReceiveMessageByList();
    }

    class ReceiveMessageByList : IReceiveMessage
    {
        #region 成员方法

        public void Start()
        {
            // RunThreadFlag is static on MessageCommon, so Stop here ends every loop that reads
            // it, and each Start call begins another thread.
            MessageCommon.RunThreadFlag = true;
            var thread = new Thread(this.OnHandleMessage);
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 设置处理句柄
        /// </summary>
        /// <param name="handle"></param>
        public void SetReceiveHandle(Action<PointItem> handle)
        {
            this.handle = handle;
        }
        /// <summary>
        /// 添加消息
        /// </summary>
        /// <param name="message"></param>
        public void OnMessage(byte[] message)
        {
            // Called from the network thread; the worker thread picks the bytes up on its next
            // pass.
            this.list.Add(message);
        }

        public void Stop()
        {
            MessageCommon.RunThreadFlag = false;
        }

        #endregion

        #region 成员变量
        private Action<PointItem> handle = null;
        private MessageWrapper<byte[]> list = new MessageWrapper<byte[]> ();
        #endregion

        #region 处理远端消息
        
        private void OnHandleMessage()
        {
            while (MessageCommon.RunThreadFlag)
            {
                // Takes the whole queued batch at once; null means nothing is waiting, and the
                // thread polls again after 10 ms.
                var bytes = this.list.CopyAndClearEx();
                if (null == bytes)
                {
                    Thread.Sleep(10);
                    continue;
                }

                // The batch has already been taken, so messages that arrive before
                // SetReceiveHandle is called are dropped.
                if (null == this.handle)
                {
                    continue;
                }

                foreach (var point in bytes)
                {                        
                    this.OnReceivePoint(point);
                }
                bytes.Clear();
            }
        }

        /// <summary>
        /// 处理接收到的消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnReceivePoint(byte[] msg)
        {
            // Entries that fail to parse are skipped without affecting the rest of the batch.
            PointItem item = GardeFenParser.RemoteParserFactory.Instancee.CreatePointItem(msg, PointItemUtil.MAC);
            if (null == item)
            {
                return;
            }
            if (null != handle)
            {
                // 设置来自协同端
                item.Device = PointItem.InputDevice.Remote;
                this.handle(item);
            }
        }
        #endregion
    }

    /// <summary>
    /// Alternative receiver in which one thread parses raw bytes from task and pushes points into
    /// pointTask, and a second thread delivers those points to the handler.
    /// </summary>
    class ReceiveMessageTask : IReceiveMessage
    {
        #region 成员方法

        public void Start()
        {
            // The point consumer starts before the byte consumer so points produced by the first
            // messages already have a reader.
            this.pointTask.Start(this.OnPointThread, null);
            this.task.Start(this.OnMessageThread, null);
        }
        public void Stop()
        {
            // The byte queue is stopped before the point queue, so the parsing thread stops
            // feeding points first.
            this.task.Stop();
            this.pointTask.Stop();
        }
        /// <summary>
        /// 设置处理句柄
        /// </summary>
        /// <param name="handle"></param>
        public void SetReceiveHandle(Action<PointItem> handle)
        {
            this.handle = handle;
        }
        /// <summary>
        /// 添加消息
        /// </summary>
        /// <param name="message"></param>
        public void OnMessage(byte[] message)
        {
            this.task.Push(message);
        }

        #endregion

        #region 成员变量
        private Action<PointItem> handle = null;
        /// <summary>
        /// Created with 2048 for points and 1024 for raw messages.
        /// </summary>
        private HiTask<PointItem> pointTask = new HiTask<PointItem>(2048);
        private HiTask<byte[]> task = new HiTask<byte[]>(1024);
        #endregion
        #region 处理远端消息

        /// <summary>
        /// 处理接收远端数据
        /// </summary>
        /// <param name="message"></param>
        private void OnHandleMessage(byte[] message)
        {
            // Without a handler the raw message is discarded rather than parsed.
            if (null == this.handle)
            {
                return;
            }
            var item = GardeFenParser.RemoteParserFactory.Instancee.CreatePointItem(message, PointItemUtil.MAC);
            if (null == item)
            {
                return;
            }
            if (null == this.handle)
            {
                return;
            }
            if (null != this.pointTask)
            {
                this.pointTask.Push(item);
            }
        }

        /// <summary>
        /// 消息间隔执行线程
        /// </summary>
        private void OnMessageThread()
        {
			while (true)
			{
				// Take returning null ends the thread.
				var message = this.task.Take();
				if (null == message)
				{
					return;
				}
				this.OnHandleMessage(message);
			}

        }

        /// <summary>
        /// 点间隔执行线程
        /// </summary>
        private void OnPointThread()
        {
			while (true)
			{
				var point = this.pointTask.Take();
				if (null == point)
				{
					return;
				}

				// Handler is checked again here because it can be cleared after a point was
				// queued.
				if (null != this.handle)
				{
					this.handle(point);
				}
			}

        }
        #endregion
    }
}
