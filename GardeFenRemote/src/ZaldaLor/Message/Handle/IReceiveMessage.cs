/*
 * Contract for receivers that start, stop, accept raw bytes and report points to a registered
 * callback.
 */
using ZalvaLor;
using System;

namespace ZaldaLor.Message.Handle
{
    interface IReceiveMessage
    {
        void Start();

        void Stop();

        void OnMessage(byte[] bytes);

        void SetReceiveHandle(Action<PointItem> handle);
    }
}
