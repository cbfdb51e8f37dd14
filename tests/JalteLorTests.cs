using System;
using System.IO;
using System.Text;
using JalteLor;
using JalteLor.RemoteExtends;
using Xunit;

namespace Tests
{
    public class JalteLorTests
    {
        // A board file (.hmf) packs the page's part files behind the "WINWBF" mark; unpacking
        // gives each back byte for byte, across the 1024-byte copy chunks.
        [Fact]
        public void BoardFilePacksAndUnpacks()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jl" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string strokes = Path.Combine(dir, "page1.isf"), conf = Path.Combine(dir, "背景.conf");
                byte[] data = new byte[2500];
                new Random(7).NextBytes(data);
                File.WriteAllBytes(strokes, data);
                File.WriteAllText(conf, "color\n#FFFFFFFF");
                ComposeDecompose pack = new ComposeDecompose();
                pack.AddFile(strokes);
                pack.AddFile(conf);
                string hmf = Path.Combine(dir, "board.hmf");
                Assert.True(pack.ComposeFiles(hmf));
                Assert.True(ComposeDecompose.IsWinWhiteBoardFile(hmf));
                Assert.False(ComposeDecompose.IsWinWhiteBoardFile(strokes));

                string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
                Assert.True(new ComposeDecompose().DecomposeFile(hmf, outDir));
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(outDir, "page1.isf")));
                Assert.Equal("color\n#FFFFFFFF", File.ReadAllText(Path.Combine(outDir, "背景.conf")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // An entry whose name climbs out of the target folder is skipped; the next entry is
        // still unpacked.
        [Fact]
        public void BoardFileEntryOutsideTargetIsSkipped()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jl" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string hmf = Path.Combine(dir, "evil.hmf");
                using (FileStream fs = File.Create(hmf))
                {
                    fs.Write(Encoding.Unicode.GetBytes("WINWBF"), 0, 12);
                    fs.Write(FileIndex.LongToBytes(2), 0, 8);
                    string[] names = { ".." + Path.DirectorySeparatorChar + "escaped.txt", "ok.txt" };
                    foreach (string name in names)
                    {
                        FileIndex fi = new FileIndex { NameLength = Encoding.Unicode.GetByteCount(name), FileLength = 2 };
                        fs.Write(FileIndex.ConvertToBytes(ref fi), 0, 32);
                    }
                    foreach (string name in names)
                    {
                        byte[] n = Encoding.Unicode.GetBytes(name);
                        fs.Write(n, 0, n.Length);
                        fs.Write(new byte[] { 1, 2 }, 0, 2);
                    }
                }
                string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
                Assert.True(new ComposeDecompose().DecomposeFile(hmf, outDir));
                Assert.False(File.Exists(Path.Combine(dir, "escaped.txt")));
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(outDir, "ok.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The start-process command the board sends: blank ids take the defaults, and the JSON
        // parses back; a command of another kind parses to nothing.
        [Fact]
        public void StartProcessCommandRoundTrip()
        {
            string sent = null;
            ProcessProxy.SendToRemote = s => sent = s;
            try
            {
                ProcessProxy.SendStartProcessToRemote("HighCamera", " ", "u7", true);
            }
            finally
            {
                ProcessProxy.SendToRemote = null;
            }
            ProcessStartDO parsed = RemoteExtendsProxy.Parse(sent);
            Assert.Equal(ProcessProxy.DEFAULT_COURSE_ID, parsed.CourseId);
            Assert.Equal("u7", parsed.UserId);
            Assert.True(parsed.IsTeacher);
            Assert.Equal("HighCamera", parsed.ProcessInfo);

            Assert.Null(RemoteExtendsProxy.Parse(sent.Replace("StartProcess", "StopProcess")));
        }
    }
}
