using System;
using System.Net.Sockets;

namespace ZaldaLor
{
    /// <summary>
    /// Contract between the whiteboard and the library that saves and restores notes for a course.
    /// </summary>
    public interface ICourse
    {
        /// <summary>
        /// 设置云笔记本地服务url
        /// </summary>
        /// <param name="url">地址</param>
        void SetClassService(string url);
        /// <summary>
        /// 设置onSaveBoardData回调函数，FacadeApi库在保存电子笔记本数据时会调用此回调函数获取电子笔记本数据
        /// </summary>
        /// <param name="callback"></param>
        void SetOnSaveBoardData(Func<byte[]> callback);
        /// <summary>
        /// 设置onReDrawBoardData回调函数，FacadeApi库在恢复云笔记本数据时会调用此回调函数讲恢复的数据返回应用。
        /// </summary>
        /// <param name="callback"></param>
        void SetOnReDrawBoardData(Action<byte[]> callback);
        /// <summary>
        /// 设置IsBoardWriteAble回调函数，FacadeApi库在得到白板是否可写的状态时会调用此回调函数
        /// </summary>
        Func<bool> IsBoardWriteAble { set; }
        /// <summary>
        /// 程序开始，加入白板编辑状态，开始传送操作数据
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="userName"></param>
        /// <param name="isTeacher"></param>
        void Start(string courseId, string userName, bool isTeacher);
        /// <summary>
        /// 退出白板编辑，停止传送操作数据
        /// </summary>
        void Stop();
    }
}
