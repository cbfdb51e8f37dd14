using Common;

namespace HiImageViewer
{
    /// <summary>
    /// The viewer's log: messages go to the suite's error log.
    /// </summary>
    public class LogHelper
    {
        public static void WriteLog(string info)
        {
            GlobalConst.LogError(info);
        }
    }
}
