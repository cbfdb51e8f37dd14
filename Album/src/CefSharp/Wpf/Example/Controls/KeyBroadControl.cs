/*
 * Opens and closes the Windows on-screen keyboard through one lazily created shared instance: it
 * starts osk.exe from the system folder, and later ends every process named osk. Errors from
 * either step are written to the console instead of being thrown.
 */
using System;
using System.Diagnostics;
namespace CefSharp.Wpf.Example.Controls
{
    public class KeyBroadControl
    {
        private static KeyBroadControl instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static KeyBroadControl getInstance() {
            if (instance == null) {
                instance = new KeyBroadControl();
            }
            return instance;
        }

        /// <summary>
        /// The name is given without ".exe". Each matching process is first asked to close its main
        /// window, and if CloseMainWindow returns false it is killed outright.
        /// </summary>
        public void KillProcess(string processName)
        {
            try
            {

                //through process name to get process
                Process[] proexit = System.Diagnostics.Process.GetProcessesByName(processName);
                //query all the process use for cycle
                foreach (var item in proexit)
                {
                    //close the process retrun true is succress return false is fail
                    if (item.CloseMainWindow() == false)
                        item.Kill();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void OpenTouchKeybroad( ) {
            try
            {
                Process.Start(@"C:\Windows\System32\osk.exe");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void CloseTouchKeybroad() {
            // "osk" matches the process that OpenTouchKeybroad starts.
            this.KillProcess("osk");
        }
    }
}
