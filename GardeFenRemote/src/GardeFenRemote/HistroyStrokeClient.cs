/*
 * Wraps a file in a BinaryReader and a BinaryWriter so the file can be read in 1024-byte chunks or
 * written whole buffers at a time, and reports a true/false result as a JSON datagram to UDP port
 * 11001 on the local machine. The reader and writer are kept in fields, so the open method has to
 * run before the matching read, write or close calls. Read progress is held in file_length and
 * real_read, so one instance follows one file through to its end. Failures are written to the
 * console and returned as false or -1 rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Common;

namespace GardeFenRemote
{
    public class HistroyStrokeClient
    {
        /// <summary>
        /// Fixed destination port for sendRespToLocal; HostName and Port from the constructor are
        /// not used by the datagram.
        /// </summary>
        private const int remotePort = 11001;

        private string HostName;
        private int Port;

        private BinaryReader br;
        private BinaryWriter bw;

        /// <summary>
        /// Set by openFileReader; fileReader compares real_read against it to size each chunk.
        /// </summary>
        private long file_length = 0;
        private long real_read = 0;

        public HistroyStrokeClient(string hostname, int port)
        {
            HostName = hostname;
            Port = port;
        }

        /// <summary>
        /// On success br and file_length describe the new file; real_read is not reset here, so
        /// reusing an instance for a second file continues counting from the first.
        /// </summary>
        private bool openFileReader(string filePath)
        {
            try
            {
                FileStream fs = File.Open(filePath, FileMode.Open);
                file_length = fs.Length;
                br = new BinaryReader(fs);
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message + "\n Cannot open file.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the number of bytes requested, not the count ReadBytes actually gave back. For a
        /// 2500-byte file the calls return 1024, 1024, 452 and then 0 once the file is exhausted;
        /// -1 means an IOException.
        /// </summary>
        public int fileReader(ref byte[] retdata)
        {
            int readlen = 0;
            try
            {
                if (real_read + 1024 <= file_length)
                {
                    readlen = 1024;
                }
                else
                {
                    // Cast is safe because this branch only runs when fewer than 1024 bytes
                    // remain.
                    readlen = (int) (file_length - real_read);
                }
                retdata = br.ReadBytes(readlen);
                real_read += readlen;
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message + "\n Cannot read from file.");
                return -1;
            }
            return readlen;
        }

        public void fileReaderClose()
        {
            br.Close();
        }

        public bool sendFileToQueue(string QueueName, string FileName)
        {
            try
            {
            }
            catch { }
            return false;
        }

        void sendRespToLocal(bool flag)
        {
            // The result goes into the res field as the text of bool.ToString, so the receiver
            // sees "True" or "False".
            string ret = "{ \"sequence\": 10075, \"status\": \"received\",\"commandType\": 10075, \"commandTypeStr\": \"catchStroke\", \"detailMessage\": {\"res\":\"" + flag.ToString() + "\"}}";

            byte[] sendbuf = Encoding.UTF8.GetBytes(ret);

            try
            {
                // A new UdpClient is created for every response; send errors are logged instead of
                // thrown.
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse("127.0.0.1"), remotePort);
                System.Net.Sockets.UdpClient remotemsg = new System.Net.Sockets.UdpClient();
                remotemsg.Send(sendbuf, sendbuf.Length, ep);
                GlobalConst.SAGER_REC_LOG("发送" + ep.ToString() + ": " + ret, GlobalConst.DebugLevelType.LOG_LEVEL_INFO);
            }
            catch (Exception se)
            {
                GlobalConst.SAGER_REC_LOG("error: 发送Udp消息失败！" + se.ToString(), GlobalConst.DebugLevelType.LOG_LEVEL_INFO);
            }
        }

        /// <summary>
        /// Sends the local response after the queue call returns, so the reply reports that call's
        /// result.
        /// </summary>
        public void SendFileToRemote(string QueueName, string FileName)
        {
            bool res = false;
            res = sendFileToQueue(QueueName, FileName);

            sendRespToLocal(res);
        }

        private bool openWriterFile(string filePath)
        {
            try
            {
                // FileMode.Create replaces any existing file at the path.
                FileStream fs = new FileStream(filePath, FileMode.Create);
                bw = new BinaryWriter(fs);
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message + "\n Cannot create file.");
                return false;
            }

            return true;
        }

        void WriteFile(byte[] retdata)
        {
            try
            {
                bw.Write(retdata);
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message + "\n Cannot write to file.");
            }
        }

        void FileWriterClose()
        {
            bw.Close();
        }

        public bool DownloadHistroyStroke(string queueName, string filename)
        {
            try
            {
            }
            catch { }
            return false;
        }
    }
}
