/*
 * Implements IRemoteParser with a text encoding. Received bytes become a string handed to
 * PointItemUtil, and outgoing items are written by PointItemUtil and converted back to bytes.
 */
using Common;
using ZalvaLor;
using GardeFenParser.StringEx;

namespace GardeFenParser.Impl
{
    class StringParser : IRemoteParser
    {
        public PointItem CreatePointItem(byte[] bytes, string mac)
        {
            try
            {
                return PointItemUtil.CreatePointItem(StringUtil.Bytes2String(bytes), mac);
            }
            catch (System.Exception e)
            {
                ZalvaLor.LogHelper.Error("maybe remote protocol is protobuf,we want string, the performance deterioration");
                ZalvaLor.LogHelper.Exception(e);
                return null;
            }
        }

        public byte[] CreateMessage(PointItem item)
        {
            if (null == item)
            {
                return null;
            }

            // Unlike CreatePointItem, this path has no try block, so errors from building or
            // encoding reach the caller.
            string msg = PointItemUtil.CreateMessage(item,false);
            return StringUtil.String2Bytes(msg);
        }
    }
}
