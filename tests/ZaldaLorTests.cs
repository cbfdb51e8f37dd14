/*
 * Drives the local UDP command channel and the course group service. The first test sends JSON
 * commands to LocalFaced and checks both the reply text and the recorded handler call. The second
 * starts an in-process course server, lets a teacher save board bytes and checks that members
 * joining later receive them and are listed in the group.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZaldaLor.Impl;
using ZaldaLor.Impl.Util;
using ZaldaLor.Local;
using ZaldaLor.Local.Impl;
using ZaldaLor.Local.UDP.Util;

namespace Tests
{
    public class ZaldaLorTests
    {
        /// <summary>
        /// Records each ILocalHandle call as text in a blocking collection, so the test thread can
        /// wait for calls made on the receiving side.
        /// </summary>
        class Handle : ILocalHandle
        {
            public BlockingCollection<string> Calls = new BlockingCollection<string>();
            public void OnExit(bool clear) => Calls.Add("exit " + clear);
            public void SetWriteAble(string user) => Calls.Add("writable " + user);
            public void SetUnWriteAble(string user) => Calls.Add("unwritable " + user);
            public void MoveMenubar(int l, int t, int w, int h) => Calls.Add($"move {l} {t} {w} {h}");
            public void HiddenMenubar() => Calls.Add("hide");
            public void ShowMenubar() => Calls.Add("show");
        }

        // Commands come to 127.0.0.1:11025, replies go to 127.0.0.1:11001.
        [Fact]
        public void LocalCommandCallsHandlerAndReplies()
        {
            using (var replies = new UdpClient(new IPEndPoint(IPAddress.Loopback, 11001)))
            using (var sender = new UdpClient())
            {
                // With a timeout, Receive throws after 5 seconds instead of blocking the test
                // forever when no reply comes.
                replies.Client.ReceiveTimeout = 5000;
                var handle = new Handle();
                new LocalFaced().Start(handle);   // what ClassProxy.StartLocalCommunication does (ClassProxy can't load under Mono)
                string Send(string json)
                {
                    byte[] b = Encoding.UTF8.GetBytes(json);
                    sender.Send(b, b.Length, new IPEndPoint(IPAddress.Loopback, 11025));
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    string r;
                    // Replies of "hello" are skipped, so only the answer to this command is
                    // returned.
                    do { r = Encoding.UTF8.GetString(replies.Receive(ref from)); } while (r == "hello");
                    return r;
                }
                // Command type 10070 with left, top, width and height calls MoveMenubar with those
                // four values and answers MOVE_MENU_RET.
                Assert.Equal(UdpMsg.MOVE_MENU_RET, Send("{\"commandType\":10070,\"detailMessage\":{\"left\":1,\"top\":2,\"width\":3,\"height\":4}}"));
                Assert.Equal("move 1 2 3 4", handle.Calls.Take());
                // An unknown command type gets the error text and reaches no handler method, which
                // Assert.Empty then checks.
                Assert.Equal("bad msg for whiteboard", Send("{\"commandType\":1,\"detailMessage\":{}}"));
                Assert.Empty(handle.Calls);
            }
        }

        [Fact]
        public void CourseGroupSavesAndRestoresBoard()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var server = new CourseServer.CourseService();
            server.Start(port);
            string course = Guid.NewGuid().ToString("N");

            var teacher = new AuthorityAdapter();
            teacher.SetClassService("http://127.0.0.1:" + port + "/");
            // The teacher supplies the board bytes the server is expected to keep for the course.
            teacher.SetOnSaveBoardData(() => new byte[] { 1, 2, 3 });
            teacher.Start(course, "teacher", true);
            var rest = WebLinkRestServicecs.GetInstance();
            // Polls up to 50 times 100 ms, about 5 seconds, until the group has stroke info, so
            // the student starts only after the teacher's save arrived.
            for (int i = 0; i < 50 && string.IsNullOrEmpty(rest.GetStrokeInfoFromGroup(course)); i++)
            {
                Thread.Sleep(100);
            }

            var got = new BlockingCollection<byte[]>();
            var student = new AuthorityAdapter();
            student.SetOnReDrawBoardData(got.Add);
            student.Start(course, "student", false);
            Assert.True(got.TryTake(out byte[] board, 5000));
            Assert.Equal(new byte[] { 1, 2, 3 }, board);
            var group = rest.GetSingleGroup(course);
            Assert.Equal("teacher", group.chiefUserId);
            // Members are listed comma-separated in joining order.
            Assert.Equal("teacher,student", group.userIdList);

            // A name that is part of a member's name is still a new member.
            var teach = new AuthorityAdapter();
            teach.SetOnReDrawBoardData(got.Add);
            teach.Start(course, "teach", false);
            Assert.True(got.TryTake(out board, 5000));
            Assert.Equal("teacher,student,teach", rest.GetSingleGroup(course).userIdList);
            server.Stop();
        }
    }
}
