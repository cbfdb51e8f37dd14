/*
 * Static switches shared by the send and receive threads. RunThreadFlag keeps their loops running,
 * and RemoteMessageLogLevel selects logging: 1 logs sends, 2 logs receives, 3 logs both, and any
 * other value logs neither.
 */
namespace ZaldaLor.Message
{
    class MessageCommon
    {
        static int remoteMessageLogLevel = 0;
        public static int RemoteMessageLogLevel
        {
            get { return remoteMessageLogLevel; }
            set { remoteMessageLogLevel = value; }
        }

        static bool runThreadFlag = false;
        public static bool RunThreadFlag
        {
            get { return runThreadFlag; }
            set { runThreadFlag = value; }
        }

        public static bool IsWriteSendLog
        {
            get
            {
                return 1 == RemoteMessageLogLevel ||
                    3 == RemoteMessageLogLevel;
            }
        }

        public static bool IsWriteReceiveLog
        {
            get
            {
                return 2 == RemoteMessageLogLevel ||
                    3 == RemoteMessageLogLevel;
            }
        }
    }
}
