namespace ZaldaLor.Impl
{
    /// <summary>
    /// 工厂类
    /// </summary>
    public class ClassProxyFactory
    {
        /// <summary>
        /// 获取课堂代理
        /// </summary>
        public static IClassProxy ClassProxy
        {
            // A single process-wide ClassProxy created by the static field initializer.
            get { return classProxy; }
        }

        private static IClassProxy classProxy = new ClassProxy();
    }
}
