using System;
using System.Runtime.InteropServices;

namespace HiImageViewer
{
    /// <summary>
    /// Windows calls the viewer uses to read the screen's size in pixels.
    /// </summary>
    public class Win32Api
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        /// <summary>Reads a capability of the device context, e.g. 118 (DESKTOPHORZRES), the real screen width.</summary>
        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
    }
}
