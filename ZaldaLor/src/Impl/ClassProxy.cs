/*
 * Front object for a classroom session. It ties a drawing canvas to remote point exchange through
 * DrawAdapter and to board storage through AuthorityAdapter, and starts local communication
 * through LocalFaced. Callers set the canvas, the write-ability check and the board callbacks,
 * then call Start. Start hooks canvas commands to SendToRemote and incoming points to
 * OnReceivePoint, then starts the authority work. Points received from the remote side are marked
 * Remote so they are not sent back out.
 */
using ZaldaLor.Draw;
using ZaldaLor.Interface;
using ZaldaLor.Local.Impl;
using System;
using ZalvaLor;
using ZalvaLor.Util;
using static ZalvaLor.PathGrid;
using ZaldaLor.Local;
using GardeFenParser.StringEx;
using GardeFenParser.Handler;

namespace ZaldaLor.Impl
{
    /// <summary>
    /// 课堂代理
    /// </summary>
    class ClassProxy : IClassProxy, ICourse, ILocalCommunication, IRemoteDraw
    {
        /// <summary>
        /// Handed to the canvas only in Start, so IsBoardWriteAble has to be set before Start to
        /// take effect.
        /// </summary>
        private Func<bool> writeAble = null;
        private ILocalFaced localFaced = new LocalFaced();
        private DrawAdapter drawAdapter = new DrawAdapter();
        private IAuthorityAdapter authorityAdapter = new AuthorityAdapter();
        private IDrawHandle canvas = null;
        private Func<byte[]> onSaveBoardData = null;
        private Action<byte[]> onReDrawBoardData = null;

        /// <summary>
        /// 设置远端白板服务器
        /// </summary>
        /// <param name="url"></param>
        public void SetClassService(string url)
        {
            authorityAdapter.SetClassService(url);
        }

        /// <summary>
        /// 背景板处理
        /// </summary>
        public Action<SelectedBackgroundManage> BackGroundHandle { get; set; }
        /// <summary>
        /// Stored as well as passed on, because Start passes the stored value to the authority
        /// adapter again before starting it.
        /// </summary>
        public void SetOnSaveBoardData(Func<byte[]> callback)
        {
            onSaveBoardData = callback;
            authorityAdapter.SetOnSaveBoardData(callback);
        }

        public void SetOnReDrawBoardData(Action<byte[]> callback)
        {
            onReDrawBoardData = callback;
            authorityAdapter.SetOnReDrawBoardData(callback);
        }

        public void StartLocalCommunication(ILocalHandle localHandle)
        {
            localFaced.Start(localHandle);
        }

        /// <summary>
        /// 用于创建唯一标志
        /// </summary>
        public string MAC
        {
            // Static value on PointItemUtil; RemoteHandler.BeforeSend copies it into each outgoing
            // point.
            get
            {
                return PointItemUtil.MAC;
            }

            set
            {
                PointItemUtil.MAC = value;
            }
        }

        public void SetRemoteMessageLogLevel(int level)
        {
            drawAdapter.SetRemoteMessageLogLevel(level);
        }

        /// <summary>
        /// 设置白板
        /// </summary>
        /// <param name="canvas"></param>
        public void SetCanvas(ZalvaLor.Util.IDrawHandle canvas)
        {
            this.canvas = canvas;
        }

        /// <summary>
        /// 开始课堂
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="userName"></param>
        /// <param name="isTeacher"></param>
        public void Start(string courseId, string userName, bool isTeacher)
        {
            // Blank ids return early and nothing is started.
            if (string.IsNullOrWhiteSpace(courseId) || string.IsNullOrWhiteSpace(userName))
            {
                return;
            }
            //开始远端点收发
            drawAdapter.Start(courseId);
            //设置远端点接收器
            drawAdapter.SetReceiveHandle(OnReceivePoint);
            // Without a canvas set beforehand, local strokes are not forwarded and received points
            // are dropped in OnReceivePoint.
            if (null != canvas)
            {
                canvas.WriteAble = writeAble;
                canvas.SetOnCommand(SendToRemote);
            }
            // Both board callbacks are set before start from the last values given by the caller.
            authorityAdapter.SetOnReDrawBoardData(onReDrawBoardData);
            authorityAdapter.SetOnSaveBoardData(onSaveBoardData);
            authorityAdapter.Start(courseId, userName, isTeacher);
        }

        /// <summary>
        /// 结束课堂
        /// </summary>
        public void Stop()
        {
            // Only remote point exchange is stopped here; AuthorityAdapter and LocalFaced are not
            // touched.
            drawAdapter.Stop();
        }

        /// <summary>
        /// 是否可写
        /// <remarks>可设置，可访问</remarks>
        /// </summary>
        public Func<bool> IsBoardWriteAble
        {
            set
            {
                writeAble = value;
            }
        }

        /// <summary>
        /// 远端点接收器
        /// </summary>
        /// <param name="item"></param>
        private void OnReceivePoint(PointItem item)
        {
            if (null != canvas)
            {
                // Marking the point Remote makes SendToRemote and DrawAdapter.SendPoint drop it if
                // the canvas passes it back as a command, so it is not echoed.
                item.Device = PointItem.InputDevice.Remote;
                //接收端点处理之前操作
                RemoteHandler.BeforeHandleRemoteMessage(item);
                //背景图片处理
                bool retVal = SetBackGround(item);
                if (retVal)
                {
                    return;
                }
                //向白板接收远端命令
                canvas.ReceiveCommand(item);
            }

        }

        /// <summary>
        ///设置背景板 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool SetBackGround(PointItem item)
        {
            if (PointItem.CommandAction.ChangeBackGround != item.CmdAction)
            {
                return false;
            }
            // A background change is consumed even with no handler, so it never reaches the
            // canvas.
            if (null == BackGroundHandle)
            {
                return true;
            }
            BackGroundHandle(item.BackGround);
            return true;
        }

        /// <summary>
        /// 向远端发点
        /// </summary>
        /// <remarks>
        /// 太过隐蔽，容易搞错 应该单独一个对象
        /// 当对象不存在时，返回一个空对象处理
        /// </remarks>
        /// <param name="item"></param>
        public void SendToRemote(PointItem item)
        {
            // Same Remote check as in DrawAdapter.SendPoint, so received points stop here before
            // reaching the adapter.
            if (PointItem.InputDevice.Remote == item.Device)
            {
                return;
            }
            //发送point点
            drawAdapter.SendPoint(item);
        }

    }
}
