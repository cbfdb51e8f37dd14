using System;
using System.Management;

namespace ZalvaLor.Utils
{
    public static class DeviceUtils
    {
        /// <summary>The boards the pen and eraser sizes are tuned for, by diagonal and touch kind.</summary>
        public enum ScreenType { Unknown, Infrared_65, Infrared_75, Capacitance_86, Infrared_98 }

        /// <summary>
        /// Tells the board from the physical size the monitor reports (EDID, in cm): the nearest
        /// of 65, 75, 86 and 98 inches, within 4 inches. The 86-inch board is the capacitive one.
        /// Unknown when no monitor reports a size.
        /// </summary>
        public static ScreenType GetScreenType()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\wmi", "SELECT MaxHorizontalImageSize, MaxVerticalImageSize FROM WmiMonitorBasicDisplayParams"))
                {
                    foreach (ManagementObject monitor in searcher.Get())
                    {
                        double w = Convert.ToDouble(monitor["MaxHorizontalImageSize"]);
                        double h = Convert.ToDouble(monitor["MaxVerticalImageSize"]);
                        if (w <= 0 || h <= 0)
                        {
                            continue;
                        }
                        double inches = Math.Sqrt(w * w + h * h) / 2.54;
                        if (Math.Abs(inches - 65) <= 4) return ScreenType.Infrared_65;
                        if (Math.Abs(inches - 75) <= 4) return ScreenType.Infrared_75;
                        if (Math.Abs(inches - 86) <= 4) return ScreenType.Capacitance_86;
                        if (Math.Abs(inches - 98) <= 4) return ScreenType.Infrared_98;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetScreenType: " + ex.Message);
            }
            return ScreenType.Unknown;
        }
    }
}
