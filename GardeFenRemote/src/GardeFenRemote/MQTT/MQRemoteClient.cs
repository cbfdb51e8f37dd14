using System;
using Common;
using ZalvaLor;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace GardeFenRemote.MQTT
{
    /// <summary>
    /// Connects the remote-control interface to an MQTT broker through HsMqttClient. SetMQTT must
    /// be called before Start, because Start builds a client for the stored address and subscribes
    /// to "topic_" plus the course id. Received payloads go to the handle given to Start, and
    /// SendMessage publishes on the same topic. ReconnectServer rebuilds or reconnects the client
    /// only after 50 calls without a message arriving.
    /// </summary>
    public class MQRemoteClient : IRemoteClient
    {
        private string ip = "";
        private int port = 1883;
        private string courseId = "";
        /// <summary>
        /// Counts ReconnectServer calls since the last received message; any incoming message
        /// resets it to 0.
        /// </summary>
        private int TriggerSenderCount = 0;
        private System.Action<byte[]> handle = null;
        private HsMqttClient client = null;

        public void SetMQTT(string ip, short port)
        {
            this.ip = ip;
            this.port = port;
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="bytes"></param>
        public void SendMessage(byte[] bytes)
        {
            // If Start has not created a client yet, one is made here, subscribing to "topic_"
            // plus whatever courseId is currently stored.
            if (null == this.client)
            {
                this.ConnectServer();
            }
            if (null != this.client)
            {
                this.client.SendMessage(bytes);
            }
        }
        /// <summary>
        /// 重连服务器
        /// </summary>
        public void ReconnectServer()
        {
            // The first 50 calls only count; the 51st attempts a reconnect. If that fails the
            // counter stays at 50, so every later call tries again.
            if (this.TriggerSenderCount < 50)
            {
                this.TriggerSenderCount++;
                return;
            }
            bool isSuc = false;
            if (null != this.client)
            {
                isSuc = this.client.ReconnectServer();
            }
            else
            {
                // Returns false only if building the client throws, since HsMqttClient catches its
                // own connect errors.
                isSuc = this.ConnectServer();
            }
                
            if (isSuc)
            {
                this.TriggerSenderCount = 0;
            }
        }

        /// <summary>
        /// 停止客户端
        /// </summary>
        public void Stop()
        {

        }

        public void Start(string courseId, Action<byte[]> handle)
        {
            this.handle = handle;
            this.courseId = courseId;

            this.ConnectServer();
        }


        private bool ConnectServer()
        {
            try
            {
                // Each call creates a new client; the earlier one no longer hands on its messages.
                if (null != this.client)
                {
                    this.client.MqttMsgPublishReceived -= OnMqttMsgPublishReceived;
                }
                this.client = new HsMqttClient(this.ip, this.port);
                this.client.MqttMsgPublishReceived += OnMqttMsgPublishReceived;
                this.client.SubscribeTopic("topic_" + this.courseId);
                return true;
            }
            catch(Exception e)
            {
                Common.GlobalConst.LogError("MqttClient 初始化错误：" + e.ToString());
            }
            return false;
        }


        #region 处理发送和接收消息

        /// <summary>
        /// Runs on M2Mqtt's receive thread, so the handle is called on that thread.
        /// </summary>
        private void OnMqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            this.TriggerSenderCount = 0;
            OnReceiveMessage(e);
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="e"></param>
        private void OnReceiveMessage(MqttMsgPublishEventArgs e)
        {
            if (null != this.handle)
            {
                this.handle(e.Message);
            }
        }
        #endregion
    }
}
