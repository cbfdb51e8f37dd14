using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Common;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Serves one request and answers with the given status; returns the request body as text.
        static Task<string> ServeOnce(HttpListener listener, int status, string answer)
        {
            return Task.Run(() =>
            {
                var ctx = listener.GetContext();
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                ctx.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                return ctx.Request.Url.AbsolutePath + "\n" + body;
            });
        }

        [Fact]
        public void UploadSendsFileAndTitleAndReturnsAnswer()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/share";
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "board-pages");
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url + "/");
                listener.Start();
                var served = ServeOnce(listener, 200, "{\"code\":\"0\",\"result\":\"http://x/1\"}");
                string answer = RestfulServiceHelper.syncInvokeIncFile<string>(url, "shareWithPicShow.json", "20261213 notes", file);
                string request = served.Result;
                Assert.StartsWith("/share/shareWithPicShow.json", request);
                Assert.Contains("board-pages", request);
                Assert.Contains("20261213 notes", request);
                Assert.Contains("\"code\":\"0\"", answer);

                served = ServeOnce(listener, 500, "refused");
                Assert.Equal("false", RestfulServiceHelper.syncInvokeIncFile<string>(url, "shareWithPicShow.json", "t", file));
            }
            File.Delete(file);
        }
    }
}
