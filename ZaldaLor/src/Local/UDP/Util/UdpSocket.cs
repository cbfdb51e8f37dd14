/*
 * Binds a UDP socket on loopback port 11025 and exchanges JSON command messages with a peer on
 * loopback port 11001, turning them into events. The constructor runs init_server, which creates
 * the client, sends a greeting and starts a background thread running receive. receive decodes
 * each datagram as UTF-8 and passes it to process_msg, which deserializes a JsonMessage and
 * dispatches on commandType. The handlers set GlobalConst flags, raise events and, for several
 * commands, reply with a fixed acknowledgement from UdpMsg. All events are raised on the receive
 * thread.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.IO;
using Common;
using GardeFenRemote;

namespace ZaldaLor.Local.UDP.Util
{
    public class UdpSocket
    {
        /// <summary>
        /// Carries whether the board's strokes should be cleared; raised by process_exit_msg.
        /// </summary>
        public delegate void exitWeLink(bool clearStrokeFlag);
        public event exitWeLink exitWeLinkEvent;
        /// <summary>
        /// Shared by four events, each passed the detailMessage.member field of the incoming
        /// message.
        /// </summary>
        public delegate void setToBeChiefUser(String userId);
        public event setToBeChiefUser applyForChiefUserEvent;
        public event setToBeChiefUser giveUpChiefUserEvent;
        public event setToBeChiefUser setWritableEvent;
        public event setToBeChiefUser setUnwritableEvent;
        /// <summary>
        /// Receives the menubar rectangle from the detailMessage fields left, top, width and
        /// height.
        /// </summary>
        public delegate void setMenuPosition(int left, int top, int width, int high);
        public event setMenuPosition setMenubarEvent;
        public delegate void setMenuBarState();
        public event setMenuBarState showMenubarEvent;
        public event setMenuBarState hiddenMenubarEvent;
        /// <summary>
        /// Receives the detailMessage.whiteboard field of a background command.
        /// </summary>
        public delegate void setBgWeLink(string img);
        public event setBgWeLink setBgWeLinkEvent;

        // 监听端口
        private const int localPort = 11025;
        // 发送端口
        private const int remotePort = 11001;
        /// <summary>
        /// Stays null until init_server succeeds and again after close_server; init_server treats a
        /// non-null value as already initialised.
        /// </summary>
        public UdpClient udpClient = null;

        /// <summary>
        /// Local endpoint the client is bound to; being loopback, only processes on the same
        /// machine can send to it.
        /// </summary>
        public System.Net.IPEndPoint locatePoint;

        /// <summary>
        /// Binds at once; a failure is only logged and the false result is discarded, so a caller
        /// can retry through init_server.
        /// </summary>
        public UdpSocket()
        {
            init_server();
        }

        // 初始化socket
        public bool init_server()
        {
            // Returning early keeps repeated calls from rebinding the port or starting a second
            // receive thread.
            if (udpClient != null)
                return true;
            try
            {
                locatePoint = new IPEndPoint(IPAddress.Loopback, localPort);

                this.udpClient = new UdpClient(locatePoint);
                // These compose the Winsock SIO_UDP_CONNRESET control code; passing a false byte
                // stops Windows from reporting an ICMP port-unreachable reply as a
                // connection-reset error on a later Receive.
                uint IOC_IN = 0x80000000;
                uint IOC_VENDOR = 0x18000000;
                uint SIO_UDP_CONNRESET = IOC_IN | IOC_VENDOR | 12;
                // The control code exists only on Windows; elsewhere the call throws, so it is made there only.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    this.udpClient.Client.IOControl((int)SIO_UDP_CONNRESET, new byte[] { Convert.ToByte(false) }, null);
                }
                // The greeting is sent before the listening thread starts; any reply waits in the
                // socket's receive buffer until receive reads it.
                send("hello");
                //启动监听任务
                Thread threadReceive = new Thread(receive);
                // A background thread does not keep the process alive after the foreground threads
                // end.
                threadReceive.IsBackground = true;
                threadReceive.Start();
                GlobalConst.SAGER_REC_LOG("创建Udp连接成功！监听端口：" + locatePoint, GlobalConst.DebugLevelType.RELEASE);
                return true;
            }
            catch
            {
                // Reached when, for example, port 11025 is already bound by another socket.
                GlobalConst.SAGER_REC_LOG("error: 创建Udp连接失败！", GlobalConst.DebugLevelType.RELEASE);
                return false;
            }
        }

        /// <summary>
        /// Closing releases port 11025, and the null assignment lets a later init_server create a
        /// new client.
        /// </summary>
        public void close_server()
        {
            if (udpClient != null) 
            {
                udpClient.Close();
                GlobalConst.SAGER_REC_LOG("Udp连接关闭！", GlobalConst.DebugLevelType.RELEASE);
            }
            udpClient = null;
        }

        /// <summary>
        /// 接受消息
        /// </summary>
        public void receive()
        {
            // Receive overwrites this with the sender's endpoint; Any and port 0 are only initial
            // values.
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            // The flag is checked only between iterations, and Receive blocks, so clearing it
            // takes effect after the next datagram or exception.
            while (GlobalConst.runThreadFlag){
                try{
                    var bytRecv = udpClient.Receive(ref remote);
                    if (bytRecv != null) {
                        string message = Encoding.UTF8.GetString(bytRecv, 0, bytRecv.Length);
                        GlobalConst.DevDebug("来自" + remote.ToString()+": " + message);
                        // Runs on this background thread, so every event handler is invoked here
                        // and code touching UI state must marshal to its own thread.
                        process_msg(message);
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and the loop continues with the next Receive.
                    GlobalConst.SAGER_REC_LOG("接收Udp消息失败"+e.ToString(),GlobalConst.DebugLevelType.RELEASE);
                }
            }
        }
        // 发送数据
        public void send(string str) 
        {
            // Null, empty or whitespace-only strings are dropped without sending.
            if (string.IsNullOrWhiteSpace(str))
                return;
            byte[] mes = Encoding.UTF8.GetBytes(str);
            try
            {
                // 服务端ip地址 cs模式中客户端使用服务端的ip地址
                IPEndPoint remote = new IPEndPoint(IPAddress.Parse("127.0.0.1"), remotePort);
                udpClient.Send(mes, mes.Length, remote);
                GlobalConst.SAGER_REC_LOG("发送" + remote.ToString() + ": " + str, GlobalConst.DebugLevelType.RELEASE);
            }
            catch
            {
                // Failures, including a null udpClient, are only logged, so callers never see an
                // exception.
                GlobalConst.SAGER_REC_LOG("error: 发送Udp消息失败！", GlobalConst.DebugLevelType.RELEASE);
            }
        }

        /// <summary>
        /// 获本机IP
        /// </summary>
        /// <returns></returns>
        public string GetLocalIP()
        {
            // Returns the first IPv4 address of the first adapter, in enumeration order, that is
            // up, is not loopback and is not described as VMware or VirtualBox.
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var ni in interfaces)
            {
                //虚拟机或容器不接受
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                     || ni.OperationalStatus != OperationalStatus.Up){ continue;}
                // Lowercasing the description makes the match case-insensitive, so "VMware" and
                // "VMWARE" are both skipped.
                if (ni.Description.ToLower().Contains("vmware")
                   || ni.Description.ToLower().Contains("virtualbox"))
                { continue; }
                UnicastIPAddressInformation[] unicastIPAddressInformation = ni.GetIPProperties().UnicastAddresses.ToArray();
                foreach (var uipa in unicastIPAddressInformation)
                {
                    // IPv6 addresses are skipped, so an adapter with only IPv6 addresses yields
                    // nothing.
                    if (uipa.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return uipa.Address.ToString();
                    }
                }

            }
            // Null when no adapter passes the filters.
            return null;
        }

        /// <summary>
        /// 处理json数据
        /// </summary>
        /// <param name="msg"></param>
        public void process_msg(string msg)
        {

            JsonMessage j_msg = null;
            try
            {
                MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(msg));
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(JsonMessage));
                j_msg = (JsonMessage)serializer.ReadObject(mStream);
                j_msg.printMsg();
            }
            catch (Exception json_ex)
            {
                // Malformed JSON is logged and dropped with no reply, unlike an unknown command
                // code, which gets "bad msg for whiteboard".
                GlobalConst.SAGER_REC_LOG("解析json数据失败！" + json_ex, GlobalConst.DebugLevelType.RELEASE);
                return;
            }

            switch (j_msg.commandType)
            {
                case 10012:
                    process_exit_msg(j_msg);
                    break;
                case 10013:
                    // The lowercase comparison makes "ApplyForHost" and "applyforhost" equivalent;
                    // any other commandTypeStr under this code gets no event and no reply.
                    if (j_msg.commandTypeStr.ToLower() == "applyforhost")
                    {
                        if (applyForChiefUserEvent != null)
                        {
                            applyForChiefUserEvent(j_msg.detailMessage.member);
                        }
                        // The acknowledgement is sent whether or not a subscriber exists.
                        send(UdpMsg.APPLEY_FOR_HOST_RET);
                    }
                    else if(j_msg.commandTypeStr.ToLower() == "giveuphost"){
                        if (giveUpChiefUserEvent != null)
                        {
                            giveUpChiefUserEvent(j_msg.detailMessage.member);
                        }
                        send(UdpMsg.GIVE_UP_SHOT_RET);
                    }
                    break;
                case 10060:
                    setbackground_msg(j_msg);
                    break;
                case 10061:
                    sethost_msg(j_msg);
                    break;
                case 10062:
                    setwritable_msg(j_msg);
                    break;
                case 10063:
                    setnotwritable_msg(j_msg);
                    break;
                case 10070:
                    // For the three menu commands the acknowledgement is sent only after the
                    // handler returns.
                    setPosition_msg(j_msg);
                    send(UdpMsg.MOVE_MENU_RET);
                    break;
                case 10071:
                    hiddenMenu_msg(j_msg);
                    send(UdpMsg.HIDDEN_MENU_RET);
                    break;
                case 10072:
                    showMenu_msg(j_msg);
                    send(UdpMsg.SHOW_MENU_RET);
                    break;
                default:
                    GlobalConst.SAGER_REC_LOG("无效信息", GlobalConst.DebugLevelType.RELEASE);
                    send("bad msg for whiteboard");
                    break;
            }
            return;
        }

        /// <summary>
        /// The flag becomes true only when whiteboard equals "clear" exactly; "Clear" or a missing
        /// value gives false.
        /// </summary>
        private void process_exit_msg(JsonMessage jmsg) {
            bool flag = false;
            if (jmsg.detailMessage.whiteboard == "clear")
            {
               flag = true;
            }
            if (exitWeLinkEvent != null)
            {
                exitWeLinkEvent(flag);
            }
            send(UdpMsg.MEETING_EXIST_RET);
            return;
        }

        /// <summary>
        /// Marks this side as chief and raises setWritableEvent directly, without a null check or a
        /// reply, so a subscriber must be attached before this command arrives.
        /// </summary>
        private void sethost_msg(JsonMessage jmsg) {
            GlobalConst.IsChief = true;
            setWritableEvent(jmsg.detailMessage.member);
         }

        private void setwritable_msg(JsonMessage jmsg)
        {
            // The global flag is set before the event, so handlers already see the new writable
            // state.
            GlobalConst.IsWritable = true;
            setWritableEvent(jmsg.detailMessage.member);
        }

        private void setnotwritable_msg(JsonMessage jmsg)
        {
            // As with setwritable_msg, the flag changes before setUnwritableEvent is raised, which
            // also needs a subscriber attached.
            GlobalConst.IsWritable = false;
            setUnwritableEvent(jmsg.detailMessage.member);
        }

        private void setPosition_msg(JsonMessage jmsg)
        {
            // Raised without a null check, so setMenubarEvent needs a subscriber before this
            // command arrives.
            setMenubarEvent(jmsg.detailMessage.left, jmsg.detailMessage.top, jmsg.detailMessage.width, jmsg.detailMessage.height);
        }

        private void hiddenMenu_msg(JsonMessage jmsg)
        {
            // Like showMenu_msg, this raises its event directly, so a subscriber must be attached.
            hiddenMenubarEvent();
        }

        private void showMenu_msg(JsonMessage jmsg)
        {
            showMenubarEvent();
        }

        /// <summary>
        /// Passes the whiteboard field as the background payload; unlike the other handlers it is
        /// null-checked, and no acknowledgement is sent.
        /// </summary>
        private void setbackground_msg(JsonMessage jmsg)
        {
            if (setBgWeLinkEvent != null)
            {
                setBgWeLinkEvent(jmsg.detailMessage.whiteboard);
            }
        }
    }

}
