using ZalvaLor;
using static ZalvaLor.PathGrid;
using ZalvaLor.Util;
using System;

namespace ZaldaLor
{
    public interface IRemoteDraw
    {
        /// <summary>
        /// 设置远程消息日志级别
        /// </summary>
        /// <param name="level"></param>
        void SetRemoteMessageLogLevel(int level);
  
        /// <summary>
        /// MAC地址
        /// </summary>
        string MAC { set; get; }
  
        /// <summary>
        /// 设置绘制画布
        /// </summary>
        /// <param name="canvas"></param>
        void SetCanvas(IDrawHandle canvas);

        /// <summary>
        /// 发送绘制点
        /// </summary>
        /// <param name="item"></param>
        void SendToRemote(PointItem item);

        /// <summary>
        /// Write-only callback the implementation uses to pass a background selection to the app.
        /// </summary>
        Action<SelectedBackgroundManage> BackGroundHandle
        {
            set;
        }
    }
}
