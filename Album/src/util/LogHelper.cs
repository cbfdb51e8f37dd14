/*
 * Exposes two log4net loggers, loginfo and logerror. The one-argument WriteLog writes to loginfo,
 * and the two-argument one writes the message and exception to logerror, both at Error level.
 */
using System;
using log4net;  //添加此引用

namespace Album.util
{
    public class LogHelper
    {
        #region 使用默认的 DailyLogFile 配置
        public static readonly ILog Loginfo = log4net.LogManager.GetLogger("loginfo");
        public static readonly ILog Logerror = log4net.LogManager.GetLogger("logerror");

        public static void WriteLog(string info)
        {
            Loginfo.Error(info);
        }
        public static void WriteLog(string info, Exception ex)
        {
            Logerror.Error(info, ex);
        }
        #endregion

    }
}
