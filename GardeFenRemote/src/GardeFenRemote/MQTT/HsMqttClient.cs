/*
 * An M2Mqtt client bound to one topic, used to publish and receive collaboration messages with QoS
 * 2. The constructor tries one connection; if that fails it starts a background loop that retries
 * every 5 seconds and subscribes once connected. SubscribeTopic records the topic that later
 * reconnects and publishes use, and SendMessage blocks until a connection exists before
 * publishing.
 */
using System;
using uPLibrary.Networking.M2Mqtt;
using Common;
using ZalvaLor;
using System.Threading;
using GardeFenParser;

namespace GardeFenRemote.MQTT
{
    /// <summary>
    /// 使用MQTT处理远程协同
    /// </summary>
    class HsMqttClient : MqttClient
    {
        #region 成员变量

        /// <summary>
        /// QoS 2 is MQTT's exactly-once delivery level, used for both subscribe and publish.
        /// </summary>
        private const byte QOS_LEVEL = 2;
        private string topic = "WeLinkTest";
        /// <summary>
        /// Generated once per instance, so every reconnect of this client presents the same id.
        /// </summary>
        private readonly string clientId = System.Guid.NewGuid().ToString();
        #endregion

        #region 初始化

        /// <summary>
        /// Connection errors are caught here, so construction succeeds even when the broker is
        /// down.
        /// </summary>
        public HsMqttClient(string ip, int port) : base(ip, port, false, null)
        {
            try
            {
                this.Connect(clientId);
                GlobalConst.LogError("MqttClient连接服务器成功, ip:" + ip + ";port:" + port);
                
            }
            catch (Exception e)
            {
                GlobalConst.LogError("MqttClient连接服务器错误：" + e.ToString());

                var thread = new Thread(this.ConnectServer);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 订阅服务实例
        /// </summary>
        public void SubscribeTopic(string topic)
        {
            // Stored so ConnectServer can subscribe again to the same topic after a reconnect.
            this.topic = topic;
            this.Subscribe(new string[] { topic }, new byte[] { QOS_LEVEL });
        }

        /// <summary>
        /// 重连服务器
        /// </summary>
        public bool ReconnectServer()
        {
            // Returns true in every case; when not connected it blocks in ConnectServer until a
            // connection succeeds.
            if (this.IsConnected)
            {
                return true;
            }
            this.ConnectServer();
            return true;
        }

        /// <summary>
        /// 重连服务器
        /// </summary>
        private void ConnectServer()
        {
            // Loops until connected with no retry limit, waiting 5 seconds after each failed
            // attempt.
            while (!this.IsConnected)
            {
                try
                {
                    this.Connect(this.clientId);
                    this.Subscribe(new string[] { this.topic }, new byte[] { QOS_LEVEL });
                    GlobalConst.LogError("MqttClient连接服务器成功");
                }
                catch (Exception e)
                {
                    GlobalConst.LogError("MqttClient连接服务器错误：" + e.ToString());
                    Thread.Sleep(5000);
                }
            }
        }
        
        public void SendMessage(byte[] bytes)
        {
            try
            {
                if (null == bytes)
                {
                    return;
                }

                // Payloads over 500 bytes are only logged; they are still published.
                if (bytes.Length > 500)
                {
                    ZalvaLor.LogHelper.Error("mqtt msg length > 500, length:" + bytes.Length + ", is protobuf:" + RemoteParserFactory.IsUsingProtobuf);
                }
                
                // Blocks the sending thread while the broker is unreachable; once connected the
                // loop is skipped.
                ConnectServer();

                this.Publish(this.topic, bytes, QOS_LEVEL, false);
            }
            catch (Exception e)
            {
                GlobalConst.LogDebug("MqttClient Publish错误：" + e.ToString());
            }
        }
        #endregion
    }
}
