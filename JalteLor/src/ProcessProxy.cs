/*
 * Starts helper processes by name, either locally or on command from another machine; HighCamera
 * is the only name acted on. To send, a JSON start command is built and handed to the SendToRemote
 * callback, and if no callback is set, sending does nothing. On receiving, the text is parsed, its
 * course ID is matched against the local one, and the process is started.
 */
using System;

namespace JalteLor
{
    /// <summary>
    /// 进程代理，进程管理
    /// </summary>
    class ProcessProxy
    {

        /// <summary>
        /// Course ID filled in when the sender has none; a receiver without a course ID accepts
        /// only commands carrying this value.
        /// </summary>
        public const string DEFAULT_COURSE_ID = "10001";
        private static Action<string> sendToRemote = null;

        /// <summary>
        /// When both IDs are non-blank, the camera gets them plus the chief flag from config;
        /// otherwise it starts with no arguments. Any other name returns false.
        /// </summary>
        public static bool OnProcess(string name,string courseId,string userId)
        {
            if (string.Equals("HighCamera", name))
            {
                if (UsingParam(courseId, userId))
                {
                    return HighCameraProxy.Start(courseId, userId, Util.ConfigUtil.IsChief);
                }
                else
                {
                    return HighCameraProxy.Start();
                }
            }
            return false;
        }

        public static bool UsingParam(string courseId, string userId)
        {
            return !string.IsNullOrWhiteSpace(courseId) && !string.IsNullOrWhiteSpace(userId);
        }

        public static bool IsProcessExist(string name)
        {
            if(string.Equals("HighCamera", name))
            {
                return HighCameraProxy.IsExist;
            }
            return false;
        }

        /// <summary>
        /// 发送开启进程命令至远程
        /// </summary>
        /// <param name="name"></param>
        /// <param name="courseId"></param>
        /// <param name="userId"></param>
        /// <param name="isTeacher"></param>
        public static void SendStartProcessToRemote(string name,string courseId,string userId,bool isTeacher)
        {
            if (null == SendToRemote)
            {
                return;
            }
            RemoteExtends.ProcessStartDO processDO = new RemoteExtends.ProcessStartDO();
            processDO.Cmd = RemoteExtends.RemoteExtendsCmd.StartProcess.ToString();
            // Blank IDs are replaced by fallbacks, so the sent command always carries a course ID
            // and a user ID.
            if (string.IsNullOrWhiteSpace(courseId))
            {
                processDO.CourseId = DEFAULT_COURSE_ID;
            }
            else
            {
                processDO.CourseId = courseId;
            }
            if (string.IsNullOrWhiteSpace(userId))
            {
                processDO.UserId = "22101";
            }
            else
            {
                processDO.UserId = userId;
            }
            processDO.IsTeacher = isTeacher;
            processDO.ProcessInfo = name;
            string command = RemoteExtends.RemoteExtendsProxy.Build(processDO);
            SendToRemote(command);
        }

        /// <summary>
        /// 远程命令，教师机/远程
        /// </summary>
        /// <param name="extends"></param>
        public static void OnRemoteExtends(string extends, string myCourseId, string myUserId)
        {
            if (string.IsNullOrWhiteSpace(extends))
            {
                return;
            }
            // Parse returns null for blank text or any command other than StartProcess, so those
            // end here.
            RemoteExtends.ProcessStartDO processDO = RemoteExtends.RemoteExtendsProxy.Parse(extends);
            if (null == processDO)
            {
                return;
            }
            // A command with a blank course ID is ignored, even by a receiver that has none of its
            // own.
            if (string.IsNullOrWhiteSpace(processDO.CourseId))
            {
                return;
            }
            if (!IsMyCourse(processDO, myCourseId))
            {
                return;
            }
            // The process is started with the receiver's own IDs; the sender's UserId and
            // IsTeacher are not used here.
            OnProcess(processDO.ProcessInfo, myCourseId, myUserId);
        }

        /// <summary>
        /// 课程ID是否是自己的
        /// </summary>
        /// <param name="processDO"></param>
        /// <param name="myCourseId"></param>
        /// <returns></returns>
        private static bool IsMyCourse(RemoteExtends.ProcessStartDO processDO,string myCourseId)
        {
            // Example: with local ID "A1", a command for "10001" is rejected. With no local ID,
            // "10001" is accepted and "A1" is rejected.
            if (!string.IsNullOrWhiteSpace(myCourseId) && !string.Equals(processDO.CourseId, myCourseId))
            {
                //教师机课程ID和学生自己的课程ID不一致，课程ID不匹配
                return false;
            }
            //学生无课程ID时，教师机的课程ID必须为10001
            if ((string.IsNullOrWhiteSpace(myCourseId) && !string.Equals(processDO.CourseId, DEFAULT_COURSE_ID)))
            {
                return false;
            }
            return true;
        }

        public static Action<string> SendToRemote
        {
            get
            {
                return sendToRemote;
            }
            set
            {
                sendToRemote = value;
            }
        }


    }
}
