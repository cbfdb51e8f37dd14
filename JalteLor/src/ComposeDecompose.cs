/*
 * Packs a list of files into one container file and unpacks such a container into a directory.
 * Callers queue paths with AddFile and then call ComposeFiles. ComposeFiles writes a 12-byte
 * marker, an 8-byte file count and a block of 32-byte placeholder index entries, then each file's
 * UTF-16 name followed by its bytes, back-filling that file's index entry as it goes.
 * DecomposeFile reads the count and the index block, then SaveFile reads names and contents one
 * after another in the same order, keeping each output path inside the target directory. FileIndex
 * converts index entries and longs to and from big-endian bytes.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace JalteLor
{
    /// <summary>
    /// Holds the queued input paths in arrFiles; the list is only ever added to, so repeated
    /// ComposeFiles calls reuse the same entries.
    /// </summary>
    class ComposeDecompose
    {
        // 文件列表
        ArrayList arrFiles = new ArrayList();

        /// <summary>
        /// 构造函数
        /// </summary>
        public ComposeDecompose()
        {
        }

        /// <summary>
        /// 添加一个文件到文件列表
        /// </summary>
        /// <param name="sFileName">文件名</param>
        public void AddFile(string sFileName)
        {
            // Paths are not checked here; a path that is missing when composing is skipped by
            // WriteFile, and its index entry stays as the zeroed placeholder.
            arrFiles.Add(sFileName);
        }

        /// <summary>
        /// 把加入的多个文件合成一个文件
        /// </summary>
        /// <param name="sFileName">生成的单个文件名</param>
        public bool ComposeFiles(string sFileName)
        {
            // An empty list produces no output file at all and reports failure.
            if (arrFiles.Count == 0)
                return false;

            FileInfo fiComposeFile = new FileInfo(sFileName);
            FileStream fs = null;
            try
            {
                // An existing file is truncated so no older bytes remain past the new end;
                // FileShare.None keeps other processes out while the header is back-filled.
                if (!fiComposeFile.Exists)
                {
                    fs = new FileStream(sFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                }
                else
                {
                    fs = new FileStream(sFileName, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None);
                }
            }
            catch (Exception e)
            {
				ZalvaLor.LogHelper.Error("ComposeFiles Error: " + e.ToString());
                Debug.WriteLine(e.Message);
                return false;
            }

            // 先在文件的开头写上标记，各个文件需要的信息，和各个文件的索引信息
            // 文件标记定义为12个字节，存储的是一个固定字符串"WINWBF"
            string sFlag = "WINWBF";
            byte[] bFlag = Encoding.Unicode.GetBytes(sFlag);
            // Six characters in UTF-16 take exactly 12 bytes, the fixed marker length that
            // IsWinWhiteBoardFile reads back.
            fs.Write(bFlag, 0, 12);

            // 文件的个数，即文件列表的长度
            byte[] bFileNum = null;
            // The count is stored big-endian in 8 bytes at offsets 12 to 19.
            bFileNum = FileIndex.LongToBytes((long)arrFiles.Count);
            fs.Write(bFileNum, 0, 8);

            // 写文件索引的占位符
            FileIndex FI = new FileIndex();
            // Zeroed entries reserve 32 bytes per file so that data can start at a known offset;
            // WriteFile later overwrites each slot in place.
            for (int i = 0; i < arrFiles.Count; i++)
            {
                fs.Write(FileIndex.ConvertToBytes(ref FI), 0, 32);
            }

            // 依次写入每个文件
            long FileStartPos = 20 + 32*arrFiles.Count;
            // Data begins after the 20-byte header and the index block, so with two files it
            // starts at 20 + 64 = 84. This running offset is passed by ref and advanced by each
            // WriteFile call, while the constant 20 tells WriteFile where the index block starts.
            long IndexStartPos = FileStartPos;
            for (int i = 0; i < arrFiles.Count; i++)
            {
                WriteFile(arrFiles[i].ToString(), ref IndexStartPos, 20, fs, i);
            }

            // Closing flushes buffered writes; the result is true even if some inputs were
            // skipped.
            fs.Close();

            return true;
        }

        /// <summary>
        /// 写一个文件到文件（流）的指定位置
        /// </summary>
        /// <param name="sFileName">需要写入的文件</param>
        /// <param name="FileStartPos">写入的位置</param>
        /// <param name="fsWriter">文件流</param>
        private void WriteFile(string sFileName, ref long FileStartPos, long IndexStartPos, FileStream fsWriter, int Index)
        {
            // 读文件
            FileInfo fi = new FileInfo(sFileName);
            // A missing input leaves the running offset unchanged, so the positions of the next
            // file stay correct.
            if (!fi.Exists)
                return;

            FileStream fs = null;
            try
            {
                fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
				ZalvaLor.LogHelper.Error("WriteFile Error: " + e.ToString());
                return;
            }

            // 第一步。在目标文件的相应位置写入文件名，并记录文件名的起始位置和长度
            byte[] bytePageName = Encoding.Unicode.GetBytes(fi.Name);
            // Only the bare file name is stored, as UTF-16 with no terminator; its byte length is
            // recorded in the index.
            fsWriter.Write(bytePageName, 0, bytePageName.Length);

            // 第二步。在目标文件的相应位置写入文件内容，并记录文件内容的起始位置和长度
            byte[] bytePage = new byte[1024];
            int read = 0;
            // Copies in 1 KB blocks; the last pass writes zero bytes when Read returns 0, which
            // ends the loop.
            do
            {
                read = fs.Read(bytePage, 0, 1024);
                fsWriter.Write(bytePage, 0, read);
            } while (read > 0);
            fs.Close();

            // 第三步。在在目标文件的文件头写入文件索引信息
            FileIndex FI = new FileIndex();
            // Example: at offset 84, a name "a.txt" (10 bytes) and 100 bytes of data give
            // NameStartPos 84, NameLength 10, FileStartPos 94 and FileLength 100.
            FI.NameStartPos = FileStartPos;
            FI.NameLength = bytePageName.Length;
            FI.FileStartPos = FileStartPos + bytePageName.Length;
            FI.FileLength = fi.Length;
            // Slot Index lives at 20 + Index*32. After writing it, the stream must go back to the
            // end so the next name is appended rather than overwriting data.
            fsWriter.Seek(IndexStartPos + Index * 32, SeekOrigin.Begin);
            fsWriter.Write(FileIndex.ConvertToBytes(ref FI), 0, 32);
            fsWriter.Seek(0, SeekOrigin.End);

            // Advances the shared offset past the name and contents, so in the example the next
            // file starts at 194.
            FileStartPos = FileStartPos + bytePageName.Length + fi.Length;
        }

        /// <summary>
        /// 判断一个文件是否是备课本格式的文件
        /// </summary>
        /// <param name="sFileName">文件名</param>
        /// <returns>返回判断结果</returns>
        static public bool IsWinWhiteBoardFile(string sFileName)
        {
            // Only the marker is checked here; the count and index are not validated.
            FileInfo fi = new FileInfo(sFileName);
            if (!fi.Exists)
                return false;

            FileStream fs = null;
            try
            {
                fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            }
            catch(Exception e)
            {
				ZalvaLor.LogHelper.Error("IsWinWhiteBoardFile Error: " + e.ToString());
                return false;
            }

            byte[] b = new byte[12];
            int re = 0;
            re = fs.Read(b, 0, 12);
            // A file shorter than 12 bytes cannot carry the marker.
            if (re != 12)
            {
                fs.Close();
                return false;
            }

            string sFlag = Encoding.Unicode.GetString(b);
            fs.Close();

            if (sFlag == "WINWBF")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 解压备课本文件
        /// </summary>
        /// <param name="sFileName">要解压的文件</param>
        /// <param name="sDestDir">解压到的目录</param>
        /// <returns>是否成功</returns>
        public bool DecomposeFile(string sFileName, string sDestDir)
        {
            FileInfo fi = new FileInfo(sFileName);
            if (!fi.Exists)
                return false;

            FileStream fs = null;
            try
            {
                fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
				ZalvaLor.LogHelper.Error("DecomposeFile Error: " + e.ToString());
                return false;
            }

            // Skips the marker without checking it; IsWinWhiteBoardFile is the separate check.
            fs.Seek(12, SeekOrigin.Begin);
            byte[] b = new byte[8];
            int re = 0;
            re = fs.Read(b, 0, 8);
            if (re != 8)
            {
                fs.Close();
                return false;
            }

            long FileNum = FileIndex.BytesToLong(b);
            // A zero or negative count extracts nothing but still returns true.
            if (FileNum > 0L)
            {
                FileIndex[] FI = new FileIndex[FileNum];
                byte[] bFI = new byte[32];
                // Entries are read back to back from offset 20. Their stored positions are never
                // used for seeking, so extraction relies on the data following the index in the
                // order it was written.
                for (int i = 0; i < FileNum; i++)
                {
                    fs.Read(bFI, 0, 32);
                    FI[i] = FileIndex.ConvertToFileIndex(bFI);
                }

                // A trailing separator is needed because SaveFile builds output paths by plain
                // string concatenation.
                if (sDestDir[sDestDir.Length - 1] != Path.DirectorySeparatorChar)
                {
                    sDestDir = sDestDir + Path.DirectorySeparatorChar;
                }

                for (int i = 0; i < FI.Length; i++)
                {
                    // On rejection or on an open failure, SaveFile still skips the contents, which
                    // keeps the stream aligned with the next entry's name.
                    SaveFile(fs, ref FI[i], sDestDir);
                }
            }

            fs.Close();
            return true;
        }

        /// <summary>
        /// 解压一个文件
        /// </summary>
        /// <param name="fsReader">文件流</param>
        /// <param name="FI">文件索引</param>
        /// <param name="sDestDir">解压到的文件夹</param>
        private void SaveFile(FileStream fsReader, ref FileIndex FI, string sDestDir)
        {
            byte[] bName = new byte[FI.NameLength];
            int re = fsReader.Read(bName, 0, bName.Length);
            if (re != bName.Length)
                return;

            string sFileName = Encoding.Unicode.GetString(bName);
            // Rejects names whose full path lands outside sDestDir, such as "..\x", which resolves
            // to a sibling of the directory.
            if (!IsInsideDir(sDestDir, sDestDir + sFileName))
            {
                ZalvaLor.LogHelper.Error("SaveFile Error: invalid entry name " + sFileName);
                // Skipping FileLength bytes leaves the reader at the next entry's name.
                fsReader.Seek(FI.FileLength, SeekOrigin.Current);
                return;
            }
            sFileName = sDestDir + sFileName;

            FileInfo fi = new FileInfo(sFileName);
            FileStream fs = null;
            try
            {
                if (!fi.Exists)
                {
                    fs = new FileStream(sFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                }
                else
                {
                    fs = new FileStream(sFileName, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None);
                }
            }
            catch (Exception e)
            {
				ZalvaLor.LogHelper.Error("SaveFile Error: " + e.ToString());
                Debug.WriteLine(e.Message);
                fsReader.Seek(FI.FileLength, SeekOrigin.Current);
                return;
            }

            // 第二步。解压文件内容
            byte[] bFile = new byte[1024];
            // Example: 2500 bytes are copied as 1024, 1024, then 452. A length of 0 reads nothing,
            // so an empty file is created.
            long nCount = FI.FileLength;
            do
            {
                if (nCount > 1024L)
                {
                    re = fsReader.Read(bFile, 0, 1024);
                    fs.Write(bFile, 0, re);
                    nCount -= re;
                }
                else
                {
                    re = fsReader.Read(bFile, 0, (int)nCount);
                    fs.Write(bFile, 0, re);
                    nCount -= re;
                }
            } while (nCount > 0L && re > 0);

            fs.Close();
        }

        /// <summary>
        /// Returns true only when the full form of sPath lies strictly below sDir; any error while
        /// resolving a path counts as outside.
        /// </summary>
        private static bool IsInsideDir(string sDir, string sPath)
        {
            try
            {
                string sBase = Path.GetFullPath(sDir);
                // Appending the separator stops a sibling such as "C:\out2\x" from matching the
                // prefix "C:\out".
                if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    sBase += Path.DirectorySeparatorChar;
                string sFull = Path.GetFullPath(sPath);
                // The length test excludes the directory itself, and the prefix comparison ignores
                // case.
                return sFull.Length > sBase.Length && sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    // 注：
    // 文件索引的结构（有写32个字节）表示为
    // long  NameStartPos;	// 文件名的起始位置(8个字节)
    // long  NameLength;	// 文件名的长度(8个字节)
    // long  FileStartPos;	// 文件的起始位置(8个字节)
    // long  FileLength;	// 文件长度(8个字节)
    public struct FileIndex
    {
        /// <summary>
        /// Absolute offset of the UTF-16 name bytes in the container.
        /// </summary>
        public long NameStartPos;	// 文件名的起始位置(8个字节)
        public long NameLength;		// 文件名的长度(8个字节)
        public long FileStartPos;	// 文件的起始位置(8个字节)
        /// <summary>
        /// Byte count of the stored contents, taken from the size of the input file.
        /// </summary>
        public long FileLength;		// 文件长度(8个字节)

        /// <summary>
        /// 把索引信息从结构转换为byte[]型数据
        /// </summary>
        /// <param name="FI">索引信息结构</param>
        /// <returns>返回索引信息byte[]型数据</returns>
        static public byte[] ConvertToBytes(ref FileIndex FI)
        {
            // Fields are laid out in declaration order at offsets 0, 8, 16 and 24.
            byte[] b = new byte[32];
            Array.Copy(LongToBytes(FI.NameStartPos), 0, b, 0, 8);
            Array.Copy(LongToBytes(FI.NameLength), 0, b, 8, 8);
            Array.Copy(LongToBytes(FI.FileStartPos), 0, b, 16, 8);
            Array.Copy(LongToBytes(FI.FileLength), 0, b, 24, 8);
            return b;
        }

        /// <summary>
        /// 	long型到字节型的转换
        /// </summary>
        static public byte[] LongToBytes(long lValue)
        {
            // Big-endian, most significant byte first, so 84 becomes seven zero bytes followed by
            // 0x54.
            byte[] b = new byte[8];
            b[0] = (byte)((lValue >> 56) & 0xFF);
            b[1] = (byte)((lValue >> 48) & 0xFF);
            b[2] = (byte)((lValue >> 40) & 0xFF);
            b[3] = (byte)((lValue >> 32) & 0xFF);
            b[4] = (byte)((lValue >> 24) & 0xFF);
            b[5] = (byte)((lValue >> 16) & 0xFF);
            b[6] = (byte)((lValue >> 8) & 0xFF);
            b[7] = (byte)(lValue & 0xFF);

            return b;
        }

        /// <summary>
        /// 把byte[]数据转换为索引信息
        /// </summary>
        /// <param name="bData">byte[]型数据</param>
        /// <returns>返回索引信息</returns>
        static public FileIndex ConvertToFileIndex(byte[] bData)
        {
            // Any buffer other than exactly 32 bytes is rejected with an exception.
            if (bData == null || bData.Length != 32)
                throw new Exception("Invalid parameters!");

            FileIndex FI = new FileIndex();

            // One 8-byte scratch buffer is reused for all four fields, since BytesToLong only
            // reads it.
            byte[] b = new byte[8];
            Array.Copy(bData, 0, b, 0, 8);
            FI.NameStartPos = BytesToLong(b);

            Array.Copy(bData, 8, b, 0, 8);
            FI.NameLength = BytesToLong(b);

            Array.Copy(bData, 16, b, 0, 8);
            FI.FileStartPos = BytesToLong(b);

            Array.Copy(bData, 24, b, 0, 8);
            FI.FileLength = BytesToLong(b);

            return FI;
        }

        /// <summary>
        /// 	字节型到long型的转换
        /// </summary>
        static public long BytesToLong(byte[] bData)
        {
            if (bData == null || bData.Length != 8)
                throw new Exception("Invalid parameters!");

            // Reverses LongToBytes: each step shifts the accumulated value left one byte and adds
            // the next byte, so seven zero bytes followed by 0x54 give 84.
            long l = 0L;
            l += bData[0];
            l <<= 8;
            l += bData[1];
            l <<= 8;
            l += bData[2];
            l <<= 8;
            l += bData[3];
            l <<= 8;
            l += bData[4];
            l <<= 8;
            l += bData[5];
            l <<= 8;
            l += bData[6];
            l <<= 8;
            l += bData[7];

            return l;
        }
    }
}
