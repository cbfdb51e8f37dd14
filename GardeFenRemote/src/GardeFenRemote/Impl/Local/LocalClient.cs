/*
 * Replays drawing commands from a log file as though a classroom pad had sent them. Start launches
 * a background thread that reads every "send" payload through LocalMessageHandle.ReadCommands,
 * then loops: it sends a fixed start/clear/delete-page sequence, plays each payload at a fixed
 * interval and calls FinishCallBack, repeating until Stop clears isPlay or a newer Start replaces
 * the thread. Each payload is parsed into a point, turned into a message by the parser factory and
 * passed to the handle supplied with Start. Nothing is sent to a server; ReconnectServer and
 * SendMessage do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
    public class LocalClient : IRemoteClient
    {
        /// <summary>
        /// 发送速度，单位毫秒
        /// </summary>
        private int sleepMillSeconds = 10;

        /// <summary>
        /// Callback given to Start; every replayed message is delivered to it on the playback
        /// thread.
        /// </summary>
        private System.Action<byte[]> handle = null;
        /// <summary>
        /// Run flag that the playback thread checks before each message and at the end of each
        /// pass.
        /// </summary>
        private bool isPlay = false;
        /// <summary>
        /// The current playback thread; a thread that finds it is no longer this value stops at its
        /// next check.
        /// </summary>
        private Thread thread = null;
        private List<byte[]> messages = null;
        /// <summary>
        /// 重播文件路径
        /// </summary>
        public string RePlayFile { get; set; }

        # region 开始清理画笔命令
        /// <summary>
        /// DELETE_PAGE_COMMAND holds a {0} placeholder that RunClearCommand fills with a page
        /// number before sending.
        /// </summary>
        private static readonly byte[] START_COMMAND = Encoding.UTF8.GetBytes("1008800030E-ED-A2-F3-0F-46601187000008300001E0300000#FFFFFFFF");
        private static readonly byte[] CLEAR_COMMAND = Encoding.UTF8.GetBytes("0000000160E-ED-A2-F3-0F-4660000000000000000050A00000#FFFFFFFF");
        private static readonly byte[] DELETE_PAGE_COMMAND = Encoding.UTF8.GetBytes("0000000330E-ED-A2-F3-0F-4660000000000000000050A0{0}000#FFFFFFFF");
        #endregion

        /// <summary>
        /// 设置消息频率
        /// </summary>
        /// <param name="millSeconds">单位毫秒</param>
        public void SetFrequencyOfPoint(int millSeconds)
        {
            // Clamps the delay to the range 1..500 ms, so 0 becomes 1 and 800 becomes 500.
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
            // Without a handle nothing could receive the replay, so no thread is started.
            if (null == this.handle)
            {
                GlobalConst.LogError("LocalClient:Start failed, not set handle");
                return;
            }

            // Asks any previous playback to stop and waits up to 600 ms. If it has not finished by
            // then, it stops on its own once it sees it has been replaced.
            if (null != this.thread)
            { 
                this.isPlay = false;
                this.thread.Join(600);
            }
            
            // The new thread is stored before isPlay is set, so a previous thread that outlived
            // the 600 ms join sees itself replaced and exits.
            this.thread = new Thread(this.OnThread);
            this.thread.IsBackground = true;
            this.isPlay = true;
            this.thread.Start();
        }

        /// <summary>
        /// Stores the handle first because the parameterless Start refuses to run without one;
        /// courseId is not used.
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
        /// Only clears the flag; the thread finishes the message it is on and then leaves the loop.
        /// </summary>
        public void Stop()
        {
            this.isPlay = false;
        }

        private void OnThread()
        {
            // The file is read again on every Start, so edits to RePlayFile take effect on the
            // next run.
            this.messages = LocalMessageHandle.ReadCommands(this.RePlayFile);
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
            
            // isFirst is never set to true, so the clear sequence is sent before every pass, not
            // only the first.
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
            while (this.isPlay && this.thread == Thread.CurrentThread);

            // After the loop ends, one more START_COMMAND is sent 20 ms later.
            Thread.Sleep(20);
            this.OnHandleMessage(START_COMMAND);
        }

        /// <summary>
        /// 开始清理画笔
        /// </summary>
        private void RunClearCommand()
        {
            // Sequence with its pauses takes about 20 + 20 + 9 × 100 + 20 + 100 = 1060 ms.
            this.OnHandleMessage(START_COMMAND);

            Thread.Sleep(20);

            this.OnHandleMessage(CLEAR_COMMAND);

            Thread.Sleep(20);

            // Counts down from 9 to 1, sending one delete-page command per number with 100 ms
            // between them.
            for (int i = 9; i > 0; i--)
            {
                this.OnHandleMessage( string.Format(DELETE_PAGE_COMMAND.Bytes2String(), i).String2Bytes());
                Thread.Sleep(100);
            }
            
            this.OnHandleMessage(START_COMMAND);
            Thread.Sleep(20);

            this.OnHandleMessage(CLEAR_COMMAND);
            Thread.Sleep(100);

        }

        /// <summary>
        /// Checks the run flag and thread identity before each message, so a stop takes effect
        /// within one interval. FinishCallBack runs after every pass, including one cut short.
        /// </summary>
        private void HandleMessage(List<byte[]> msgs)
        {
            foreach(var msg in msgs)
            {
                if (!this.isPlay || this.thread != Thread.CurrentThread)
                {
                    break;
                }
                this.OnHandleMessage(msg);
                // The pause follows each message; with the default 10 ms, 300 messages take about
                // 3 seconds per pass.
                Thread.Sleep(this.sleepMillSeconds);
            }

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
            // Any step that yields nothing (blank text, no point, no message) drops this entry
            // silently and playback moves on.
            var msg = bytes.Bytes2String();
            if (string.IsNullOrWhiteSpace(msg))
            {
                return;
            }

            var pi = PointItemUtil.CreatePointItem(msg, "");
            if (null == pi)
            {
                return;
            }
            // Colons in the MAC are rewritten as dashes before the message is built, so "aa:bb"
            // becomes "aa-bb".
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

        /// <summary>
        /// Invoked on the playback thread, so a handler that touches UI must marshal the call
        /// itself.
        /// </summary>
        public System.Action FinishCallBack
        {
            get;
            set;
        }
    }
}
