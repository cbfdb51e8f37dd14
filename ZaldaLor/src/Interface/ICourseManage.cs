using Common;

namespace ZaldaLor.Interface
{
    interface ICourseManage
    {
        string Address { get; set; }
    
        /// <summary>
        /// Reports whether the web service is reachable for the given course.
        /// </summary>
        bool WebConnectStatus(string courseId);
        
        /// <summary>
        /// 1：该id已存在，信息不全(course_name为空)，需要修改该条信息
        /// 2：新创建一条白板信息(course_name不为空)，同时需要创建POST
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="courseName"></param>
        /// <param name="chiefUserId"></param>
         GroupInfo CreatNewGroup(string courseId,string courseName,string chiefUserId);
        /// <summary>
        ///  获取单条信息
        /// </summary>
        /// <param name="courseId"></param>
        GroupInfo GetSingleGroup(string courseId);
        /// <summary>
        /// 添加用户到白板组
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="userName"></param>
        GroupInfo AddComUserToGroup(string courseId, string userName);

        /// <summary>
        /// 获取白板笔迹信息
        /// </summary>
        /// <param name="courseId"></param>
        string GetStrokeInfoFromGroup(string courseId);
        /// <summary>
        /// 更新白板笔迹信息
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="userName"></param>
        /// <param name="strokeInfo"></param>
        void UpdateStrokeInfoToGroup(string courseId, string userName, string strokeInfo);
    }
}
