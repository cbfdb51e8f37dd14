/*
 * Holds the process-wide objects that callers reach through static properties: a HiRemote facade,
 * a LocalClientEx replay client and a message handler, each created once by the field
 * initializers. IsUsingProtobuf can only be set, and it forwards the value to the parser factory,
 * which LocalClientEx reads for each message it replays.
 */
namespace GardeFenRemote
{
    /// <summary>
    /// 工厂类
    /// </summary>
    public class HiRemoteFactory
    {
        #region 静态属性

        /// <summary>
        /// 获取客户端
        /// </summary>
        public static IHiRemote Client
        {
            get { return classRemote; }
        }

        /// <summary>
        /// Returns the same LocalClientEx instance on every call, so its RePlayFile and handle
        /// settings are shared by all callers.
        /// </summary>
        public static GardeFenRemote.Impl.Local.LocalClientEx ClientOfLocal
        {
            get { return localClient; }
        }

        /// <summary>
        /// 获取消息处理
        /// </summary>
        public static IMessageHandle MessageHandle { get { return messageHandle; } }

        /// <summary>
        /// 是否使用protobuf
        /// </summary>
        public static bool IsUsingProtobuf
        {
            set
            {
                GardeFenParser.RemoteParserFactory.IsUsingProtobuf = value;
            }
        }
        #endregion

        #region 静态成员变量

        private static IMessageHandle messageHandle = new ZaldaLor.Message.Handle.MessageHandle();
        private static Impl.Local.LocalClientEx localClient = new Impl.Local.LocalClientEx();
        private static HiRemote classRemote = new HiRemote();
        #endregion
    }
}
