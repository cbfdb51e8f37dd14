/*
 * Declares the remote transport contracts. IRemoteClient starts for a course id with a byte
 * callback, sends bytes, reconnects and stops. IHiRemote adds client injection, a usability flag
 * and, through IMQTT, an ip and port setter.
 */
using System;

namespace GardeFenRemote
{
    public interface IHiRemote : IMQTT
    {
        void SetRemoteClient(IRemoteClient client);

        void Start(string courseId, Action<byte[]> handle);

        void SendMessage(byte[] msg);

        void ReconnectServer();

        bool IsRemoteCanUsed { get; }

        void Stop();
    }

    public interface IMQTT
    {
        void SetMQTT(string ip, short port);
    }

    public interface IRemoteClient
    {
        void Start(string courseId, Action<byte[]> handle);

        void SendMessage(byte[] bytes);

        void ReconnectServer();

        void Stop();
    }
}
