/*
 * Turns DateTime values into whole milliseconds via ticks, counted from year 1 or shifted to count
 * from 1970.
 */
using System;

namespace Common {
    public class DateTimeUtil {
        private static readonly long dtFrom = new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks / TimeSpan.TicksPerMillisecond;
        public static long GetMillSeconds(DateTime dt) {
            long curMill = dt.Ticks / TimeSpan.TicksPerMillisecond;
            return curMill - dtFrom;
        }
        public static long CurMillSecondsNotSince1970 {
            get {
                return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            }
        }
        public static long CurMillSeconds {
            get {
                // Uses local DateTime.Now, so the count depends on the machine's time zone.
                return GetMillSeconds(DateTime.Now);
            }
        }
    }
}
