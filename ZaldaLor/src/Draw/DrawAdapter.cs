using ZalvaLor;
using GardeFenRemote;
using System;

namespace ZaldaLor.Draw
{
	/// <summary>
	/// 点远端适配器
	/// </summary>
	internal class DrawAdapter : IDrawAdapter
	{
        /// <summary>
        /// 设置远端日志级别
        /// </summary>
        /// <param name="level"></param>
		public void SetRemoteMessageLogLevel(int level)
		{
			GardeFenParser.RemoteParserFactory.RemoteMessageLogLevel = level;
		}

		/// <summary>
		/// 点远端收发开始
        /// <remarks>
        /// 不应该是一个适配器去启动，点中心服务器
        /// 应该是有一个专门启动的地方，不应该放在适配器上来处理
        /// </remarks>
		/// </summary>
		/// <param name="courseId"></param>
		public void Start(string courseId)
		{
			// The client is started with the message callback before MessageHandle.Start.
			HiRemoteFactory.Client.Start( courseId, HiRemoteFactory.MessageHandle.OnMessage);
            //中心服务器启动
			HiRemoteFactory.MessageHandle.Start();
		}

		public void Stop()
		{
			HiRemoteFactory.Client.Stop();
		}

        /// <summary>
        /// 发送一个点
        /// </summary>
        /// <param name="point"></param>
		public void SendPoint(PointItem point)
		{
			// The same remote check as in ClassProxy, so the adapter stays guarded when called on
			// its own.
			if (PointItem.InputDevice.Remote == point.Device)
			{
				return;
			}
            //将点信息发送到中心服务器
			HiRemoteFactory.MessageHandle.SendMessage(point);
		}

        /// <summary>
        /// 设置点接收器
        /// </summary>
        /// <param name="handle"></param>
		public void SetReceiveHandle(Action<PointItem> handle)
		{
            //点接收器
			HiRemoteFactory.MessageHandle.SetReceiveHandle(handle);
		}

	}
}
