/*
 * Adapts the protobuf reader and writer to IRemoteParser. Any exception from them is logged and
 * turned into a null result instead of reaching the caller.
 */
using ZalvaLor;
using GardeFenParser.Protobuf;

namespace GardeFenParser.Impl
{
    /// <summary>
    /// Protobuf协议处理
    /// </summary>
    class ProtobufParser : IRemoteParser
    {

        public PointItem CreatePointItem(byte[] bytes, string mac)
        {
            try
            {
                return RemoteParser.CreatePointItem(bytes, mac);
            }
            catch (System.Exception e)
            {
                // A deserialize failure is logged as a likely string-encoded message before
                // returning null.
                LogHelper.Error("maybe remote protocol is string,we want protobuf, the performance deterioration");
                LogHelper.Exception(e);
                return null;
            }
        }

        public byte[] CreateMessage(PointItem item)
        {
            if (null == item)
            {
                return null;
            }
            try
            {
                return RemoteBuilder.CreateMessage(item);
            }
            catch (System.Exception e)
            {
                LogHelper.Exception(e);
                return null;
            }
        }
    }
}
