/*
 * Declares the internal contract for starting and stopping a course's drawing session and
 * exchanging PointItem values.
 */
using ZalvaLor;
using System;

namespace ZaldaLor
{
    interface IDrawAdapter
    {
        void SetRemoteMessageLogLevel(int level);
        void Start(string courseId);
        void Stop();
        void SendPoint(PointItem point);
        void SetReceiveHandle(Action<PointItem> handle);
    }
}
