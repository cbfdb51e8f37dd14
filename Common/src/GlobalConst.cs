using System;
using System.IO;
using log4net;

namespace Common
{
    /// <summary>
    /// Settings, paths and the log calls that every assembly of the suite shares.
    /// </summary>
    public static class GlobalConst
    {
        public enum DebugLevelType
        {
            tlINFO, Trace, Normal, Production, info, Info, RELEASE, Error, HIGH, Release_Debug, LOG_LEVEL_INFO, DEUBG, WARN
        }

        /// <summary>Where a new page goes beside the current one: the names the page lists use stand for UP (above) or DOWN (below).</summary>
        public enum AddInkCanvasEnum
        {
            UP, DOWN, TOP = UP, BOTTOM = DOWN, Top = UP, Bottom = DOWN, NEXT = DOWN, AddTop = UP, AddBottom = DOWN
        }

        private static readonly ILog loginfo = LogManager.GetLogger("loginfo");
        private static readonly ILog logerror = LogManager.GetLogger("logerror");

        /// <summary>Writes a message; Error and WARN go to the error log, Trace and DEUBG to debug, the rest to info.</summary>
        public static void SAGER_REC_LOG(string msg, DebugLevelType level = DebugLevelType.tlINFO)
        {
            switch (level)
            {
                case DebugLevelType.Error:
                    logerror.Error(msg);
                    break;
                case DebugLevelType.WARN:
                    logerror.Warn(msg);
                    break;
                case DebugLevelType.Trace:
                case DebugLevelType.DEUBG:
                    loginfo.Debug(msg);
                    break;
                default:
                    loginfo.Info(msg);
                    break;
            }
        }

        public static void LogError(string msg)
        {
            logerror.Error(msg);
        }

        public static void LogDebug(string msg)
        {
            loginfo.Debug(msg);
        }

        /// <summary>Developer trace, written at debug level.</summary>
        public static void DevDebug(string msg)
        {
            loginfo.Debug(msg);
        }

        /// <summary>Root folder of the programs' data (caches, saved boards, meetings); the whiteboard writes its page pictures under it.</summary>
        public static string MidevelPath = @"C:\Program Files\MidevelLauncher";
        /// <summary>Default folder of saved files.</summary>
        public static string DEFAULT_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "JalteLor");
        /// <summary>Local picture folder offered by the insert-picture dialog.</summary>
        public static string localPath = Path.Combine(MidevelPath, "LocalImage");
        /// <summary>Folder of the screen captures of the board.</summary>
        public static string AppImgCapture = Path.Combine(MidevelPath, "Cache", "AppImgCapture");
        /// <summary>Folder and name (without .exe) of the serial-port helper program.</summary>
        public static string SerialPortPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "HiRegistrationService");
        public static string SerialPortName = "HiRegistrationService";

        public static string UserName = "";
        public static string GroupName = "";

        /// <summary>Address and UDP port of the board's Android side, learnt at run time.</summary>
        public static string g_remote_ip = "";
        public static int g_remote_port = 12005;

        public static bool runThreadFlag = true;
        public static bool IsWritable = true;
        public static bool IsChief = false;

        public static double screenWidth = 1920;
        public static double screenHeight = 1080;
        public static double MainWindowWidth = 1920;
        public static double MainWindowHeight = 1080;
        public static double MainWindowLeft = 0;
        public static double MainWindowTop = 0;

        /// <summary>Side of one cell of an inserted table, in pixels.</summary>
        public static double EXCEL_CELL_SIDE = 60;
    }
}
