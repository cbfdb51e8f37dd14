/*
 * Contract for senders that start, stop and accept points for sending.
 */
using ZalvaLor;

namespace ZaldaLor.Message
{
    interface ISendMessage
    {
        void Start();

        void Stop();

        void SendMessage(PointItem message);
    }
}
