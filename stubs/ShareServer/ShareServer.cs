// Replaces the QR share server of the whiteboard and the album: an HTTP server on 127.0.0.1 that takes the
// multipart uploads of Common's RestfulServiceHelper.syncInvokeIncFile (fields "title" and "file") at
// shareWithPicShow, shareWithPicShow.json and shareWithPicShowNew.json, keeps each file in a folder, answers
// {"code":"0","result":"<address of the file>"} and serves the file at that address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ShareServer
{
    public class ShareService
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public ShareService(string folder)
        {
            this.folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(this.folder);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8091;
            ShareService service = new ShareService(args.Length > 1 ? args[1] : "Shared");
            service.Start(port);
            Console.WriteLine("Share service on http://127.0.0.1:" + port + "/, files in " + service.folder + " ; Enter stops it.");
            Console.ReadLine();
            service.Stop();
        }

        public void Start(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(ctx.Request, ctx.Response);
                }
                catch (Exception)
                {
                    ctx.Response.StatusCode = 400;
                }
                ctx.Response.Close();
            }
        }

        // POST .../shareWithPicShow[New][.json] keeps the upload; GET /files/{name} serves it.
        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            string method = path.Substring(path.LastIndexOf('/') + 1);
            if (request.HttpMethod == "GET" && path.StartsWith("/files/"))
            {
                string file = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(method)));
                if (!File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }
                response.ContentType = "application/octet-stream";
                response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(file));
                byte[] data = File.ReadAllBytes(file);
                response.OutputStream.Write(data, 0, data.Length);
                return;
            }
            if (request.HttpMethod != "POST" || (method != "shareWithPicShow" && method != "shareWithPicShow.json" && method != "shareWithPicShowNew.json"))
            {
                response.StatusCode = 404;
                return;
            }
            string name = null;
            string title = "";
            foreach (string[] part in Parts(request))
            {
                if (part[0] == "title")
                {
                    title = part[2];
                }
                else if (part[0] == "file" && part[1] != null)
                {
                    name = Guid.NewGuid().ToString("N") + Path.GetExtension(part[1]);
                    File.WriteAllBytes(Path.Combine(folder, name), Encoding.GetEncoding(28591).GetBytes(part[2]));
                }
            }
            string answer = name == null
                ? "{\"code\":\"1\",\"msg\":\"no file\"}"
                : "{\"code\":\"0\",\"result\":\"http://" + request.Url.Authority + "/files/" + name + "\"}";
            Console.WriteLine(title + " -> " + answer);
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        // The parts of a multipart/form-data body as { name, file name or null, content }; a file's content
        // stays one char a byte (Latin-1), a field's is decoded as UTF-8.
        private static List<string[]> Parts(HttpListenerRequest request)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            string text = latin1.GetString(body.ToArray());
            string boundary = "--" + Regex.Match(request.ContentType, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
            List<string[]> parts = new List<string[]>();
            foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, split);
                string content = part.Substring(split + 4, Math.Max(0, part.Length - split - 6));
                Match field = Regex.Match(headers, "[; ]name=\"?([^\";\r\n]+)\"?");
                Match file = Regex.Match(headers, "filename=\"?([^\";\r\n]+)\"?");
                parts.Add(new[] { field.Groups[1].Value, file.Success ? file.Groups[1].Value : null,
                    file.Success ? content : Encoding.UTF8.GetString(latin1.GetBytes(content)) });
            }
            return parts;
        }
    }
}
