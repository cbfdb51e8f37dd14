/*
 * Static helpers for an album app: they format sizes, pick unused names for drives, folders and
 * copied files, load thumbnails, filter drives, and list picture and video files. getRes and
 * MyItemgetRes choose files by lowercased extension against GlobalConst.imgType and
 * GlobalConst.videoType, wrap them as MyItem with an icon, and sort them by name descending.
 * getLastCreatedFile builds on getRes and reorders by creation time. The naming helpers recurse
 * with a counter num, starting at 0, until they find a candidate that is not taken. Scan errors
 * are caught inside the listing methods, so callers get an empty or partial result instead of an
 * exception.
 */
using Album.customEnum;
using Album.customXaml;
using static Album.util.LogHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Album.common;


namespace Album.util
{
    /// <summary>
    /// Holds only static members and constants, so its methods share no state and can be called in
    /// any order.
    /// </summary>
    class FileUtils
    {

        /// <summary>
        /// Flags passed to _lopen; OR'd together they ask for read-write access without denying
        /// sharing, giving 0x42.
        /// </summary>
        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;
        /// <summary>
        /// _lopen returns this handle value, -1, when the open fails; IsFileOccupied compares its
        /// result against it.
        /// </summary>
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        //定义API函数用于判断文件是否被占用   
        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        /// <summary>
        /// Closes the handle from _lopen; IsFileOccupied calls it even when the open failed and the
        /// handle equals HFILE_ERROR.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
        /// <summary>
        /// Frees the GDI bitmap that Bitmap.GetHbitmap creates in getThumbnailImg; the caller owns
        /// that handle and must release it after converting it to a WPF BitmapSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);


        /*
         * 将网络返回的文件大小转换为常用文件大小
         */

        public static string CountSize(long Size)
        {
            string m_strSize = "";
            long FactSize = 0;
            FactSize = Size;
            // Thresholds are powers of 1024: 1048576 is 1 MB and 1073741824 is 1 GB. Each branch
            // divides by 1024 per step and prints two decimals, so 1536 gives "1.50 KB" and 500
            // gives "500.00 B". The branches cover every long, and negative sizes fall into the
            // byte branch.
            if (FactSize < 1024.00)
                m_strSize = FactSize.ToString("F2") + " B";
            else if (FactSize >= 1024.00 && FactSize < 1048576)
                m_strSize = (FactSize / 1024.00).ToString("F2") + " KB";
            else if (FactSize >= 1048576 && FactSize < 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00).ToString("F2") + " MB";
            else if (FactSize >= 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " GB";
            return m_strSize;
        }
        //删除 文件夹下的所有文件和文件夹
        public static void DeleteDirectory(string path)
        {
            // Returns silently for a blank or missing path; a null path throws at Trim before any
            // check.
            if (path.Trim() == "" || !Directory.Exists(path))
                return;
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] fileinfo = dir.GetFiles();
            if (fileinfo != null && fileinfo.Length > 0)
            {
                foreach (FileInfo file in fileinfo)
                {
                    // Files at this level go first; File.Delete throws on a read-only or locked
                    // file, which ends the whole call and leaves the remaining entries in place.
                    File.Delete(file.FullName);
                }
            }
            DirectoryInfo[] dirinfo = dir.GetDirectories();
            if (dirinfo != null && dirinfo.Length > 0)
            {
                foreach (DirectoryInfo d in dirinfo)
                {
                    // Each subdirectory is emptied and removed by the recursive call before its
                    // parent is deleted.
                    DeleteDirectory(d.FullName);
                }
            }
            // Removes the directory itself, so the path no longer exists afterwards; recursive
            // true also removes anything still inside.
            Directory.Delete(dir.FullName, true);
        }


        //判断文件是否被占用
        public static bool IsFileOccupied(string filePath)
        {
            //定义1个变量接受未打开文件的句柄或打开的文件的句柄   
            IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            //关闭文件的句柄  
            CloseHandle(vHandle);
            //判断句柄是否等于-1如果等于说明没被占用  
            return vHandle == HFILE_ERROR;
        }

