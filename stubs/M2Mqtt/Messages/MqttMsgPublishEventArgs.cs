// Replaces M2Mqtt's uPLibrary.Networking.M2Mqtt.Messages.MqttMsgPublishEventArgs.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// Arguments of MqttClient.MqttMsgPublishReceived: the payload of one received PUBLISH.
    /// </summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        internal MqttMsgPublishEventArgs(byte[] message)
        {
            this.Message = message;
        }

        /// <summary>
        /// Application payload of the message.
        /// </summary>
        public byte[] Message { get; private set; }
    }
}
