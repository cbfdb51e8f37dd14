/*
 * One static run flag shared by every SendMessageByList send loop.
 */
namespace ZaldaLor.Message
{
    class MessageCommon
    {
        private static bool runThreadFlag = false;

        public static bool RunThreadFlag { get => runThreadFlag; set => runThreadFlag = value; }
    }
}
