/*
 * Builds hex-text command frames for a control board, passes each to an external executable, and
 * parses the board's reply text into shared GlobalConst fields. Each request method wraps a
 * payload in a fixed header, an XOR checksum from CalcXOR and a "BB CC" trailer, then calls
 * SendCMDMsg. Nothing here waits for a reply. The receive methods are called separately with the
 * returned text and store the remote IP and port or the local-network flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Album.util;

namespace Album.common
{
    /// <summary>
    /// 安卓交互
    /// </summary>
    public class AndriodInteraction
    {
         /// <summary> 
        /// XOR加密算法 
        /// </summary> 
        /// <param name="str">待加密字符串</param> 
        /// <returns></returns> 
        private static string CalcXOR(string  str)
        {
            // Tokens come from splitting on single spaces and are parsed as hex. Any bad token,
            // such as an empty one from a double space, makes the method return null. Example: "06
            // C1" gives 0x06 ^ 0xC1 = 0xC7, returned as "C7".
            try
            {
                string[] strBuff = new string[10];
                strBuff = str.Split(' ');    //多个16进制数据求异或        
                Byte byteBuff = (Byte)Convert.ToInt32(strBuff[0], 16);
                for (int i = 1; i < strBuff.Count<string>(); i++)
                {
                    byteBuff = (Byte)(byteBuff ^ (Byte)Convert.ToInt32(strBuff[i], 16));   //异或运算
                }
                string retString = byteBuff.ToString("X2").ToUpper();
                return retString;
            }
            catch
            {
                return null;
            }
        }
       
        /// <summary>
        /// 获取安卓IP
        /// </summary>
        public static void GetAndroidIP()
        {
            string cmd = "DD FF 00 06 C1 46 00 00 01";
            // The checksum covers the six bytes after "DD FF 00": 06^C1=C7, ^46=81, ^00^00=81,
            // ^01=80. The frame therefore ends "01 80 BB CC".
            string xor = CalcXOR("06 C1 46 00 00 01");
            cmd = cmd + " " + xor + " " + "BB CC";
            SendCMDMsg(cmd, GlobalConst.LOCAL_PORT);
        }

        /// <summary>
        /// 从控制板获取IP、port 返回值
        /// </summary>
        /// <param name="receiveString"></param>   
        /// <returns></returns>
        public static  string GetIP_PortFromReceive(string receiveString)
        {
            try
            {
                if (receiveString.Contains("AB AB 00 0C C1 46 00 00 01"))
                {
                    // The index reads below assume the header sits at the very start of the
                    // string, although Contains also matches it later on.
                    string[] array = receiveString.Split(' ');
                    List<string> iplist = new List<string>();
                    if (array.Length >= 15)
                    {
                        // Tokens 9 to 14 are the six data bytes that follow the nine-token header,
                        // converted to decimal strings.
                        for (int j = 9; j < 15; j++)
                        {
                            string sHex = Convert.ToString(Convert.ToInt32(array[j], 16), 10);
                            iplist.Add(sHex);
                        }
                    }
                    // A reply with fewer than 15 tokens leaves the list empty, so this logs an
                    // error and returns "".
                    if (iplist.Count == 6)
                    {
                        string strResult = "";
                        strResult = strResult + iplist[0] + "." + iplist[1] + "." + iplist[2] + "." + iplist[3];
                        GlobalConst.g_remote_ip = strResult;
                        GlobalConst.g_remote_port = Convert.ToInt32(iplist[4]) * 256 + Convert.ToInt32(iplist[5]);
                        strResult += ":";
                        strResult += Convert.ToString(Convert.ToInt32(iplist[4]) * 256 + Convert.ToInt32(iplist[5]));
                        return strResult;
                    }
                    else
                    {
                        LogHelper.WriteLog("整机IP、端口返回错误");
                    }

                }
            }
            catch (Exception ex)
            {
                // Hex parse failures are logged, and the method returns "" without changing the
                // globals.
                LogHelper.WriteLog(ex.Message);
                return "";
            }
            return "";
        }
        
        /// <summary>
        /// 获取是否为局域网络
        /// </summary>
        public static void GetIsLocalNetWork()
        {
            string cmd = "DD FF 00 06 C1 58 00 00 01";
            string xor = CalcXOR("06 C1 58 00 00 01");
            cmd = cmd + " " + xor + " " + "BB CC";
            SendCMDMsg(cmd, GlobalConst.LOCAL_PORT);
        }

        /// <summary>
        /// 从控制板获取是否为局域网络 返回值
        /// </summary>
        /// <param name="receiveString"></param>
        public static  void GetIsLocalNetWorkFromReceive(string receiveString)
        {
            if (receiveString.Contains("AB AB 00 07 C1 58 00 00 01"))
            {
                // Replies shorter than 30 characters are treated as not local.
                if (receiveString.Length < 30)
                {
                    GlobalConst.isLocalNetWork = false;
                }
                else
                {
                    // Offset 27 is the tenth two-character token, after nine tokens of three
                    // characters each. Values other than "00" or "01" leave the flag unchanged.
                    string isLocalNetString = receiveString.Substring(27, 2);
                    if (isLocalNetString.Equals("00"))
                    {
                        GlobalConst.isLocalNetWork = false;
                    }
                    else if (isLocalNetString.Equals("01"))
                    {
                        GlobalConst.isLocalNetWork = true;
                    }
                }
            }
        }

        /// <summary>
        /// 发送byte型命令
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="port"></param>
        public static void SendCMDMsg(string cmd, int port)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // The executable is SerialPortName.exe directly under SerialPortPath. The working
            // directory is a subfolder of the same name.
            startInfo.FileName = Path.Combine(GlobalConst.SerialPortPath + Path.DirectorySeparatorChar + GlobalConst.SerialPortName+ ".exe");
            startInfo.WorkingDirectory = Path.Combine(GlobalConst.SerialPortPath,GlobalConst.SerialPortName);
            // Quoting keeps the space-separated frame together as one command-line argument.
            string arguments1 = "\"" + cmd + "\"";
            string arguments2 = "\"" + port + "\"";
            startInfo.Arguments = arguments1 + " " + arguments2;
            Process process = new Process();
            // The process is started but never waited on or checked.
            process = Process.Start(startInfo);
        }
    }
}
