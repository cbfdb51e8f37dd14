using System;
using System.Diagnostics;
using System.Threading;
using Common;
using ZalvaLor;
using ZalvaLor.Util;

namespace JalteLor
{

    /// <summary>
    /// 进程操作相关
    /// </summary>
    class ProcessUtil
    {
        /// <summary>
        /// 存在则关闭
        /// </summary>
        /// <param name="name"></param>
        public static void CloseIfExist(string name)
        {
            // Each pass kills one match, then polls every 5 ms until IsExist finds none or a kill
            // fails.
            while (IsExist(name) && Close(name))
            {
                Thread.Sleep(5);
            }
        }

        public static bool Start(string name, string param)
        {
            // Process.Start throws on failure, so reaching the return means the start was issued.
            System.Diagnostics.Process.Start(name, param);
            return true;
        }

        /// <summary>
        /// 检测是否存在
        /// </summary>
        /// <param name="name"></param>
        public static bool IsExist(string name)
        {
            try
            {
                string processName = GetProcessName(name);
                Process[] process = Process.GetProcesses(); //获取当前正在运行的进程
                foreach (Process p in process)
                {
                    // This is an exact, case-insensitive name match, the same one Close uses.
                    // Any enumeration error is reported as the process being absent.
                    if (string.Equals(p.ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                }
                return false;
            }
            catch(Exception ae)
            {
                LogHelper.Exception(ae);
                return false;
            }
        }

        private static bool Close(string name)
        {
            try
            {
                string processName = GetProcessName(name);
                var process = Process.GetProcessesByName(processName);
                if (process == null || process.Length < 1)
                {
                    return true;
                }

                UIUtil.OnDispatcher(() =>
                {
                    // Kills only the first exact-name match; CloseIfExist repeats for the rest.
                    process[0].Kill();
                });
                return true;
            }
            catch (Exception ae)
            {
                GlobalConst.DevDebug(ae.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取进程名称，去掉.exe
        /// </summary>
        /// <returns></returns>
        private static string GetProcessName(string name)
        {
            // "Camera.exe" gives "Camera". Without a lowercase ".exe", LastIndexOf returns -1 and
            // Substring throws, and both callers catch it.
            return name.Substring(0, name.LastIndexOf(".exe"));
        }

        private ProcessUtil()
        { }
    }

}
