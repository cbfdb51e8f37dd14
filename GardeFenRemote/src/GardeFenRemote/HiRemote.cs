namespace GardeFenRemote
{
    /// <summary>
    /// 类远程控制
    /// </summary>
    public class HiRemote : IHiRemote, IMQTT
    {
        #region IMQTT members

        /// <summary>
        /// 设置mqtt的服务端ip
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public void SetMQTT(string ip, short port)
        {
            // All HiRemote instances share the static clients of RemoteClientFactory, so setting
            // the broker here affects every caller.
            RemoteClientFactory.MQClient.SetMQTT(ip, port);
        }

        #endregion

        #region IHiRemote members

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="courseId">课程ID</param>
        /// <param name="handle">消息接收回调函数</param>
        public void Start(string courseId, System.Action<byte[]> handle)
        {
            // The handle is passed to whichever client is current; replacing it later with
            // SetRemoteClient does not move running state over.
            RemoteClientFactory.Client.Start(courseId, handle);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessage(byte[] msg)
        {
            RemoteClientFactory.Client.SendMessage(msg);
        }

        /// <summary>
        /// 重连服务器
        /// </summary>
        public void ReconnectServer()
        {
            RemoteClientFactory.Client.ReconnectServer();
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            RemoteClientFactory.Client.Stop();
        }

        /// <summary>
        /// 设置客户端
        /// </summary>
        public void SetRemoteClient(IRemoteClient client)
        {
            // Replaces the shared client for every HiRemote; a client that is already running is
            // not stopped here.
            RemoteClientFactory.Client = client;
        }

        /// <summary>
        /// 是否可以远程
        /// </summary>
        public bool IsRemoteCanUsed
        {
            // Always true regardless of connection state.
            get { return true; }
        }
        #endregion
    }
}
