/*
 * Packs a list of files into one container file and unpacks such a container into a directory. The
 * container starts with a 12-byte "WINWBF" tag in UTF-16, then an 8-byte file count, then one
 * 32-byte FileIndex entry per file, then each file's UTF-16 name followed by its raw bytes.
 * ComposeFiles first writes placeholder index entries, and WriteFile fills each entry in once that
 * file's position is known. DecomposeFile reads the index, then SaveFile reads the names and data
 * in stream order. IsInsideDir keeps every extracted file under the destination directory.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Diagnostics;

namespace JalteLor
{
	class ComposeDecompose
	{
		/// <summary>
		/// Paths in the order they were added; that order fixes both the index slot and the data
		/// order of each file.
		/// </summary>
		private ArrayList arrFiles = new ArrayList();

		public ComposeDecompose()
		{
		}

		public void AddFile(string sFileName)
		{
			arrFiles.Add (sFileName);
		}

		// 组合文件
		public bool ComposeFiles(string sFileName)
		{
			// An empty list returns false before the output file is created or truncated.
			if ( arrFiles.Count == 0 )
				return false;

			FileInfo fi = new FileInfo ( sFileName );
			FileStream fsWriter = null;
			try
			{
				if ( ! fi.Exists ) 
				{
					fsWriter = new FileStream ( sFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None );
				}
				else 
				{
					fsWriter = new FileStream ( sFileName, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None );
				}
			}
			catch (Exception ex)
			{
				ZalvaLor.LogHelper.Error("ComposeFiles Error: " + ex.ToString());
				Debug.WriteLine ( ex.Message );
				return false;
			}

			// "WINWBF" is 6 UTF-16 characters of 2 bytes each, which gives exactly the 12 bytes
			// that IsWinWhiteBoardFile reads back.
			string sID = "WINWBF";
			byte[] byIDBytes = Encoding.Unicode.GetBytes ( sID );
			fsWriter.Write ( byIDBytes, 0, 12 );

			byte[] byCountBytes = null;
			byCountBytes = FileIndex.LongToBytes ( arrFiles.Count );
			fsWriter.Write ( byCountBytes, 0, 8 );

			// Zeroed entries reserve 32 bytes per file so the data can start after the whole
			// index; WriteFile later overwrites each slot.
			FileIndex FI = new FileIndex();
			int i = 0;
			for ( ; i<arrFiles.Count; i++ )
			{
				fsWriter.Write ( FileIndex.ConvertToBytes ( ref FI ), 0, 32 );
			}

			// Example: with 3 files the data starts at 12 + 8 + 96 = 116.
			long iStartPos = 12 + 8 + 32 * arrFiles.Count;
			long FileStartPos = iStartPos;
			for ( i=0; i<arrFiles.Count; i++ )
			{
				WriteFile ( arrFiles[i].ToString(), ref FileStartPos, 12 + 8, fsWriter, i );
			}

			fsWriter.Close ();

			return true;
		}

		/// <summary>
		/// Appends the name and content at the current end of the stream, then seeks back to write
		/// this file's index slot. It then returns to the end and advances FileStartPos by the name
		/// and content length. A missing or unopenable source returns early, leaving its slot as
		/// the placeholder and FileStartPos unchanged.
		/// </summary>
		private void WriteFile( string sFileName, ref long FileStartPos, long IndexStartPos, FileStream fsWriter, int Index )
		{
			FileInfo fi = new FileInfo ( sFileName );
			if ( ! fi.Exists )
				return;

			FileStream fsReader = null;
			try
			{
				fsReader = new FileStream ( sFileName, FileMode.Open, FileAccess.Read );
			}
			catch (Exception ex)
			{
				ZalvaLor.LogHelper.Error("WriteFile Error: " + ex.ToString());
				return;
			}

			byte[] byFileName = Encoding.Unicode.GetBytes ( fi.Name );
			fsWriter.Write ( byFileName, 0, byFileName.Length );

			byte[] byBuff = new byte[1024];
			int ReadBytes = 0;
			// Copies until Read returns 0; the last Write has a count of 0 and writes nothing.
			do 
			{
				ReadBytes = fsReader.Read ( byBuff, 0, 1024 );
				fsWriter.Write ( byBuff, 0, ReadBytes );
			} while ( ReadBytes > 0 );

			fsReader.Close ();

			FileIndex FI = new FileIndex();
			FI.NameStartPos = FileStartPos;
			FI.NameLength = byFileName.Length;
			// Example: at 116, a name "a.txt" takes 10 bytes, so the content starts at 126; with
			// 50 content bytes the next file starts at 176.
			FI.FileStartPos = FileStartPos + byFileName.Length;
			FI.FileLength = fi.Length;

			fsWriter.Seek ( IndexStartPos + Index * 32, SeekOrigin.Begin );
			fsWriter.Write ( FileIndex.ConvertToBytes ( ref FI ), 0, 32 );
			// Going back to the end is required so that the next file is appended after this one,
			// not written over the index.
			fsWriter.Seek ( 0, SeekOrigin.End );
			FileStartPos = FileStartPos + ( byFileName.Length + fi.Length );
		}

		// 判断文件是不是统一文件存储格式
		public static bool IsWinWhiteBoardFile( string sFileName )
		{
			FileInfo fi = new FileInfo ( sFileName );
			if ( !fi.Exists )
				return false;

			FileStream fsReader = null;
			try
			{
				fsReader = new FileStream ( sFileName, FileMode.Open, FileAccess.Read );
			}
			catch (Exception ex)
			{
				ZalvaLor.LogHelper.Error("IsWinWhiteBoardFile Error: " + ex.ToString());
				return false;
			}

			// A file shorter than 12 bytes is rejected; otherwise the first 12 bytes are decoded
			// as UTF-16 and compared with the tag.
			byte[] byID = new byte[12];
			int ReadCount = 0;
			ReadCount = fsReader.Read ( byID, 0, 12 );

			if ( ReadCount != 12 )
			{
				fsReader.Close ();
				return false;
			}

			string sID = Encoding.Unicode.GetString ( byID );
			fsReader.Close ();
			if ( sID == "WINWBF" )
				return true;
			else
				return false;
		}

		public bool DecomposeFile( string sFileName, string sDestDir )
		{
			FileInfo fi = new FileInfo ( sFileName );
			if ( ! fi.Exists )
				return false;

			FileStream fsReader = null;
			try
			{
				fsReader = new FileStream ( sFileName, FileMode.Open, FileAccess.Read );
			}
			catch (Exception ex)
			{
				ZalvaLor.LogHelper.Error("DecomposeFile Error: " + ex.ToString());
				return false;
			}
			// Skips the tag without checking it; IsWinWhiteBoardFile is the separate check.
			fsReader.Seek ( 12, SeekOrigin.Begin );
			
			byte[] byCount = new byte[8];
			int ReadCount = 0;
			ReadCount = fsReader.Read ( byCount, 0, 8 );

			if ( ReadCount != 8 )
			{
				fsReader.Close ();
				return false;
			}
			long FileCount = FileIndex.BytesToLong ( byCount );
			if ( FileCount > 0 )
			{
				FileIndex[] arrFileIndex = new FileIndex[FileCount];
				byte[] byIndex = new byte[32];
				
				for ( int i=0; i<FileCount; i++ )
				{
					fsReader.Read ( byIndex, 0, 32 );
					arrFileIndex[i] = FileIndex.ConvertToFileIndex ( byIndex );
				}

				// sDestDir must be non-empty, because its last character is indexed.
				if ( sDestDir [ sDestDir.Length - 1 ] != '\\' )
				{
					sDestDir += "\\";
				}
				// Each SaveFile call continues from where the previous one stopped. The names and
				// data are read in the order of the index entries, and the stored start positions
				// are not used for seeking.
				for ( int i=0; i<arrFileIndex.Length; i++ )
				{
					SaveFile ( fsReader, ref arrFileIndex[i], sDestDir );
				}
			}

			fsReader.Close ();

			return true;
		}

		private void SaveFile( FileStream fsReader, ref FileIndex FI, string sDestDir )
		{
			byte[] byFileName = new byte[FI.NameLength];
			int ReadCount = fsReader.Read ( byFileName, 0, byFileName.Length );
			if ( ReadCount != byFileName.Length )
				return;

			string sFileName = Encoding.Unicode.GetString ( byFileName );
			// A rejected name still skips its FileLength bytes, so the stream stays aligned with
			// the next entry.
			if ( ! IsInsideDir ( sDestDir, sDestDir + sFileName ) )
			{
				fsReader.Seek ( FI.FileLength, SeekOrigin.Current );
				return;
			}
			sFileName = sDestDir + sFileName;

			FileInfo fi = new FileInfo ( sFileName );
			FileStream fsWriter = null;
			try
			{
				if ( ! fi.Exists ) 
				{
					fsWriter = new FileStream ( sFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None );
				}
				else 
				{
					fsWriter = new FileStream ( sFileName, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None );
				}
			}
			catch (Exception ex)
			{
				ZalvaLor.LogHelper.Error("SaveFile Error: " + ex.ToString());
				Debug.WriteLine ( ex.Message );
				return;
			}

			byte[] byTemp = new byte[1024];
			// Copies in 1024-byte chunks and reads only the remainder for the last chunk; a read
			// of 0 bytes at end of stream ends the loop.
			long FileLeftLength = FI.FileLength;
			do 
			{
				if ( FileLeftLength > 1024 )
				{
					fsReader.Read ( byTemp, 0, 1024 );
					fsWriter.Write ( byTemp, 0, 1024 );
					FileLeftLength -= 1024;
				}
				else
				{
					ReadCount = fsReader.Read ( byTemp, 0, (int)FileLeftLength );
					if ( ReadCount <= 0 )
						break;
					fsWriter.Write ( byTemp, 0, (int) ReadCount );
					FileLeftLength -= ReadCount;
				}
			} while ( FileLeftLength > 0 );
			fsWriter.Close ();
		}

		private static bool IsInsideDir( string sDir, string sPath )
		{
			try
			{
				// Any exception from resolving the paths makes the check return false.
				string sBase = Path.GetFullPath ( sDir );
				if ( ! sBase.EndsWith ( Path.DirectorySeparatorChar.ToString () ) )
					sBase += Path.DirectorySeparatorChar;
				string sFull = Path.GetFullPath ( sPath );
				// The full path must extend past the base with its trailing separator, compared
				// case-insensitively. Example: base "C:\out\" with name "..\x" resolves to "C:\x",
				// which fails.
				return sFull.Length > sBase.Length && sFull.StartsWith ( sBase, StringComparison.OrdinalIgnoreCase );
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
