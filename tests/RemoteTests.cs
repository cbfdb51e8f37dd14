/*
 * Covers MQTT delivery between two clients started on the same course through a local broker,
 * parsing of replay log files into commands, the fixed-width and hex number encoders, and a
 * protobuf round trip of HiPointMessage. Only the first test needs anything outside the process.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Windows;
using GardeFenParser.Protobuf;
using GardeFenParser.StringEx;
using GardeFenRemote;
using GardeFenRemote.Impl.Local;
using GardeFenRemote.MQTT;
using ProtoBuf;
using Xunit;

namespace Tests
{
    public class RemoteTests
    {
        // Needs the mosquitto broker that .ci/run starts on 127.0.0.1:1883.
        [Fact]
        public void MqttMessageReachesOtherClientOnce()
        {
            // A fresh course id keeps this test's messages apart from other clients on the same
            // broker.
            string course = Guid.NewGuid().ToString("N");
            var got = new BlockingCollection<byte[]>();
            var other = new MQRemoteClient();
            other.SetMQTT("127.0.0.1", 1883);
            other.Start(course, got.Add);
            other.Start(course, got.Add);   // a restart must not deliver each message twice
            // The shared factory client sends; it also joins the course, with a handler that
            // ignores what it receives.
            HiRemoteFactory.Client.SetMQTT("127.0.0.1", 1883);
            HiRemoteFactory.Client.Start(course, b => { });

            HiRemoteFactory.Client.SendMessage(Encoding.UTF8.GetBytes("stroke"));
            Assert.True(got.TryTake(out byte[] msg, 10000));
            Assert.Equal("stroke", Encoding.UTF8.GetString(msg));
            // A one-second wait that must find nothing, proving the message arrived once.
            Assert.False(got.TryTake(out msg, 1000));
        }

        [Fact]
        public void ReplayLogIsParsed()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] {
                "2020-01-04 13:34:11,288 HS_ERROR send:AAA",
                "2020-01-04 13:34:11,290 HS_ERROR send:   ",
                "2020-01-04 13:34:11,300 HS_ERROR receive:BBB",
                "2020-01-04 13:34:11,362 HS_ERROR receive:CCC",
                "some other line" });
            // Only the non-blank send line counts; the blank send, the receive lines and the
            // unrelated line give no command.
            Assert.Equal(new[] { "AAA" }, LocalMessageHandle.ReadCommands(file).ConvertAll(b => Encoding.UTF8.GetString(b)));
            var ex = LocalMessageHandle.ReadCommandsEx(file);
            // CCC's 62 matches the 362 − 300 ms between the two receive timestamps.
            Assert.Equal(new long[] { 15, 0, 62 }, ex.ConvertAll(w => w.WaitTime));
            Assert.Equal("CCC", Encoding.UTF8.GetString(ex[2].Message));
            Assert.Null(LocalMessageHandle.ReadCommands(file + ".none"));
            File.Delete(file);
        }

        [Fact]
        public void NumberEncodersRoundTrip()
        {
            var w = new DoubleWrapper();
            var sb = new StringBuilder();
            MessageUtil.AppendPoint(w, sb, new Point(-12.3456, 9999.5));
            // The expected text reads as two 8-character fields, seven digits in thousandths then
            // a sign digit: 0012346 with 1 is −12.346 (−12.3456 rounded), 9999500 with 0 is
            // 9999.5.
            Assert.Equal("0012346199995000", sb.ToString());
            Assert.Equal(new Point(-12.346, 9999.5), MessageUtil.GetPoint(w, sb.ToString(), 0));
            // 10000 would need 10000000 thousandths, eight digits, so it is refused.
            Assert.False(w.Init(10000));
            Assert.False(w.Init("00010002", 0));   // sign character must be 0 or 1

            // The expected values fit tenths written as two hex digits: 1.5 is 15, 0x0F; 30 would
            // be 300, past FF.
            Assert.Equal("0F", PointItem16Str.GetStringOf16Binary(1.5));
            Assert.Equal(12.3, PointItem16Str.GetDoubleBy16BinString(PointItem16Str.GetStringOf16Binary(12.3)));
            Assert.Equal("FF", PointItem16Str.GetStringOf16Binary(30));   // out of range: clamped to two characters
        }

        [Fact]
        public void ProtobufMessageRoundTrip()
        {
            var msg = new HiPointMessage { MAC = "0E-ED-A2-F3-0F-46", CmdType = PointCmdType.Figure,
                Header = new HiPointHeader { DeviceId = 7, CmdAction = 48, Color = 3, SendIndex = 42 } };
            var stream = new MemoryStream();
            Serializer.Serialize(stream, msg);
            stream.Position = 0;
            var back = Serializer.Deserialize<HiPointMessage>(stream);
            Assert.Equal(msg.MAC, back.MAC);
            Assert.Equal(PointCmdType.Figure, back.CmdType);
            Assert.Equal(42, back.Header.SendIndex);
            Assert.Equal(48, back.Header.CmdAction);
            Assert.Null(back.BaseMsg);
        }
    }
}
