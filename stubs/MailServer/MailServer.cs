// Replaces the mail provider's SMTP server of the programs' mail share: a console program that receives
// mail on 127.0.0.1 through netDumbster and writes each message (.eml) and its attachments to a folder.
using System;
using System.IO;
using System.Net;
using MimeKit;
using netDumbster.smtp;

namespace MailServer
{
    public class MailService
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "Mail");
            SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(port).Build();
            server.MessageReceived += (s, e) => Save(e.Message.Data, folder);
            Console.WriteLine("Mail server on 127.0.0.1:" + port + ", writing to " + folder + " ; Enter stops it.");
            Console.ReadLine();
            server.Stop();
        }

        // One folder per message: message.eml and each attachment under its own file name.
        public static void Save(string data, string folder)
        {
            string dir = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "message.eml"), data);
            MimeMessage message = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data)));
            foreach (MimeEntity entity in message.Attachments)
            {
                MimePart part = entity as MimePart;
                if (part != null)
                {
                    using (FileStream fs = File.Create(Path.Combine(dir, Path.GetFileName(part.FileName ?? "attachment"))))
                    {
                        part.Content.DecodeTo(fs);
                    }
                }
            }
            Console.WriteLine("Mail from " + message.From + " to " + message.To + ": " + message.Subject + " -> " + dir);
        }
    }
}
