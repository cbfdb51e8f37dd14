/*
 * Hands out one of two shared IRemoteParser instances, chosen by IsUsingProtobuf. It also turns
 * RemoteMessageLogLevel into separate send and receive log switches.
 */
using GardeFenParser.Impl;

namespace GardeFenParser
{
    public class RemoteParserFactory
    {
        static IRemoteParser protobufInstance = new ProtobufParser();
        static IRemoteParser strInstance = new StringParser();

        /// <summary>
        /// Reads the flag on every call, so changing IsUsingProtobuf switches the encoding for
        /// later calls. Each parser logs and returns null when given data in the other format.
        /// </summary>
        public static IRemoteParser Instancee
        {
            get
            {
                if (IsUsingProtobuf)
                {
                    return protobufInstance;
                }
                return strInstance;
            }
        }

        /// <summary>
        /// 记录信令日志的等级
        /// </summary>
        static int remoteMessageLogLevel = 0;
        public static int RemoteMessageLogLevel
        {
            get
            {
                return remoteMessageLogLevel;
            }
            set
            {
                remoteMessageLogLevel = value;
            }
        }

        /// <summary>
        /// Defaults to false, so the string parser is used until this is set.
        /// </summary>
        static  bool isUsingProtobuf = false;
        /// <summary>
        /// 是否使用Protobuf进行信令解析编码
        /// </summary>
        public static bool IsUsingProtobuf
        {
            get
            {
                return isUsingProtobuf;
            }
            set
            {
                isUsingProtobuf = value;
            }
        }


        internal static bool IsWriteSendLog
        {
            get
            {
                // Level 1 logs sends, 2 logs receives and 3 logs both. Level 0, or any other
                // value, logs neither.
                return (1 == RemoteMessageLogLevel || 3 == RemoteMessageLogLevel);
            }
        }

        internal static bool IsWriteReceiveLog
        {
            get
            {
                return (2 == RemoteMessageLogLevel || 3 == RemoteMessageLogLevel);
            }
        }
    }
}
