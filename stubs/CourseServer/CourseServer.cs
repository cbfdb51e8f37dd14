// Replaces the course service of the whiteboard groups: an HTTP server on 127.0.0.1 that keeps the
// groups and their stroke data in memory and answers the requests of ZaldaLor's WebLinkRestServicecs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

namespace CourseServer
{
    [DataContract]
    public class Group
    {
        [DataMember] public string code;
        [DataMember] public string name;
        [DataMember] public string userIdList;
        [DataMember] public string chiefUserId;
    }

    public class CourseService
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Group> groups = new Dictionary<string, Group>();
        private readonly Dictionary<string, string> strokes = new Dictionary<string, string>();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            new CourseService().Start(port);
            Console.WriteLine("Course service on http://127.0.0.1:" + port + "/ ; Enter stops it.");
            Console.ReadLine();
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
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    int status = 200;
                    string answer;
                    lock (groups)
                    {
                        answer = Answer(ctx.Request.HttpMethod, ctx.Request.Url, body, ref status);
                    }
                    ctx.Response.StatusCode = status;
                    byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    ctx.Response.StatusCode = 400;
                }
                ctx.Response.Close();
            }
        }

        // status | groups | groups/{code} | groups/{code}/users/{user} | groups/{code}/strokes
        private string Answer(string method, Uri url, string body, ref int status)
        {
            string[] parts = url.AbsolutePath.Trim('/').Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Uri.UnescapeDataString(parts[i]);
            }
            if (method == "GET" && parts.Length == 1 && parts[0] == "status")
            {
                return "ok";
            }
            if (method == "POST" && parts.Length == 1 && parts[0] == "groups")
            {
                Group asked = FromJson(body);
                Group group;
                // A group without a name yet is completed; an existing complete one stays as it is.
                if (!groups.TryGetValue(asked.code, out group) || string.IsNullOrEmpty(group.name))
                {
                    group = new Group { code = asked.code, name = asked.name, chiefUserId = asked.chiefUserId, userIdList = asked.chiefUserId };
                    groups[asked.code] = group;
                }
                return ToJson(group);
            }
            Group found;
            if (parts.Length < 2 || parts[0] != "groups" || !groups.TryGetValue(parts[1], out found))
            {
                status = 404;
                return null;
            }
            if (method == "GET" && parts.Length == 2)
            {
                return ToJson(found);
            }
            if (method == "PUT" && parts.Length == 4 && parts[2] == "users")
            {
                if (("," + found.userIdList + ",").IndexOf("," + parts[3] + ",") < 0)
                {
                    found.userIdList = string.IsNullOrEmpty(found.userIdList) ? parts[3] : found.userIdList + "," + parts[3];
                }
                return ToJson(found);
            }
            if (parts.Length == 3 && parts[2] == "strokes")
            {
                if (method == "GET")
                {
                    string data;
                    return strokes.TryGetValue(found.code, out data) ? data : "";
                }
                if (method == "PUT")
                {
                    // Only the chief of the group saves the board.
                    string user = Uri.UnescapeDataString(url.Query.Replace("?userName=", ""));
                    if (user != found.chiefUserId)
                    {
                        status = 403;
                        return null;
                    }
                    strokes[found.code] = body;
                    return "";
                }
            }
            status = 404;
            return null;
        }

        private static string ToJson(Group group)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(Group)).WriteObject(stream, group);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static Group FromJson(string json)
        {
            return (Group)new DataContractJsonSerializer(typeof(Group)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        }
    }
}
