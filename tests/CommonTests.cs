using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;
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

        // The QR share upload of both programs (ScanCodeShare.shareByIp / shareByDomain) against the share server.
        [Fact]
        public void QrShareUploadIsServedBack()
        {
            int port = FreePort();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var server = new ShareServer.ShareService(folder);
            server.Start(port);
            string url = "http://127.0.0.1:" + port + "/RestfulServices";
            string file = Path.GetTempFileName();
            byte[] zip = { 80, 75, 3, 4, 0, 255, 13, 10, 45, 45 };
            File.WriteAllBytes(file, zip);

            string answer = RestfulServiceHelper.syncInvokeIncFile<string>(url, "shareWithPicShow.json", "20261213 notes", file);
            Response res = new JavaScriptSerializer().Deserialize<Response>(answer);
            Assert.Equal("0", res.code);
            Assert.Equal(zip, new WebClient().DownloadData(res.result));
            Assert.Equal("false", RestfulServiceHelper.syncInvokeIncFile<string>(url, "unknown.json", "t", file));
            server.Stop();
            File.Delete(file);
            Directory.Delete(folder, true);
        }

        // The page lists add above with Top/AddTop/TOP and below with Bottom/AddBottom/BOTTOM/NEXT;
        // the whiteboard's LView_Add tests only UP, so each name must be that one value.
        [Fact]
        public void PageAddNamesShareUpAndDown()
        {
            foreach (GlobalConst.AddInkCanvasEnum up in new[] { GlobalConst.AddInkCanvasEnum.TOP, GlobalConst.AddInkCanvasEnum.Top, GlobalConst.AddInkCanvasEnum.AddTop })
                Assert.Equal(GlobalConst.AddInkCanvasEnum.UP, up);
            foreach (GlobalConst.AddInkCanvasEnum down in new[] { GlobalConst.AddInkCanvasEnum.BOTTOM, GlobalConst.AddInkCanvasEnum.Bottom, GlobalConst.AddInkCanvasEnum.AddBottom, GlobalConst.AddInkCanvasEnum.NEXT })
                Assert.Equal(GlobalConst.AddInkCanvasEnum.DOWN, down);
        }

        // The whiteboard writes page pictures to C:\Program Files\MidevelLauncher\Cache\SaveInkPic;
        // the PDF and the QR and mail shares read them from MidevelPath's Cache\SaveInkPic.
        [Fact]
        public void PagePicturesAreReadWhereTheyAreWritten()
        {
            Assert.Equal(@"C:\Program Files\MidevelLauncher\Cache\SaveInkPic", GlobalConst.MidevelPath + "\\Cache\\SaveInkPic");
        }
    }
}
