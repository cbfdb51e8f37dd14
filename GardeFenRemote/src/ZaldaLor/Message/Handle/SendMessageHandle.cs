/*
 * Static entry point that forwards start, send and stop to one shared sender.
 */
using ZaldaLor.Message.Handle.Send;
using ZalvaLor;
using GardeFenParser;
using GardeFenParser.Handler;
using GardeFenRemote;
using GardeFenRemote.MQTT;

namespace ZaldaLor.Message.Handle
{
    class SendMessageHandle
    {
        /// <summary>
        /// Uses the list-and-thread sender; SendMessageTask implements the same interface.
        /// </summary>
        private static ISendMessage instance = new SendMessageByList();
        public static void Start()
        {
            instance.Start();
        }

        public static void SendMessage(PointItem message)
        {
            instance.SendMessage(message);
        }

        public static void Stop()
        {
            instance.Stop();
        }
    }
}
