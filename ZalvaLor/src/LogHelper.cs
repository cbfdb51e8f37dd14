/*
 * Thin static wrapper over one shared log4net logger. Info and Error pass text through at those
 * levels, and Exception logs the exception's full ToString text at Error level, so a null argument
 * throws.
 */
using log4net;

namespace ZalvaLor
{
    /// <summary>
    /// 用于日志记录
    /// </summary>
    public class LogHelper
    {
        #region 属性
        public static ILog updateLog = LogManager.GetLogger("日志记录");
        #endregion

        #region 记录日志
        //记录log日志
        public static void Info(string logContent)
        {
            updateLog.Info(logContent);
        }

        public static void Error(string logContent)
        {
            updateLog.Error(logContent);
        }

        public static void Exception(System.Exception ex)
        {
            updateLog.Error(ex.ToString());
        }
        #endregion
    }
}
