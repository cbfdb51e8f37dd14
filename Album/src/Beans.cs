/*
 * Simple data holders for the album. It wraps a FileInfo or a DirectoryInfo and pairs the source
 * and target paths of a pending copy. Static fields carry the time line's scroll offset from one
 * window to the next, and an exception type marks connection failures.
 */
using System.IO;

namespace Album
{
    public class FileInfoBean
    {
        public FileInfo fileInfo;
    }

    public class DirectoryInfoBean
    {
        public DirectoryInfo directoryInfo;
    }

    /// <summary>
    /// 待复制文件：源路径与目标路径
    /// </summary>
    public class CopyFileInfoBean
    {
        public string sourcepath;
        public string destpath;

        public CopyFileInfoBean(string sourcepath, string destpath)
        {
            this.sourcepath = sourcepath;
            this.destpath = destpath;
        }
    }

    /// <summary>
    /// 主窗口状态：返回相册时间线时恢复滚动位置
    /// </summary>
    public static class MainWindowState
    {
        public static bool FallBack;
        public static double AlbumTimeLine_XOffset;
    }

    /// <summary>
    /// 网络连接异常
    /// </summary>
    public class ConnectionException : System.Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }
    }
}