        /// <summary>
        /// Returns a drive display name that no DriverItem in drivers holds. num 0 tests the bare
        /// name and num n tests "name(n)"; on a match it recurses with num+1. Example: "Disk" with
        /// drivers named "Disk" and "Disk(1)" tries "Disk", then "Disk(1)", and returns "Disk(2)".
        /// Callers start with num 0.
        /// </summary>
        public static string setUsbName(string name, int num, List<DriverItem> drivers)
        {
            bool flag = false;
            // The loop keeps scanning after a match; flag only records that some driver already
            // has the candidate.
            for (int i = 0; i < drivers.Count; i++)
            {
                if (num==0)
                {
                    // A null name throws here when drivers is non-empty; with an empty list it
                    // reaches the fallback below.
                    if (name.Equals(drivers[i].getName()))
                    {
                        flag = true;
                    }
                }
                else
                {
                    if ((name + "(" + num + ")").Equals(drivers[i].getName()))
                    {
                        flag = true;
                    }
                }
            }
            if (flag)
            {
                num++;
                return setUsbName(name, num, drivers);
            }
            else
            {
                if (num==0)
                {
                    // An empty or null name is replaced by the default label only when the result
                    // is built, after the uniqueness scan.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "U盘";
                    }
                    return name;
                }
                else
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "U盘";
                    }
                    return name + "(" + num + ")";
                }
            }
        }

        /// <summary>
        /// Same search as setUsbName, but against each DirectoryInfo's Name and with no default for
        /// an empty name. For example, "New" among folders "New" and "New(1)" yields "New(2)".
        /// string.Equals is case-sensitive, so "new" counts as free even when "New" exists.
        /// </summary>
        public static string setNewDirectory(string name, int num, List<DirectoryInfoBean> currentAllDirectory)
        {
            bool flag = false;
            for (int i = 0; i < currentAllDirectory.Count; i++)
            {
                if (num == 0)
                {
                    if (name.Equals(currentAllDirectory[i].directoryInfo.Name))
                    {
                        flag = true;
                    }
                }
                else
                {
                    if ((name + "(" + num + ")").Equals(currentAllDirectory[i].directoryInfo.Name))
                    {
                        flag = true;
                    }
                }
            }
            if (flag)
            {
                num++;
                return setNewDirectory(name, num, currentAllDirectory);
            }
            else
            {
                if (num == 0)
                {
                    return name;
                }
                else
                {
                    return name + "(" + num + ")";
                }
            }
        }

        /**
  * 设置缩略图,wpf
  * @param image
  * @param filePath
  */
        public static void getThumbnailImg(Image image, string filePath)
        {
            // Any failure, such as an unreadable image or a GDI error, is swallowed and leaves
            // image.Source unchanged.
            try
            {
                if (null != filePath)
                {
                    // A null, empty or missing path also leaves the control unchanged.
                    if (filePath != "" && File.Exists(filePath))
                    {
                        System.Drawing.Image sourceImage = System.Drawing.Image.FromFile(filePath);
                        int imageWidth = 0;
                        int imageHeight = 0;
                        // The target size comes from the control's set Height or Width and keeps
                        // the source's aspect ratio.
                        InitializeImageSize(sourceImage, image, out imageWidth, out imageHeight);
                        // This Bitmap constructor draws the source scaled into a new bitmap of
                        // exactly that size.
                        System.Drawing.Bitmap resultImage = new System.Drawing.Bitmap(sourceImage, imageWidth, imageHeight);
                        // GetHbitmap creates a GDI object that this code owns; the finally
                        // releases it with DeleteObject even when the conversion throws.
                        IntPtr intPtr = resultImage.GetHbitmap();//Bitmap
                        BitmapSource bitmapSource;
                        try
                        {
                            bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(intPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }
                        finally
                        {
                            DeleteObject(intPtr);
                        }
                        // Freezing makes the bitmap read-only and usable from any thread; the
                        // WriteableBitmap built from it is a separate copy that is assigned to the
                        // control.
                        bitmapSource.Freeze();
                        WriteableBitmap newImage = new WriteableBitmap(bitmapSource);
                        sourceImage.Dispose();
                        resultImage.Dispose();
                        image.Source = newImage;

                    }
                }
            }
            catch (Exception) { }
        }
        //设置缩略图,wpf
        public static BitmapImage getThumbnailImg(string filePath)
        {
            try
            {
                // Only the empty string is rejected here; a null or missing path makes FileStream
                // throw, and the catch turns that into a null result.
                if (filePath != "")
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    // OnLoad makes EndInit decode the whole image from the stream, so the stream
                    // can close when the using block ends and the file is not held open
                    // afterwards.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    using (Stream textStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bi.StreamSource = textStream;
                        // Decodes straight to 150 px wide. With DecodePixelHeight unset, the
                        // height follows the aspect ratio, so a 3000x2000 photo becomes 150x100.
                        bi.DecodePixelWidth = 150;
                        bi.EndInit();
                        // Freeze makes the image read-only so it can be used from any thread.
                        bi.Freeze();
                    }
                    return bi;
                }
            }
            catch (Exception) { }
            // Null means the path was empty or the file could not be opened or decoded.
            return null;
        }

        /// <summary>  
        /// 初始化图片大小  
        /// </summary>  
        /// <param name="sourceImage">原始图片对象</param>  
        /// <param name="image">展示图片的控件</param>  
        /// <param name="imageWidth">原始图片的宽度</param>  
        /// <param name="imageHeight">原始图片的高度</param>  
        private static void InitializeImageSize(System.Drawing.Image sourceImage, Image image, out int imageWidth, out int imageHeight)
        {
            int originalWidth = sourceImage.Width;
            int originalHeight = sourceImage.Height;

            // scale is width over height. A zero-height source gives infinity, and Convert.ToInt32
            // then throws OverflowException, which getThumbnailImg's catch absorbs.
            float scale = (float)originalWidth / (float)originalHeight;

            //图片的高度已定义,固定高度，压缩宽度  
            if (!image.Height.Equals(Double.NaN))
            {
                imageHeight = Convert.ToInt32(image.Height);
                imageWidth = Convert.ToInt32(scale * imageHeight);
            }
            //图片的宽度已定义  
            else if (!image.Width.Equals(Double.NaN))
            {
                // Width only: an 800x600 source with Width 200 gets height 150.
                imageWidth = Convert.ToInt32(image.Width);
                imageHeight = Convert.ToInt32(image.Width / scale);
            }
            else
            {
                // Neither size is set, so height defaults to 100 and 800x600 becomes 133x100;
                // Convert.ToInt32 rounds halves to even.
                imageHeight = 100;
                imageWidth = Convert.ToInt32(scale * imageHeight);
            }
        }


        /*未在列表中&&是固定磁盘或可移动磁盘&&不是C-D盘符&&不是FAT32格式的backup_os盘*/
        public static bool isAlbumDriver(DriveInfo Driver,List<DriverItem> drivers)
        {
            bool flag = false;
            // A drive already in the list, matched by root text such as "E:\", is rejected first
            // so it is not added twice.
            foreach (DriverItem item in drivers)
            {
                if (item.getFilePath().Equals(Driver.RootDirectory.Name))
                {
                    flag = true;
                }
            }
            if (flag)
            {
                return false;
            }
            // IsReady comes first, so the && short-circuit keeps DriveFormat and VolumeLabel, read
            // below, from being accessed on a drive with no media, where they throw IOException.
            if (Driver.IsReady
                   && (Driver.DriveType == DriveType.Fixed || Driver.DriveType == DriveType.Removable))
            {
                // C:\ and D:\ are excluded by exact name; every other letter goes on to the format
                // check.
                if (!(Driver.Name.Trim().Equals("C:\\") || Driver.Name.Trim().Equals("D:\\")))
                {
                    if (Driver.DriveType == DriveType.Fixed)
                    {
                        // Only fixed drives get this check. A FAT32 volume labelled backup_os, in
                        // any letter case, is rejected, and the format text itself is compared
                        // case-sensitively. Removable drives are accepted without it.
                        if (Driver.DriveFormat.Equals("FAT32") && Driver.VolumeLabel.ToLower().Equals("backup_os"))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }

                    }
                    else
                    {
                        return true;
                    }

                }
                return false;
            }

            return false;
        }


        ///<summary>
        ///获取字符串或者汉字长度，汉字计算长度为2，其他的都为1
        ///</summary>
        ///<param name="str">要传进来的字符串,不允许为空</param>
        ///<returns>返回长度</returns>
        public static int GetLength(string str)
        {
            // A null str throws here; the empty string gives 0.
            if (str.Equals(string.Empty))
                return 0;
            int l = 0;
            // ASCIIEncoding gives one byte per char and replaces each char outside ASCII with a
            // fallback byte. Every byte equal to 63 counts twice and the rest count once, so "ab"
            // gives 2.
            System.Text.ASCIIEncoding n = new System.Text.ASCIIEncoding();
            byte[] b = n.GetBytes(str);
            for (int i = 0; i <= b.Length - 1; i++)
            {
                if (b[i] == 63)
                    l++;
                l++;
            }
            return l;
        }


        /// <summary>
        /// Builds a copy target inside currentFile that does not clash with an existing file. It
        /// tries the original name, then "name - 副本.ext", then "name - 副本(1).ext", "(2)" and so on,
        /// recursing with num+1. Example: copying C:\a\cat.jpg into D:\pics when cat.jpg and cat -
        /// 副本.jpg exist returns D:\pics\cat - 副本(1).jpg.
        /// </summary>
        public static string getDestfileName(string filename, string currentFile, int num)
        {
            // filename must contain a backslash, or Substring(-1) throws. The extracted part keeps
            // its leading backslash, so currentFile is joined with no separator of its own.
            string destFileName = currentFile + filename.Substring(filename.LastIndexOf("\\"));
            string newFileName = filename.Substring(filename.LastIndexOf("\\"));
            // The dot is searched only in the name part, so dots in parent folders are ignored; a
            // name with no dot gets an empty extension and the suffix goes at the end.
            int dotIndex = newFileName.LastIndexOf(".");
            string baseName = dotIndex < 0 ? newFileName : newFileName.Substring(0, dotIndex);
            string fileExtension = dotIndex < 0 ? "" : newFileName.Substring(dotIndex);
            if (System.IO.File.Exists(destFileName))
            {
                if (num == 0)
                {
                    destFileName = currentFile + baseName + " - 副本" + fileExtension;
                }
                else
                {
                    destFileName = currentFile + baseName + " - 副本(" + num + ")" + fileExtension;
                }
            }
            // Re-checks the chosen name. Each recursive call starts from the original name again,
            // finds that it exists, and moves on to the numbered copy for its num.
            if (System.IO.File.Exists(destFileName))
            {
                num++;
                return getDestfileName(filename, currentFile, num);
            }
            return destFileName;
        }



        /// <summary>
        /// Folder version of getDestfileName: " - 副本" or " - 副本(n)" goes after the whole folder
        /// name because there is no extension to keep. Example: folder Trip copied into D:\a when
        /// Trip and Trip - 副本 exist yields D:\a\Trip - 副本(1). filename must contain a backslash.
        /// </summary>
        public static string getDestdirectoryName(string filename, string currentFile, int num)
        {
            string destFileName = currentFile + filename.Substring(filename.LastIndexOf("\\"));
            string newFileName = filename.Substring(filename.LastIndexOf("\\"));
            if (Directory.Exists(destFileName))
            {
                if (num == 0)
                {
                    destFileName = currentFile + newFileName + " - 副本";
                }
                else
                {
                    destFileName = currentFile + newFileName + " - 副本" + "(" + num + ")";
                }
            }
            if (Directory.Exists(destFileName))
            {
                num++;
                return getDestdirectoryName(filename, currentFile, num);
            }
            return destFileName;
        }



        /// <summary>
        /// Counts only the files directly in path, not in subfolders, whose lowercased
        /// FileInfo.Extension (with its leading dot) is in imgType or videoType. A missing or
        /// unreadable directory is logged and yields 0.
        /// </summary>
        public static int getMediaFileCount(string path)
        {
            int num = 0;
            try
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                FileInfo[] subFis = folder.GetFiles();
                foreach (FileInfo fileInfo in subFis)
                {
                    if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()) || GlobalConst.videoType.Contains(fileInfo.Extension.ToLower()))
                    {
                        num++;
                    }
                }
            }
            catch
            {
                Loginfo.Info("路径：【" + path + "】下内容获取失败");
            }
            return num;
        }
        /**
    * 获取文件或者文件夹
    * @param path
    * @return
    */
        public static List<MyItem> getRes(string path,FileType fileType)
        {
            // Filled according to fileType; any other fileType value leaves it empty. On an
            // exception, the items added so far are kept, the failure is logged, and the list is
            // still sorted and returned.
            List<MyItem> list = new List<MyItem>();
            try
            {
                // FILE_ALL_ALBUM lists the immediate subdirectories as albums and skips the one
                // whose FullName equals GlobalConst.DEFAULT_DCIM_PATH in an exact, case-sensitive
                // compare.
                if (fileType == Album.customEnum.FileType.FILE_ALL_ALBUM)
                {
                DirectoryInfo folder = new DirectoryInfo(path);
                DirectoryInfo[] subFis = folder.GetDirectories();
                if (subFis.Length>0)
                {
                    IEnumerable<DirectoryInfo> directoryInfos = subFis.Where(x => x.FullName != GlobalConst.DEFAULT_DCIM_PATH);
                    foreach (DirectoryInfo subFi in directoryInfos)
                {
                    MyItem myItem = new MyItem();
                    // A FileInfo over the folder path lets folders and files share
                    // MyItem.fileInfo; its Name is the folder name, which the final sort uses.
                    // fileType is not set for folders.
                    myItem.fileInfo = new FileInfo(subFi.FullName);
                    // The icon URI is relative to the application, and each item gets its own
                    // BitmapImage.
                    myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_folder_icon.png", UriKind.RelativeOrAbsolute));
                    list.Add(myItem);
                }
                }
            }
            else if (fileType == Album.customEnum.FileType.FILE_ALBUM_CONTENT)
        {
            // FILE_ALBUM_CONTENT takes top-level files only. Images are tested before videos, so
            // an extension that appears in both lists is tagged as a picture.
            DirectoryInfo folder = new DirectoryInfo(path);
            FileInfo[] subFis = folder.GetFiles();
            foreach (FileInfo fileInfo in subFis)
                {
                    if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()))
                {
                    MyItem myItem = new MyItem();
                    myItem.fileInfo = fileInfo;
                    myItem.fileType = Album.customEnum.FileType.FILE_PIC;
                    myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_pic_icon.png", UriKind.RelativeOrAbsolute));
                    list.Add(myItem);
                }
                else if (GlobalConst.videoType.Contains(fileInfo.Extension.ToLower()))
                {
                    MyItem myItem = new MyItem();
                    myItem.fileInfo = fileInfo;
                    myItem.fileType = Album.customEnum.FileType.FILE_MEDIA;
                    myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_video_icon.png", UriKind.RelativeOrAbsolute));
                    list.Add(myItem);
                }
            }
        }
        else if (fileType == Album.customEnum.FileType.FILE_PIC)
        {
            // FILE_PIC scans the same top-level files but keeps pictures only.
            DirectoryInfo folder = new DirectoryInfo(path);
            FileInfo[] subFis = folder.GetFiles();

            foreach (FileInfo fileInfo in subFis)
            {
                if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()))
                {
                    MyItem myItem = new MyItem();
                    myItem.fileInfo = fileInfo;
                    myItem.fileType = Album.customEnum.FileType.FILE_PIC;
                    myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_pic_icon.png", UriKind.RelativeOrAbsolute));
                    list.Add(myItem);
                }
            }
        }
        else if (fileType == Album.customEnum.FileType.FILE_ALL_IMAGE)
        {
            // FILE_ALL_IMAGE gathers pictures one level down: files in each immediate subfolder,
            // not in path itself and not deeper.
            string[] directorys = Directory.GetDirectories(path);
            foreach (string directoryFilePath in directorys)
            {
                DirectoryInfo folder = new DirectoryInfo(directoryFilePath);
                FileInfo[] subFis = folder.GetFiles();

                foreach (FileInfo fileInfo in subFis)
                {
                    if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()))
                    {
                        MyItem myItem = new MyItem();
                        myItem.fileInfo = fileInfo;
                        myItem.fileType = Album.customEnum.FileType.FILE_PIC;
                        myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_pic_icon.png", UriKind.RelativeOrAbsolute));
                        list.Add(myItem);
                    }
                }
            }
        }
        else if (fileType == Album.customEnum.FileType.FILE_ALL_MEDIA)
        {
            // FILE_ALL_MEDIA is the video counterpart of FILE_ALL_IMAGE.
            string[] directorys = Directory.GetDirectories(path);
            foreach (string directoryFilePath in directorys)
            {
                DirectoryInfo folder = new DirectoryInfo(directoryFilePath);
                FileInfo[] subFis = folder.GetFiles();
                foreach (FileInfo fileInfo in subFis)
                {
                    if (GlobalConst.videoType.Contains(fileInfo.Extension.ToLower()))
                    {
                        MyItem myItem = new MyItem();
                        myItem.fileInfo = fileInfo;
                        myItem.fileType = Album.customEnum.FileType.FILE_MEDIA;
                        myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_video_icon.png", UriKind.RelativeOrAbsolute));
                        list.Add(myItem);
                    }
                }
            }
        }
            }
        catch
        {
            Loginfo.Info("路径：【" + path + "】下内容获取失败");
        }
        if (list.Count > 0)
        {
            // Sorts descending by name with the default culture-aware string comparer, so IMG_0002
            // comes before IMG_0001; album folders sort by folder name the same way.
            list = list.OrderByDescending(x => x.fileInfo.Name).ToList();
        }
        return list;

        
        }

        /// <summary>
        /// 获取根目录下某相册的内容；albumName 为完整路径时根目录被忽略
        /// </summary>
        public static List<MyItem> MyItemgetRes(string root, string albumName, FileType fileType)
        {
            // Path.Combine runs outside the inner try, so a null argument throws to the caller
            // instead of being logged.
            return MyItemgetRes(Path.Combine(root, albumName), fileType);
        }

        /**
    * 获取文件或者文件夹
    * @param path
    * @return
    */
        public static List<MyItem> MyItemgetRes(string path, FileType fileType)
        {
            // Same scans as getRes, with two differences: FILE_ALL_ALBUM keeps every subdirectory,
            // including the DCIM path, and items from FILE_ALL_IMAGE and FILE_ALL_MEDIA get no
            // icon on img.Source.
            List<MyItem> list = new List<MyItem>();
            try
            {
                if (fileType == Album.customEnum.FileType.FILE_ALL_ALBUM)
                {
                    DirectoryInfo folder = new DirectoryInfo(path);
                    DirectoryInfo[] subFis = folder.GetDirectories();
                    if (subFis.Length > 0)
                    {
                        foreach (DirectoryInfo subFi in subFis)
                        {
                            MyItem myItem = new MyItem();
                            myItem.fileInfo = new FileInfo(subFi.FullName);
                            myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_folder_icon.png", UriKind.RelativeOrAbsolute));
                            list.Add(myItem);
                        }
                    }
                }
                else if (fileType == Album.customEnum.FileType.FILE_ALBUM_CONTENT)
                {
                    DirectoryInfo folder = new DirectoryInfo(path);
                    FileInfo[] subFis = folder.GetFiles();
                    foreach (FileInfo fileInfo in subFis)
                    {
                        if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()))
                        {
                            MyItem myItem = new MyItem();
                            myItem.fileInfo = fileInfo;
                            myItem.fileType = Album.customEnum.FileType.FILE_PIC;
                            myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_pic_icon.png", UriKind.RelativeOrAbsolute));
                            list.Add(myItem);
                        }
                        else if (GlobalConst.videoType.Contains(fileInfo.Extension.ToLower()))
                        {
                            MyItem myItem = new MyItem();
                            myItem.fileInfo = fileInfo;
                            myItem.fileType = Album.customEnum.FileType.FILE_MEDIA;
                            myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_video_icon.png", UriKind.RelativeOrAbsolute));
                            list.Add(myItem);
                        }
                    }
                }
                else if (fileType == Album.customEnum.FileType.FILE_PIC)
                {
                    DirectoryInfo folder = new DirectoryInfo(path);
                    FileInfo[] subFis = folder.GetFiles();

                    foreach (FileInfo fileInfo in subFis)
                    {
                        if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()))
                        {
                            MyItem myItem = new MyItem();
                            myItem.fileInfo = fileInfo;
                            myItem.fileType = Album.customEnum.FileType.FILE_PIC;
                            myItem.img.Source = new BitmapImage(new Uri("/drawable/file_grid_pic_icon.png", UriKind.RelativeOrAbsolute));
                            list.Add(myItem);
                        }
                    }
                }
                else if (fileType == Album.customEnum.FileType.FILE_ALL_IMAGE)
                {
                    string[] directorys = Directory.GetDirectories(path);
                    foreach (string directoryFilePath in directorys)
                    {
                        DirectoryInfo folder = new DirectoryInfo(directoryFilePath);
                        FileInfo[] subFis = folder.GetFiles();

                        foreach (FileInfo fileInfo in subFis)
                        {
                            if (GlobalConst.imgType.Contains(fileInfo.Extension.ToLower()))
                            {
                                MyItem myItem = new MyItem();
                                myItem.fileInfo = fileInfo;
                                myItem.fileType = Album.customEnum.FileType.FILE_PIC;
                                list.Add(myItem);
                            }
                        }
                    }
                }
                else if (fileType == Album.customEnum.FileType.FILE_ALL_MEDIA)
                {
                    string[] directorys = Directory.GetDirectories(path);
                    foreach (string directoryFilePath in directorys)
                    {
                        DirectoryInfo folder = new DirectoryInfo(directoryFilePath);
                        FileInfo[] subFis = folder.GetFiles();
                        foreach (FileInfo fileInfo in subFis)
                        {
                            if (GlobalConst.videoType.Contains(fileInfo.Extension.ToLower()))
                            {
                                MyItem myItem = new MyItem();
                                myItem.fileInfo = fileInfo;
                                myItem.fileType = Album.customEnum.FileType.FILE_MEDIA;
                                list.Add(myItem);
                            }
                        }
                    }
                }
            }
            catch
            {
                Loginfo.Info("路径：【" + path + "】下内容获取失败");
            }
            if (list.Count > 0)
            {
                // Same name-descending order as getRes, so both list the same folder in the same
                // order.
                list = list.OrderByDescending(x => x.fileInfo.Name).ToList();
            }
            return list;


        }

        /// <summary>
        /// 遍历所有路径，获取
        /// </summary>
        /// <param name="DirectoryPath"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static List<FileInfo> MygetFiles(string DirectoryPath,FileType fileType)
        {
            // An empty list comes back when the search fails. With SearchOption.AllDirectories,
            // one unreadable subfolder makes GetFiles throw, so the result is empty rather than
            // partial.
            List<FileInfo> list = new List<FileInfo>();
            try
            {
                //遍历指定的文件夹下的文件类型，返回一个列表
                string[] FType;
                // FILE_ALL_MEDIA and FILE_MEDIA select the video list; every other value,
                // FILE_ALL_ALBUM included, selects images.
                if (FileType.FILE_ALL_MEDIA == fileType || FileType.FILE_MEDIA == fileType)
                {
                    FType = GlobalConst.videoType;
                }
                else
                {
                    FType = GlobalConst.imgType;
                }
                FileInfo[] fileInfos = new DirectoryInfo(DirectoryPath).GetFiles("*", SearchOption.AllDirectories);
                // Matching is done on the file name through CommonMethods.stringInArray, not on
                // FileInfo.Extension as in getRes.
                list = fileInfos.Where(x => CommonMethods.stringInArray(x.Name, FType)).ToList();
            }
            catch
            {

            }
            return list;
        }
        /// <summary>
        /// 遍历返回最新数据路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static string MygetLastCreatedFile(string path, FileType fileType)
        {
            string filepath = "";
            try
            {
                //1 遍历指定的文件夹下的文件类型
                //2按照日期排序，返回一个列表
                FileInfo[] fileInfos = new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories);
                // Searches path and all its subfolders, keeps names matched against imgType, and
                // takes the newest by CreationTime. An empty string means nothing matched or the
                // search threw.
                List<FileInfo> list = fileInfos.Where(x => CommonMethods.stringInArray(x.Name, GlobalConst.imgType)).OrderByDescending(x => x.CreationTime).ToList();
                if (list.Count>0)
                    filepath = list.First().FullName;
            }
            catch
            {

            }
            return filepath;
        }
        /// <summary>
        /// 遍历返回最新创建的文件路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="Extentions"></param>
        /// <returns></returns>
        public static FileInfo MygetLastCreatedFile(string path, string[] Extentions)
        {
            FileInfo filepath = null;
            try
            {
                // Newest matching file by CreationTime across path and all its subfolders. Ties
                // keep GetFiles order because OrderByDescending is stable.
                FileInfo[] fileInfos =  new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories);
                //筛选文件
                List<FileInfo> list = fileInfos.Where(x => CommonMethods.stringInArray(x.Name, Extentions)).OrderByDescending(x => x.CreationTime).ToList();
                if (list.Count > 0)
                    filepath = list.First();
            }
            catch
            {
                // Any search failure gives null, the same result as finding no match.
                return null;
            }
            return filepath;
        }


        /**
         * 获取当前最新存储的一个资源文件路径(主要是对获取的资源在按照日期进行一次排序)
         * @param path
         * @return
         */
        public static String getLastCreatedFile(String path, FileType fileType)
        {
            String filepath = "";
            // Relies on getRes, so only the levels getRes scans for this fileType are considered,
            // not a full recursive search.
            List<MyItem> list = getRes(path, fileType);
            if (list.Count > 0)
            {
                // OrderByDescending is stable, so files with equal CreationTime keep getRes's
                // name-descending order. The result is an empty string when getRes returns
                // nothing.
                list = list.OrderByDescending(x => x.fileInfo.CreationTime).ToList();
                filepath = list[0].fileInfo.FullName;
            }
            return filepath;
        }
    }

    /// <summary>
    /// Treats two arrays as equal when some string in x contains some string in y as a substring.
    /// The result depends on argument order: x {"a.jpg"} against y {".jpg"} matches, but the
    /// swapped call does not.
    /// </summary>
    public class ArrayContain : IEqualityComparer<string[]>
    {
        public bool Equals(string[] x, string[] y)
        {
            // An empty x or y returns false; a null array or element throws.
            foreach (string a in x)
            {
                foreach(string b in y)
                {
                    if (a.Contains(b))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Every array lands in one hash bucket, so hashed collections using this comparer call
        /// Equals for each pairing.
        /// </summary>
        public int GetHashCode(string[] obj)
        {
            // Constant, since arrays that Equals matches can differ in element lengths.
            return 0;
        }
    }
}
