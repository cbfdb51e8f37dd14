/*
 * Replays a log file like LocalClient, but each payload carries its own delay, taken from
 * LocalMessageHandle.ReadCommandsEx, so playback can follow the recorded timing. Start launches a
 * background thread that loads the wrappers, then repeatedly sends the start/clear/delete-page
 * sequence, waits and delivers each payload, and calls FinishCallBack, until Stop or a newer Start
 * ends it. When the parser factory is not in protobuf mode the raw bytes go straight to the
 * handle; otherwise each payload is parsed into a point and converted into a message first.
 * ReconnectServer and SendMessage do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common;
using ZalvaLor;
using GardeFenParser;
using GardeFenParser.StringEx;

namespace GardeFenRemote.Impl.Local
{
    /// <summary>
    /// 这是一个本地客户端。主要用于读取课堂pad 设备发送消息
    /// </summary>
    public class LocalClientEx : IRemoteClient
    {
        /// <summary>
        /// 发送速度，单位毫秒
        /// </summary>
        private int sleepMillSeconds = 10;

        /// <summary>
        /// Handle supplied with Start; all output of the replay thread goes through it.
        /// </summary>
        private System.Action<byte[]> handle = null;
        private bool isPlay = false;
        private Thread thread = null;
        /// <summary>
        /// Rebuilt from RePlayFile each time the playback thread starts.
        /// </summary>
        private List<LocalMessageHandle.MessageWrapper> messages = null;
        /// <summary>
        /// 重播文件路径
        /// </summary>
        public string RePlayFile { get; set; }

        # region 开始清理画笔命令
        /// <summary>
        /// DELETE_PAGE_COMMAND contains a {0} placeholder that RunClearCommand fills with a page
        /// number from 9 down to 1.
        /// </summary>
        private static readonly byte[] START_COMMAND = "1008800030E-ED-A2-F3-0F-46601187000008300001E0300000".String2Bytes();
        private static readonly byte[] CLEAR_COMMAND = "0000000160E-ED-A2-F3-0F-4660000000000000000050A00000".String2Bytes();
        private static readonly byte[] DELETE_PAGE_COMMAND = "0000000330E-ED-A2-F3-0F-4660000000000000000050A0{0}000".String2Bytes();
        #endregion

        /// <summary>
        /// 设置消息频率
        /// </summary>
        /// <param name="millSeconds">单位毫秒</param>
        public void SetFrequencyOfPoint(int millSeconds)
        {
            // Clamps the default delay to 1..500 ms; it is used only for payloads whose own delay
            // is outside 1..5000.
            if (millSeconds < 1)
            {
                millSeconds = 1;
            }
            if (millSeconds > 500)
            {
                millSeconds = 500;
            }
            this.sleepMillSeconds = millSeconds;
        }

        public void Start()
        {
            // A replay with no handle would have no output, so Start stops here.
            if (null == this.handle)
            {
                GlobalConst.LogError("LocalClient:Start failed, not set handle");
                return;
            }

            // Asks the previous thread to stop and waits up to 600 ms; if it is still running, the
            // identity check in its loop makes it exit once this.thread is replaced.
            if (null != this.thread)
            {
                this.isPlay = false;
                this.thread.Join(600);
            }

            this.isPlay = true;
            this.thread = new Thread(this.OnThread);
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        /// <summary>
        /// Handle is stored before delegating because the parameterless Start checks it; courseId
        /// is ignored.
        /// </summary>
        public void Start(string courseId, System.Action<byte[]> handle)
        {
            this.handle = handle;
            this.Start();
        }

        public void ReconnectServer()
        {
        }

        public void SendMessage(byte[] msg)
        {
        }

        /// <summary>
        /// Clears the flag only; the thread notices it before its next message or at the end of the
        /// pass.
        /// </summary>
        public void Stop()
        {
            this.isPlay = false;
        }

        private void OnThread()
        {
            this.messages = LocalMessageHandle.ReadCommandsEx(this.RePlayFile);
            if (null == this.messages)
            {
                GlobalConst.LogError(string.Format("LocalClient:OnThread read {0} file failed, maybe file not exist", this.RePlayFile));
                return;
            }
            if (this.messages.Count < 1)
            {
                GlobalConst.LogError(string.Format("LocalClient:OnThread read {0} file , but no draw message", this.RePlayFile));
                return;
            }

            if (null == this.handle)
            {
                GlobalConst.LogError("LocalClient:OnThread failed, not set handle");
                return;
            }

            // isFirst never becomes true, so the clear sequence precedes every pass.
            var isFirst = false;
            do
            {
                if (!isFirst)
                {
                    this.RunClearCommand();
                }
                isFirst = false;
                this.HandleMessage(messages);
            }
            while (this.isPlay && Thread.CurrentThread == this.thread);

            // After the loop exits, a final START_COMMAND is sent 20 ms later.
            Thread.Sleep(20);
            this.OnHandleMessage(START_COMMAND);
        }

        /// <summary>
        /// 开始清理画笔
        /// </summary>
        private void RunClearCommand()
        {
            this.OnHandleMessage(START_COMMAND);

            Thread.Sleep(20);

            this.OnHandleMessage(CLEAR_COMMAND);

            Thread.Sleep(20);

            // Sends delete-page commands for 9 down to 1, pausing 100 ms after each.
            for (int i = 9; i > 0; i--)
            {
                this.OnHandleMessage(string.Format(DELETE_PAGE_COMMAND.Bytes2String(), i).String2Bytes());
                Thread.Sleep(100);
            }

            this.OnHandleMessage(START_COMMAND);
            Thread.Sleep(20);

            this.OnHandleMessage(CLEAR_COMMAND);
            Thread.Sleep(100);

        }

        private void HandleMessage(List<LocalMessageHandle.MessageWrapper> msgs)
        {
            foreach (var msg in msgs)
            {
                // Checked before the wait, so a stop or replacement ends the pass without sending
                // another payload.
                if (!this.isPlay || Thread.CurrentThread != this.thread)
                {
                    break;
                }
                // Recorded delays outside 1..5000 ms fall back to the default: a first entry with
                // delay 0 waits sleepMillSeconds, 40 waits 40 ms, and 7000 waits the default.
                if (msg.WaitTime < 1 || msg.WaitTime > 5000)
                {
                    Thread.Sleep(this.sleepMillSeconds);
                }
                else
                {
                    // The wait comes before sending, so the recorded gap separates each payload
                    // from the one before it.
                    Thread.Sleep((int)msg.WaitTime);
                }

                this.OnHandleMessage(msg.Message);
            }

            // Called after every pass, whether it finished or was cut short.
            if (null != this.FinishCallBack)
            {
                this.FinishCallBack();
            }
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="bytes"></param>
        private void OnHandleMessage(byte[] bytes)
        {
			// Mode is read for every payload, so changing HiRemoteFactory.IsUsingProtobuf takes
			// effect during playback.
			if(!GardeFenParser.RemoteParserFactory.IsUsingProtobuf)
            {
				if (null != handle)
				{
					handle(bytes);
				}
			}
            else
            {
            
				var msg = bytes.Bytes2String();
				if (string.IsNullOrWhiteSpace(msg))
				{
					return;
				}
				
				// In protobuf mode a payload that is blank, does not parse as a point or yields no
				// message is skipped silently.
				var pi = PointItemUtil.CreatePointItem(msg, "");
				if (null == pi)
				{
					return;
				}
				
				// MAC separators are changed from colons to dashes before the message is built.
				pi.Mac = pi.Mac.Replace(":", "-");
				
				var message = GardeFenParser.RemoteParserFactory.Instancee.CreateMessage(pi);

				if (null == message)
				{
					return;
				}
				
				if (null != handle)
				{
					handle(message);
				}
			}
        }

        /// <summary>
        /// Runs on the playback thread after each pass.
        /// </summary>
        public System.Action FinishCallBack
        {
            get;
            set;
        }
    }
}
