/*
 * Starts an external camera program from a Camera folder under the application's startup path. It
 * passes a course id, a user id and a teacher flag on the command line. Start closes any running
 * copy first, and a missing executable makes it return false.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace JalteLor
{
    class HighCameraProxy
    {
        public const string APP_SIGN = "HighCamera";
        private const string APP_NAME = "GardeFenHSCamera.exe";
        private const string APP_PATH = "Camera";

        public static bool UsingHighCamera
        {
            get
            {
                return File.Exists(APPFile);
            }
        }

        public static bool Start(string courseId, string userId, bool isTeacher)
        {
            ProcessUtil.CloseIfExist(APP_NAME);
            return StartImpl(courseId, userId, isTeacher);
        }

        public static bool Start()
        {
            // With the fixed seed 100, suffix is the same value in 0–99 on every call, so userId
            // is always the same "221"-prefixed string.
            var random = new Random(100);
            int suffix = random.Next(100);
            return Start("10001", "221" + suffix, true);
        }

        public static bool IsExist
        {
            get
            {           
                return ProcessUtil.IsExist(APP_NAME);
            }
        }

        private static bool StartImpl(string courseId, string userId, bool isTeacher)
        {
            if(!File.Exists(APPFile))
            {
                return false;
            }

            // For example, courseId " 10001 ", userId "22142" and isTeacher true produce "10001
            // 22142 1"; a null id throws on Trim.
            var argument = $"{courseId.Trim()} {userId.Trim()} {(isTeacher ? 1 : 0)}";
            return ProcessUtil.Start(APPFile, argument);
        }

        private static string appFile = null;
        private static string APPFile
        {
            get
            {
                // The path is built once from Application.StartupPath and then reused from
                // appFile.
                if (!string.IsNullOrWhiteSpace(appFile))
                {
                    return appFile;
                }
                // For example, a startup path of C:\App gives
                // "C:\App/Camera/GardeFenHSCamera.exe", with forward slashes joined onto it.
                appFile = Application.StartupPath + "/" + APP_PATH + "/" + APP_NAME;
                return appFile;
            }
        }
    }
}
