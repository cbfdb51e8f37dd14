using Album.customXaml;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace JalteLor
{
    /// <summary>
    /// File helpers of the whiteboard: background thumbnails, the share zip and the drive list of
    /// the save dialog.
    /// </summary>
    static class FileUtils
    {
        /// <summary>
        /// Loads a picture decoded 150 px wide, read whole so that the file is not held open.
        /// Returns null when the file cannot be read.
        /// </summary>
        public static BitmapImage getThumbnailImg(string filePath)
        {
            return getThumbnailImg(filePath, 150);
        }

        /// <summary>
        /// Same as getThumbnailImg, 80 px wide: the background tiles of the settings window.
        /// </summary>
        public static BitmapImage getThumbnailImg80(string filePath)
        {
            return getThumbnailImg(filePath, 80);
        }

        private static BitmapImage getThumbnailImg(string filePath, int width)
        {
            try
            {
                if (filePath != "")
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    using (Stream textStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bi.StreamSource = textStream;
                        bi.DecodePixelWidth = width;
                        bi.EndInit();
                        // Frozen so that worker threads may hand it to the UI thread.
                        bi.Freeze();
                    }
                    return bi;
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Re-encodes a large picture as JPEG at the given quality (0-100) into outPath, at its
        /// own size. Returns false when it cannot be read or written.
        /// </summary>
        public static bool GetPicThumbnail(string sFile, string outPath, int flag)
        {
            try
            {
                using (System.Drawing.Image source = System.Drawing.Image.FromFile(sFile))
                {
                    ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    EncoderParameters ep = new EncoderParameters(1);
                    ep.Param[0] = new EncoderParameter(Encoder.Quality, (long)flag);
                    if (jpeg != null)
                    {
                        source.Save(outPath, jpeg, ep);
                    }
                    else
                    {
                        source.Save(outPath, ImageFormat.Jpeg);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Zips the top-level files of rootPath (entry names relative to it) into destinationPath
        /// at compressLevel (0-9). Subfolders are not included.
        /// </summary>
        public static void ZipFileFromDirectory(string rootPath, string destinationPath, int compressLevel)
        {
            string[] files = Directory.GetFiles(rootPath);
            Crc32 crc32 = new Crc32();
            using (ZipOutputStream s = new ZipOutputStream(File.Create(destinationPath)))
            {
                s.SetLevel(compressLevel);
                foreach (string file in files)
                {
                    byte[] buffer = File.ReadAllBytes(file);
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    entry.Size = buffer.Length;
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
                s.Finish();
            }
        }

        /// <summary>
        /// Returns the first free name among name, name(1), name(2) and so on against the listed
        /// drive names. An empty name becomes "U盘".
        /// </summary>
        public static string setUsbName(string name, int num, List<DriverItem> drivers)
        {
            string candidate = num == 0 ? name : name + "(" + num + ")";
            if (drivers.Any(d => candidate.Equals(d.getName())))
            {
                return setUsbName(name, num + 1, drivers);
            }
            if (string.IsNullOrEmpty(name))
            {
                name = "U盘";
            }
            return num == 0 ? name : name + "(" + num + ")";
        }

        /// <summary>
        /// True for a ready fixed or removable drive that is not yet listed, is not C:\ or D:\ and
        /// is not the FAT32 recovery partition labelled backup_os.
        /// </summary>
        public static bool isFileExplorerDriver(DriveInfo driver, List<DriverItem> drivers)
        {
            if (drivers.Any(d => driver.RootDirectory.Name.Equals(d.getFilePath())))
            {
                return false;
            }
            // DriveFormat and VolumeLabel throw on a drive that is not ready.
            if (!driver.IsReady || (driver.DriveType != DriveType.Fixed && driver.DriveType != DriveType.Removable))
            {
                return false;
            }
            string root = driver.Name.Trim();
            if (root.Equals("C:\\") || root.Equals("D:\\"))
            {
                return false;
            }
            if (driver.DriveType == DriveType.Fixed && driver.DriveFormat.Equals("FAT32") && driver.VolumeLabel.ToLower().Equals("backup_os"))
            {
                return false;
            }
            return true;
        }
    }
}
