/*
 * Gets a file's thumbnail from the Windows shell. The path is made absolute and turned into a
 * shell item that exposes IShellItemImageFactory, and its GetImage returns a GDI bitmap handle of
 * the requested size. That handle is turned into a managed Bitmap and then deleted, and the COM
 * object is released. Both steps sit in finally blocks, so they run even when an earlier step
 * throws.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Win32API
{
    /// <summary>
    /// 缩略图选项（IShellItemImageFactory 的 SIIGBF 标志）
    /// </summary>
    [Flags]
    public enum ThumbnailOptions
    {
        /// <summary>
        /// 0x08 asks the shell for a real thumbnail only, not an icon in its place.
        /// </summary>
        ThumbnailOnly = 0x08
    }

    /// <summary>
    /// 通过 Shell 取文件缩略图（视频取帧、图片缩放）
    /// </summary>
    public static class WindowsThumbnailProvider
    {
        private static readonly Guid IShellItemImageFactoryGuid = new Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b");

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception, so a path the shell
        /// cannot parse throws here before factory is ever used.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSize
        {
            public int Width;
            public int Height;
        }

        [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(NativeSize size, ThumbnailOptions flags, out IntPtr phbm);
        }

        public static Bitmap GetThumbnail(string fileName, int width, int height, ThumbnailOptions options)
        {
            IShellItemImageFactory factory;
            SHCreateItemFromParsingName(System.IO.Path.GetFullPath(fileName), IntPtr.Zero, IShellItemImageFactoryGuid, out factory);
            try
            {
                IntPtr hBitmap;
                // GetImage keeps its HRESULT, so it is checked by hand at once and throws before a
                // bad handle is used.
                int hr = factory.GetImage(new NativeSize { Width = width, Height = height }, options, out hBitmap);
                Marshal.ThrowExceptionForHR(hr);
                try
                {
                    // FromHbitmap does not take ownership of the GDI handle, which is why the
                    // handle is deleted in the finally below.
                    return Image.FromHbitmap(hBitmap);
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(factory);
            }
        }
    }
}
