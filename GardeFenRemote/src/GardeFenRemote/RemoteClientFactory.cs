/*
 * Holds process-wide static client selection: one shared MQRemoteClient created at type load, and
 * an optional replacement client.
 */
using GardeFenRemote.MQTT;

namespace GardeFenRemote
{
    class RemoteClientFactory
    {
        private static MQRemoteClient mqClient = new MQRemoteClient();
        private static IRemoteClient customClient = null;

        /// <summary>
        /// Falls back lazily: the first read while no client is set stores the MQTT client, so
        /// later reads and UsingMQTT see it; assigning null makes the next read fall back again.
        /// </summary>
        public static IRemoteClient Client
        {
            get
            {
                if (null == customClient)
                {
                    customClient = mqClient;
                }
                return customClient;
            }
            set { customClient = value; }
        }

        public static MQRemoteClient MQClient
        {
            get
            {
                return RemoteClientFactory.mqClient;
            }
        }

        /// <summary>
        /// Compares references, so this is false until Client has been read while unset or assigned
        /// the MQTT client.
        /// </summary>
        public static bool UsingMQTT
        {
            get
            {
                return (customClient == mqClient);
            }
        }
    }
}
