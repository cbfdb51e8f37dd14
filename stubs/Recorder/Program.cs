// Replaces the recorder that Album's camera window starts as Recorder\bin\64bit\obs64.exe:
//   obs64.exe -m --recordpath <folder> --resolution <W>x<H> --cameraname "<device id>" [--cropenable true]
// It writes <folder>\<yyyyMMdd_HHmmss>.avi, a Motion-JPEG AVI of blank (black) frames at 10 frames a
// second, until the process is ended (Album kills it). After each frame the headers and the index are
// rewritten, so the file is a complete video whenever the process is killed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;

namespace Recorder
{
    internal static class Program
    {
        private const int Fps = 10;

        private static int Main(string[] args)
        {
            string recordPath = ".", cameraName = "";
            int width = 1280, height = 720;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--recordpath")
                    recordPath = args[++i];
                else if (args[i] == "--cameraname")
                    cameraName = args[++i];
                else if (args[i] == "--resolution")
                {
                    string[] size = args[++i].Split('x');
                    width = int.Parse(size[0]);
                    height = int.Parse(size[1]);
                }
            }
            Directory.CreateDirectory(recordPath);
            string file = Path.Combine(recordPath, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".avi");
            Console.WriteLine("Recording " + cameraName + " at " + width + "x" + height + " to " + file);
            byte[] frame = BlankJpeg(width, height);
            using (var avi = new AviWriter(file, width, height, Fps))
            {
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    while (avi.Frames <= clock.ElapsedMilliseconds * Fps / 1000)
                        avi.AddFrame(frame);
                    Thread.Sleep(1000 / Fps);
                }
            }
        }

        private static byte[] BlankJpeg(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Black);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// RIFF AVI with one MJPG video stream: hdrl (avih, strl: strh, strf), the movi list of 00dc chunks,
    /// then idx1, which is written again after each new frame.
    /// </summary>
    internal sealed class AviWriter : IDisposable
    {
        private const int MoviFourCC = 220;
        private readonly FileStream stream;
        private readonly BinaryWriter writer;
        private readonly List<int[]> index = new List<int[]>();
        private long moviEnd = MoviFourCC + 4;
        private int maxFrame;

        public int Frames { get { return index.Count; } }

        public AviWriter(string path, int width, int height, int fps)
        {
            stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            writer = new BinaryWriter(stream, Encoding.ASCII);
            Chunk("RIFF", 0); Four("AVI ");
            Chunk("LIST", 192); Four("hdrl");
            Chunk("avih", 56);
            Int(1000000 / fps, 0, 0, 0x10, 0, 0, 1, 0, width, height, 0, 0, 0, 0);
            Chunk("LIST", 116); Four("strl");
            Chunk("strh", 56); Four("vids"); Four("MJPG");
            Int(0, 0, 0, 1, fps, 0, 0, 0, -1, 0);
            writer.Write((short)0); writer.Write((short)0); writer.Write((short)width); writer.Write((short)height);
            Chunk("strf", 40);
            Int(40, width, height);
            writer.Write((short)1); writer.Write((short)24); Four("MJPG");
            Int(width * height * 3, 0, 0, 0, 0);
            Chunk("LIST", 4); Four("movi");
        }

        public void AddFrame(byte[] jpeg)
        {
            stream.Position = moviEnd;
            index.Add(new[] { (int)(moviEnd - MoviFourCC), jpeg.Length });
            Chunk("00dc", jpeg.Length);
            writer.Write(jpeg);
            if (jpeg.Length % 2 == 1)
                writer.Write((byte)0);
            moviEnd = stream.Position;
            maxFrame = Math.Max(maxFrame, jpeg.Length);
            Chunk("idx1", index.Count * 16);
            foreach (int[] entry in index)
            {
                Four("00dc");
                Int(0x10, entry[0], entry[1]);
            }
            long end = stream.Position;
            Patch(4, end - 8);                       // RIFF size
            Patch(MoviFourCC - 4, moviEnd - MoviFourCC); // movi LIST size
            Patch(32 + 16, index.Count);             // avih dwTotalFrames
            Patch(32 + 28, maxFrame);                // avih dwSuggestedBufferSize
            Patch(108 + 32, index.Count);            // strh dwLength
            Patch(108 + 36, maxFrame);               // strh dwSuggestedBufferSize
            writer.Flush();
        }

        public void Dispose()
        {
            writer.Dispose();
        }

        private void Patch(long position, long value)
        {
            stream.Position = position;
            writer.Write((int)value);
        }

        private void Chunk(string fourCC, int size)
        {
            Four(fourCC);
            writer.Write(size);
        }

        private void Four(string fourCC)
        {
            writer.Write(Encoding.ASCII.GetBytes(fourCC));
        }

        private void Int(params int[] values)
        {
            foreach (int v in values)
                writer.Write(v);
        }
    }
}
