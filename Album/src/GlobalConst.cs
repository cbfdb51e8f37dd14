namespace Album
{
    /// <summary>
    /// 全局常量
    /// </summary>
    public static class GlobalConst
    {
        /// <summary>
        /// 相册根目录（以 \ 结尾，相册名直接拼在后面）
        /// </summary>
        public static string DEFAULT_PATH = @"D:\SydeRixResource\HiTimeCamera\";

        /// <summary>
        /// 相机相册名，新建相册也以它加序号命名
        /// </summary>
        public static string DEFAULT_DCIM_NAME = "DCIM";

        /// <summary>
        /// 相机拍照保存目录
        /// </summary>
        public static string DEFAULT_DCIM_PATH = DEFAULT_PATH + DEFAULT_DCIM_NAME;

        /// <summary>
        /// 文件路径分隔符
        /// </summary>
        public static char DEFAULT_FILE_NAME_SEPARATOR = '\\';

        /// <summary>
        /// 图片扩展名（小写，带点）
        /// </summary>
        public static string[] imgType = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        /// <summary>
        /// 视频扩展名（小写，带点）
        /// </summary>
        public static string[] videoType = { ".mp4", ".avi", ".mkv", ".rmvb", ".mov", ".mpg", ".wmv" };

        /// <summary>
        /// 本机IP
        /// </summary>
        public static string localNetIp = "127.0.0.1";

        /// <summary>
        /// 控制板返回的安卓IP、端口
        /// </summary>
        public static string g_remote_ip = "";
        public static int g_remote_port = 0;

        /// <summary>
        /// 本地UDP端口，也是串口工具回复的端口
        /// </summary>
        public static int LOCAL_PORT = 12005;

        /// <summary>
        /// 是否局域网络
        /// </summary>
        public static bool isLocalNetWork = false;

        /// <summary>
        /// 拍照是否镜像
        /// </summary>
        public static bool isMirrorMode = false;

        /// <summary>
        /// 串口工具路径、名称
        /// </summary>
        public static string SerialPortPath = @"C:\Program Files (x86)\HiRegistrationService";
        public static string SerialPortName = "HiRegistrationService";
    }
}
