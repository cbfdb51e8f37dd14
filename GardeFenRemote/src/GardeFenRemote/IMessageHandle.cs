/*
 * Contract for handlers that start, stop, send points, accept raw bytes and report points through
 * a callback.
 */
using ZalvaLor;
using System;

namespace GardeFenRemote
{
    public interface IMessageHandle
    {
        void Start();

        void Stop();

        void SendMessage(PointItem point);

        void OnMessage(byte[] bytes);

        void SetReceiveHandle(Action<PointItem> handle);
    }
}
