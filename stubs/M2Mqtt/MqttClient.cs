// Replaces M2Mqtt's uPLibrary.Networking.M2Mqtt.MqttClient: a small MQTT 3.1.1 client over TCP
// (clean session, keep-alive pings, QoS 0/1/2 in both directions).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    // Connect opens a new session (a dropped one is reopened by calling it again); a background
    // thread reads the broker's packets and hands received messages to a dispatch thread.
    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        // Raised once per message received on a subscribed topic, in arrival order.
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        private const int KEEP_ALIVE_SECONDS = 60;
        private const int TIMEOUT_MS = 30000;
        private const byte CONNECT = 0x10, CONNACK = 0x20, PUBLISH = 0x30, PUBACK = 0x40, PUBREC = 0x50,
            PUBREL = 0x60, PUBCOMP = 0x70, SUBSCRIBE = 0x80, SUBACK = 0x90, PINGREQ = 0xC0;

        private readonly string brokerHostName;
        private readonly int brokerPort;
        private readonly bool secure;
        private readonly X509Certificate caCert;

        private readonly object writeLock = new object();
        // Packets sent that wait for SUBACK, PUBACK or PUBCOMP, by packet id.
        private readonly Dictionary<ushort, ManualResetEvent> waiting = new Dictionary<ushort, ManualResetEvent>();
        // Incoming QoS 2 packet ids whose PUBREL has not come yet (a resent PUBLISH is not raised twice).
        private readonly HashSet<ushort> receivedQos2 = new HashSet<ushort>();
        private TcpClient tcpClient;
        private Stream stream;
        private Timer keepAliveTimer;
        private int lastMessageId;
        private long lastSendTicks;
        private long lastReceiveTicks;
        private volatile bool isConnected;

        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert)
        {
            this.brokerHostName = brokerHostName;
            this.brokerPort = brokerPort;
            this.secure = secure;
            this.caCert = caCert;
        }

        // True from an accepted CONNACK until the connection drops.
        public bool IsConnected
        {
            get { return this.isConnected; }
        }

        // Opens the connection and sends CONNECT; returns the CONNACK return code (0 = accepted).
        // Throws when the broker cannot be reached or does not answer.
        public byte Connect(string clientId)
        {
            this.Close(this.stream);
            TcpClient tcp = new TcpClient();
            try
            {
                tcp.Connect(this.brokerHostName, this.brokerPort);
                tcp.ReceiveTimeout = TIMEOUT_MS;
                Stream s = tcp.GetStream();
                if (this.secure)
                {
                    SslStream ssl = new SslStream(s, false, this.ValidateServerCertificate);
                    ssl.AuthenticateAsClient(this.brokerHostName);
                    s = ssl;
                }

                MemoryStream body = new MemoryStream();
                WriteString(body, "MQTT");
                body.WriteByte(4);      // protocol level 3.1.1
                body.WriteByte(0x02);   // clean session
                WriteUShort(body, KEEP_ALIVE_SECONDS);
                WriteString(body, clientId);
                WritePacket(s, CONNECT, body.ToArray());

                byte header;
                byte[] connack = ReadPacket(s, out header);
                if ((header & 0xF0) != CONNACK || connack.Length < 2)
                {
                    throw new IOException("MQTT broker did not answer CONNECT with CONNACK");
                }
                if (connack[1] != 0)
                {
                    tcp.Close();
                    return connack[1];
                }
                tcp.ReceiveTimeout = 0;

                BlockingCollection<MqttMsgPublishEventArgs> queue = new BlockingCollection<MqttMsgPublishEventArgs>();
                lock (this.writeLock)
                {
                    this.tcpClient = tcp;
                    this.stream = s;
                    this.lastSendTicks = this.lastReceiveTicks = DateTime.UtcNow.Ticks;
                    this.isConnected = true;
                    this.keepAliveTimer = new Timer(this.KeepAlive, s, 10000, 10000);
                }
                new Thread(() => this.ReadLoop(s, queue)) { IsBackground = true, Name = "MQTT reader" }.Start();
                new Thread(() => this.DispatchLoop(queue)) { IsBackground = true, Name = "MQTT dispatch" }.Start();
                return 0;
            }
            catch
            {
                tcp.Close();
                // Errors pass on unchanged here: socket and TLS exceptions, or the IOException
                // raised for a missing CONNACK. M2Mqtt's own Connect wraps a failed connection in
                // its MqttConnectionException, so a caller that catches only that type will not
                // catch these.
                throw;
            }
        }

        // Subscribes to the topics, each with its QoS, and waits for the SUBACK; returns the packet id.
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            ushort id = this.NextMessageId();
            MemoryStream body = new MemoryStream();
            WriteUShort(body, id);
            for (int i = 0; i < topics.Length; i++)
            {
                WriteString(body, topics[i]);
                body.WriteByte(qosLevels[i]);
            }
            this.SendAndWait(SUBSCRIBE | 0x02, body.ToArray(), id);
            return id;
        }

        // Publishes the message; at QoS 1 waits for PUBACK, at QoS 2 for PUBCOMP (after PUBREC/PUBREL).
        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            ushort id = this.NextMessageId();
            MemoryStream body = new MemoryStream();
            WriteString(body, topic);
            if (qosLevel > 0)
            {
                WriteUShort(body, id);
            }
            body.Write(message, 0, message.Length);
            byte header = (byte)(PUBLISH | (qosLevel << 1) | (retain ? 1 : 0));
            if (qosLevel == 0)
            {
                this.Send(header, body.ToArray());
            }
            else
            {
                this.SendAndWait(header, body.ToArray(), id);
            }
            return id;
        }

        private ushort NextMessageId()
        {
            // Packet ids run from 1 to 65535; 0 is not allowed.
            return (ushort)((uint)(Interlocked.Increment(ref this.lastMessageId) - 1) % 65535 + 1);
        }

        private void Send(byte header, byte[] body)
        {
            lock (this.writeLock)
            {
                if (null == this.stream)
                {
                    throw new IOException("MQTT client is not connected");
                }
                WritePacket(this.stream, header, body);
                this.lastSendTicks = DateTime.UtcNow.Ticks;
            }
        }

        private void SendAndWait(byte header, byte[] body, ushort id)
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                lock (this.waiting)
                {
                    this.waiting[id] = done;
                }
                bool acknowledged;
                try
                {
                    this.Send(header, body);
                    done.WaitOne(TIMEOUT_MS);
                }
                finally
                {
                    // The reader removes the entry when the acknowledgement comes; still here = timeout or drop.
                    lock (this.waiting)
                    {
                        acknowledged = !this.waiting.Remove(id);
                    }
                }
                if (!acknowledged)
                {
                    throw new IOException("MQTT broker did not acknowledge packet " + id);
                }
            }
        }

        private void ReadLoop(Stream s, BlockingCollection<MqttMsgPublishEventArgs> queue)
        {
            try
            {
                while (true)
                {
                    byte header;
                    byte[] body = ReadPacket(s, out header);
                    this.lastReceiveTicks = DateTime.UtcNow.Ticks;
                    switch (header & 0xF0)
                    {
                        case PUBLISH:
                            this.OnPublish(header, body, queue);
                            break;
                        case PUBREC:
                            this.Send(PUBREL | 0x02, IdBytes(ToUShort(body, 0)));
                            break;
                        case PUBREL:
                            lock (this.receivedQos2)
                            {
                                this.receivedQos2.Remove(ToUShort(body, 0));
                            }
                            this.Send(PUBCOMP, IdBytes(ToUShort(body, 0)));
                            break;
                        case PUBACK:
                        case PUBCOMP:
                        case SUBACK:
                            ManualResetEvent done;
                            lock (this.waiting)
                            {
                                if (this.waiting.TryGetValue(ToUShort(body, 0), out done))
                                {
                                    this.waiting.Remove(ToUShort(body, 0));
                                    done.Set();
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // The socket closed or broke: the session is over.
                this.Close(s);
                queue.CompleteAdding();
            }
        }

        private void OnPublish(byte header, byte[] body, BlockingCollection<MqttMsgPublishEventArgs> queue)
        {
            int qos = (header >> 1) & 0x03;
            int pos = 2 + ToUShort(body, 0);   // skip the topic name
            ushort id = 0;
            if (qos > 0)
            {
                id = ToUShort(body, pos);
                pos += 2;
            }
            byte[] message = new byte[body.Length - pos];
            Buffer.BlockCopy(body, pos, message, 0, message.Length);

            bool isNew = true;
            if (qos == 1)
            {
                this.Send(PUBACK, IdBytes(id));
            }
            else if (qos == 2)
            {
                lock (this.receivedQos2)
                {
                    isNew = this.receivedQos2.Add(id);
                }
                this.Send(PUBREC, IdBytes(id));
            }
            if (isNew)
            {
                queue.Add(new MqttMsgPublishEventArgs(message));
            }
        }

        private void DispatchLoop(BlockingCollection<MqttMsgPublishEventArgs> queue)
        {
            foreach (MqttMsgPublishEventArgs e in queue.GetConsumingEnumerable())
            {
                MqttMsgPublishEventHandler handler = this.MqttMsgPublishReceived;
                if (null != handler)
                {
                    handler(this, e);
                }
            }
        }

        private void KeepAlive(object state)
        {
            long now = DateTime.UtcNow.Ticks;
            if (now - this.lastReceiveTicks > TimeSpan.FromSeconds(KEEP_ALIVE_SECONDS * 1.5).Ticks)
            {
                this.Close((Stream)state);   // the broker stopped answering
                return;
            }
            long half = TimeSpan.FromSeconds(KEEP_ALIVE_SECONDS / 2).Ticks;
            if (now - this.lastSendTicks >= half || now - this.lastReceiveTicks >= half)
            {
                try
                {
                    this.Send(PINGREQ, new byte[0]);
                }
                catch (Exception)
                {
                    this.Close((Stream)state);
                }
            }
        }

        // Ends the session that uses stream s (nothing happens if a newer session has replaced it).
        private void Close(Stream s)
        {
            lock (this.writeLock)
            {
                if (s != this.stream || null == s)
                {
                    return;
                }
                this.isConnected = false;
                this.stream.Close();
                this.tcpClient.Close();
                this.keepAliveTimer.Dispose();
                this.stream = null;
                this.tcpClient = null;
                this.keepAliveTimer = null;
            }
            lock (this.waiting)
            {
                foreach (ManualResetEvent done in this.waiting.Values)
                {
                    done.Set();
                }
            }
            lock (this.receivedQos2)
            {
                this.receivedQos2.Clear();
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            if (null == this.caCert || errors != SslPolicyErrors.RemoteCertificateChainErrors)
            {
                return false;
            }
            // Trust a chain whose only fault is that its root, the given CA certificate, is not installed.
            X509Certificate2 ca = new X509Certificate2(this.caCert);
            chain.ChainPolicy.ExtraStore.Add(ca);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.Build(new X509Certificate2(certificate));
            foreach (X509ChainStatus status in chain.ChainStatus)
            {
                if (status.Status != X509ChainStatusFlags.UntrustedRoot)
                {
                    return false;
                }
            }
            return chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint == ca.Thumbprint;
        }

        private static byte[] ReadPacket(Stream s, out byte header)
        {
            header = ReadExactly(s, 1)[0];
            int length = 0;
            int shift = 0;
            byte digit;
            do
            {
                digit = ReadExactly(s, 1)[0];
                length |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            return ReadExactly(s, length);
        }

        private static byte[] ReadExactly(Stream s, int length)
        {
            byte[] bytes = new byte[length];
            for (int read = 0, n; read < length; read += n)
            {
                n = s.Read(bytes, read, length - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return bytes;
        }

        private static void WritePacket(Stream s, byte header, byte[] body)
        {
            MemoryStream packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.Write(body, 0, body.Length);
            s.Write(packet.GetBuffer(), 0, (int)packet.Length);
            s.Flush();
        }

        private static void WriteString(Stream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            WriteUShort(s, bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }

        private static void WriteUShort(Stream s, int value)
        {
            s.WriteByte((byte)(value >> 8));
            s.WriteByte((byte)value);
        }

        private static byte[] IdBytes(ushort id)
        {
            return new byte[] { (byte)(id >> 8), (byte)id };
        }

        private static ushort ToUShort(byte[] bytes, int pos)
        {
            return (ushort)((bytes[pos] << 8) | bytes[pos + 1]);
        }
    }
}
