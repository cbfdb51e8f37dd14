/*
 * Exercises the board-file packer and unpacker in temporary folders, and the start-process command
 * round trip. The first test packs page and background files, then unpacks them into a fresh
 * folder, a blocked folder and from a truncated file. The second writes a board file by hand in a
 * layout DecomposeFile accepts: the UTF-16 mark, an 8-byte entry count, one 32-byte index per
 * entry, then each name followed by its data. The third swaps the static ProcessProxy.SendToRemote
 * hook to capture the JSON.
 */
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
        // A board file (.hmf) packs each page's file (NN.thmf) and its background file (NN.txt)
        // behind the "WINWBF" mark; unpacking gives each back byte for byte, across the 1024-byte
        // copy chunks.
        [Fact]
        public void BoardFilePacksAndUnpacks()
        {
            // A unique folder per run keeps runs from sharing files; the finally below removes it
            // even when an assertion fails.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jl" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                ComposeDecompose pack = new ComposeDecompose();
                Random random = new Random(7);
                byte[][] pages = new byte[3][];
                for (int n = 1; n <= 3; n++)
                {
                    // Sizes of 1500, 3000 and 4500 bytes are not multiples of 1024, so each page
                    // ends in a partial chunk (1500 = 1024 + 476).
                    pages[n - 1] = new byte[1500 * n];
                    random.NextBytes(pages[n - 1]);
                    File.WriteAllBytes(Path.Combine(dir, "0" + n + ".thmf"), pages[n - 1]);
                    // Each background text differs by its page number, so an entry written under
                    // the wrong name would fail the checks below.
                    File.WriteAllText(Path.Combine(dir, "0" + n + ".txt"), "color\n#FF00000" + n + "\n");
                    pack.AddFile(Path.Combine(dir, "0" + n + ".thmf"));
                    pack.AddFile(Path.Combine(dir, "0" + n + ".txt"));
                }
                string hmf = Path.Combine(dir, "board.hmf");
                Assert.True(pack.ComposeFiles(hmf));
                Assert.True(ComposeDecompose.IsWinWhiteBoardFile(hmf));
                Assert.False(ComposeDecompose.IsWinWhiteBoardFile(Path.Combine(dir, "01.thmf")));

                string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
                Assert.True(new ComposeDecompose().DecomposeFile(hmf, outDir));
                for (int n = 1; n <= 3; n++)
                {
                    Assert.Equal(pages[n - 1], File.ReadAllBytes(Path.Combine(outDir, "0" + n + ".thmf")));
                    Assert.Equal("color\n#FF00000" + n + "\n", File.ReadAllText(Path.Combine(outDir, "0" + n + ".txt")));
                }

                // An entry that cannot be written is skipped without shifting the ones after it.
                string blockedDir = Directory.CreateDirectory(Path.Combine(dir, "blocked")).FullName;
                // A folder named 01.thmf takes the place of that entry's output file, so writing
                // it fails while 02.thmf must still come out intact.
                Directory.CreateDirectory(Path.Combine(blockedDir, "01.thmf"));
                Assert.True(new ComposeDecompose().DecomposeFile(hmf, blockedDir));
                Assert.Equal(pages[1], File.ReadAllBytes(Path.Combine(blockedDir, "02.thmf")));

                // A cut-off board file ends the unpacking instead of spinning on the missing bytes.
                using (FileStream fs = new FileStream(hmf, FileMode.Open))
                {
                    // Removes the tail of the stored data, so the unpacker meets the end of the
                    // file before an entry is complete.
                    fs.SetLength(fs.Length - 1000);
                }
                string cutDir = Directory.CreateDirectory(Path.Combine(dir, "cut")).FullName;
                // Wait returns false after 10 seconds if DecomposeFile is still running, so a hang
                // fails the test instead of blocking it; the call's own result is not checked
                // here.
                Assert.True(System.Threading.Tasks.Task.Run(() => new ComposeDecompose().DecomposeFile(hmf, cutDir)).Wait(10000));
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
                    // "WINWBF" is 6 UTF-16 characters, 12 bytes.
                    fs.Write(Encoding.Unicode.GetBytes("WINWBF"), 0, 12);
                    fs.Write(FileIndex.LongToBytes(2), 0, 8);
                    // The first name leads to the parent of the target folder; the second is an
                    // ordinary name.
                    string[] names = { ".." + Path.DirectorySeparatorChar + "escaped.txt", "ok.txt" };
                    foreach (string name in names)
                    {
                        // NameLength is in bytes: "ok.txt" is 6 characters, 12 bytes in UTF-16;
                        // each entry holds 2 data bytes.
                        FileIndex fi = new FileIndex { NameLength = Encoding.Unicode.GetByteCount(name), FileLength = 2 };
                        fs.Write(FileIndex.ConvertToBytes(ref fi), 0, 32);
                    }
                    // All index records come first, then for each entry its name bytes followed
                    // directly by its data.
                    foreach (string name in names)
                    {
                        byte[] n = Encoding.Unicode.GetBytes(name);
                        fs.Write(n, 0, n.Length);
                        fs.Write(new byte[] { 1, 2 }, 0, 2);
                    }
                }
                string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
                Assert.True(new ComposeDecompose().DecomposeFile(hmf, outDir));
                // The parent of outDir is dir, so this is where the escaping entry would land.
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
            // Replacing the static hook captures the JSON instead of sending it; the finally sets
            // it back to null so later callers see no test handler.
            ProcessProxy.SendToRemote = s => sent = s;
            try
            {
                // A course id of one space counts as blank and is expected to come back as
                // DEFAULT_COURSE_ID.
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

            // Renaming the command kind in the JSON makes Parse return null instead of a
            // ProcessStartDO.
            Assert.Null(RemoteExtendsProxy.Parse(sent.Replace("StartProcess", "StopProcess")));
        }
    }
}
