/*
 * Converts images between GDI+ types (Bitmap, Icon), WPF image types (BitmapSource, BitmapImage,
 * ImageBrush) and byte arrays, and resizes bitmaps. A conversion to WPF takes one of two routes.
 * One goes through a GDI HBITMAP handle that DeleteObject frees. The other goes through a
 * MemoryStream that a BitmapImage reads in full during EndInit. GetImageSourceFromImageFile feeds
 * the file loader into ChangeBitmapToBitmapSource, and BitmapToImageBrush wraps
 * BitmapToBitmapImage. Several methods catch exceptions and return null, so callers must check the
 * result rather than rely on an exception.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using ZalvaLor.Util;
using System.Drawing.Imaging;
namespace JalteLor
{
    public class ImageConvert
    {
        /// <summary>
        /// Frees a GDI object such as the HBITMAP made by Bitmap.GetHbitmap. The garbage collector
        /// does not reclaim GDI handles, so any handle not passed here stays allocated in the
        /// process.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        //bitmap转BitmapSource
        /// <summary>
        /// bitmap转BitmapSource
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static BitmapSource ChangeBitmapToBitmapSource(Bitmap bmp, bool isDeleteHandle = true)
        {
            if (null == bmp)
            {
                return null;
            }

            try
            {
                // GetHbitmap creates a new GDI bitmap from the image. Debug.Assert fires only in
                // debug builds and does not stop execution on a zero handle in release.
                IntPtr handle = bmp.GetHbitmap();
                if (IntPtr.Zero == handle)
                {
                    System.Diagnostics.Debug.Assert(false);
                }
                BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
                handle, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
                // With isDeleteHandle false the method returns before DeleteObject, and the
                // HBITMAP stays allocated.
                if (!isDeleteHandle)
                {
                    return bitmapSource;
                }

                // The delete has to come after CreateBitmapSourceFromHBitmap, because the handle
                // must still be valid while the BitmapSource is created.
                DeleteObject(handle);
                return bitmapSource;
            }
            catch
            {
                // Any failure, for example calling GetHbitmap on a disposed bitmap, yields null
                // instead of an exception.
                return null;
            }
        }

        /// <summary>
        /// Builds the ImageSource from the icon's HICON. There is no null check, so a null icon
        /// throws NullReferenceException.
        /// </summary>
        public static ImageSource ChangeIconToImageSource(System.Drawing.Icon icon)
        {
            // Icon Construct
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return iconSource;
        }

        /// <summary>
        /// 设置Bitmap大小
        /// </summary>
        /// <param name="bmp">Bitmap</param>
        /// <param name="newW">缩放后宽度</param>
        /// <param name="newH">缩放后高度</param>
        /// <returns>新Bitmap</returns>
        public static Bitmap ChangeSizeForBitmap(Bitmap bmp, int newW, int newH)
        {
            try
            {
                // Stretches the whole source to exactly newW by newH without keeping the aspect
                // ratio. For example, a 200x100 bitmap resized to 50x50 is scaled by 1/4
                // horizontally and 1/2 vertically. A zero or negative size makes the Bitmap
                // constructor throw, and the catch turns that into null.
                Bitmap b = new Bitmap(newW, newH);
                Graphics g = Graphics.FromImage(b);
                // 插值算法的质量
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                g.Dispose();
                return b;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 将Bitmap转换为Byte[]数组
        /// </summary>
        /// <param name="bitmap">要转化的bitmap</param>
        /// <returns>装有图像的bObject</returns>  
        public static byte[] BitmapToByteArray(Bitmap bitmap)
        {
            // The bitmap is encoded as PNG into this stream. An exception from Save happens
            // outside the try below and reaches the caller.
            using (MemoryStream stream = new MemoryStream())
            {
                // save to stream
                bitmap.Save(stream, ImageFormat.Png);

                byte[] data = null;
                try
                {
                    Stream sm = stream;
                    if (sm.Length > 0)
                    {
                        // Save leaves the position at the end of the stream, so it is rewound
                        // before reading; otherwise ReadBytes would return an empty array.
                        sm.Position = 0;
                        using (BinaryReader br = new BinaryReader(sm))
                        {
                            data = br.ReadBytes((int)sm.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                // data stays null if the stream is empty or reading failed.
                return data;
            }
        }

        //把bitmap变成imagebrush
        public static ImageBrush BitmapToImageBrush(Bitmap bitmap)
        {
            BitmapImage bitmapImage = BitmapToBitmapImage(bitmap);
            ImageBrush imageBrush = new ImageBrush(bitmapImage);
            return imageBrush;
        }

        //bitmap变成bitmapimage
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                // The bitmap is re-encoded in its own RawFormat, the format it was loaded from.
                bitmap.Save(ms, bitmap.RawFormat);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad makes EndInit decode the whole stream at once, which is why the using
                // block can dispose ms right afterwards. Freeze then makes the image read-only and
                // usable from other threads.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            return bitmapImage;
        }


        //image convert  BitmapImage
        public static BitmapImage ByteArrayToBitmapImage(byte[] array)
        {
            // Uses the same OnLoad-then-Freeze pattern as BitmapToBitmapImage. A null array throws
            // from the MemoryStream constructor, and bytes that cannot be decoded throw from
            // EndInit.
            using (var ms = new System.IO.MemoryStream(array))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 把字节数组转为System.Drawing.Bitmap
        /// </summary>
        /// <param name="bytes">图片对应的数组</param>
        /// <returns></returns>
        public static Bitmap ConvertByteArrayToBitmap(byte[] bytes)
        {
            // A null or empty input gives null without trying to decode.
            if (null == bytes || bytes.Length < 1)
            {
                return null;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                using (Bitmap source = new Bitmap(ms))
                {
                    // GDI+ needs the source stream to stay open for as long as a Bitmap made from
                    // it lives. Copying the pixels into a new Bitmap gives a result that outlives
                    // the disposal of both ms and source.
                    return new Bitmap(source);
                }
            }
            catch
            {
                return null;
            }
        }

        private static Bitmap GetBitmapFromImageFile(string path)
        {
            using (FileStream fs = System.IO.File.OpenRead(path))
            {
                int filelength = 0;
                filelength = (int)fs.Length; //获得文件长度
                Byte[] image = new Byte[filelength]; //建立一个字节数组
                fs.Read(image, 0, filelength); //按字节流读取

                //关闭流，部分情景下无法关闭流，导致文件被占用，
                //采用释放资源
                image = null;
                // Rewinds to the start, because the read above left the position at the end and
                // FromStream would otherwise see no data.
                fs.Position = 0;
                using (System.Drawing.Image result = System.Drawing.Image.FromStream(fs))
                {
                    // Copying into a new Bitmap separates the result from the file stream, so the
                    // file is closed when the using blocks end.
                    return new Bitmap(result);
                }
            }
        }

        /// <summary>
        /// 从文件中读取图像资源
        /// </summary>
        /// <param name="path">文件全路径</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource GetImageSourceFromImageFile(string path)
        {
            // The intermediate Bitmap is disposed after conversion; by default
            // ChangeBitmapToBitmapSource also deletes its HBITMAP. A missing file throws from
            // File.OpenRead and is not caught here.
            using (Bitmap bitmap = GetBitmapFromImageFile(path))
            {
                return ChangeBitmapToBitmapSource(bitmap);
            }
        }
    }
}
