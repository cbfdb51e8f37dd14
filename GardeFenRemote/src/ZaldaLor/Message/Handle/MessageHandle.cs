using System;
using ZalvaLor;
using GardeFenRemote;

namespace ZaldaLor.Message.Handle
{
    /// <summary>
    /// 远程消息处理
    /// </summary>
    class MessageHandle : IMessageHandle
    {
        #region IMessageHandle 成员方法
        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            // Both directions start together; the receive side starts a worker thread.
            SendMessageHandle.Start();
            ReceiveMessageHandle.Start();
        }
        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            SendMessageHandle.Stop();
            ReceiveMessageHandle.Stop();
        }

        /// <summary>
        /// 发送消息到远程
        /// </summary>
        /// <param name="point"></param>
        public void SendMessage(PointItem point)
        {
            SendMessageHandle.SendMessage(point);
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="bytes"></param>
        public void OnMessage(byte[] bytes)
        {
            ReceiveMessageHandle.OnMessage(bytes);
        }

        /// <summary>
        /// 设置从远端接收的点的处理方法
        /// </summary>
        /// <param name="handle"></param>
        public void SetReceiveHandle(Action<PointItem> handle)
        {
            ReceiveMessageHandle.SetReceiveHandle(handle);
        }

        #endregion
    }
}
