/*
 * Brings another process's main window to the front: look up the handle by process id, then pass
 * it to SetForeground.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Win32API
{
    /// <summary>
    /// 把外部程序窗口置前
    /// </summary>
    public static class TopMostTool
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Throws if no process has that id; a process with no main window yields IntPtr.Zero.
        /// </summary>
        public static IntPtr GetMainWindowHandle(int processId)
        {
            using (Process process = Process.GetProcessById(processId))
            {
                return process.MainWindowHandle;
            }
        }

        public static void SetForeground(IntPtr hWnd)
        {
            if (hWnd != IntPtr.Zero)
            {
                SetForegroundWindow(hWnd);
            }
        }
    }
}
