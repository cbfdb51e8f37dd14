/*
 * Converts a line width between a double and two hex characters by scaling it by ten, e.g. 2.5 →
 * 25 → "19" and back again. Two dictionaries cache the two directions; they are seeded lazily on
 * first access and grow as new values are converted. Writes to the caches happen under one shared
 * lock.
 */
using System;
using System.Collections.Generic;
namespace GardeFenParser.StringEx
{
    internal class PointItem16Str
    {
        /// <summary>
        /// Maps hex text to a value; keys are case sensitive, so "ff" and "FF" are separate
        /// entries.
        /// </summary>
        private static IDictionary<string, double> bin16OfStringes = null;
        private static IDictionary<double, string> stringsOf16Bin = null;
        private static Object mutex = new Object();
        public static string GetStringOf16Binary(double val)
        {
            // The lookup happens before clamping, so a value over 25.5 misses here and is then
            // stored under 25.5.
            if (StringsOf16Bin.ContainsKey(val))
            {
                return StringsOf16Bin[val];
            }
            // Clamped before the hex text is computed: 25.5 ("FF") is the largest value the fixed
            // two-character field holds.
            if (val > 25.5)
            {
                val = 25.5;
            }
            // Multiplying by ten and truncating drops digits past the first decimal: 1.27 → 12 →
            // "0C".
            int intVar = (int)(val * 10);
            string bin16 = intVar.ToString("X2");
            lock (mutex)
            {
                AddCache(val, bin16);
            }
            return bin16;
        }
        public static double GetDoubleBy16BinString(string val)
        {
            if (Bin16OfStringes.ContainsKey(val))
            {
                return Bin16OfStringes[val];
            }
            // Parses the text as base 16, and text that isn't hex makes Convert throw; "FF" gives
            // 255, which becomes 25.5.
            int intVar = Convert.ToInt16(val, 16);
            var result = intVar / 10.0;
            lock (mutex)
            {
                AddCache(result, val);
            }
            return result;
        }
        private static IDictionary<double, string> StringsOf16Bin
        {
            get
            {
                CheckCache();
                return stringsOf16Bin;
            }
        }
        private static IDictionary<string, double> Bin16OfStringes
        {
            get
            {
                CheckCache();
                return bin16OfStringes;
            }
        }
        /// <summary>
        /// Runs Init on every cache access; AddCache skips keys already present, so repeated
        /// seeding only re-checks the table.
        /// </summary>
        private static void CheckCache()
        {
            lock (mutex)
            {
                Init();
            }
        }
        private static void Init()
        {
            // Both maps are created together, so a non-null forward map implies the reverse map
            // also exists.
            if (null == stringsOf16Bin)
            {
                stringsOf16Bin = new Dictionary<double, string>();
                bin16OfStringes = new Dictionary<string, double>();
            }
            AddCache(0, "00");
            AddCache(0.1, "01");
            AddCache(0.2, "02");
            AddCache(0.3, "03");
            AddCache(0.4, "04");
            AddCache(0.5, "05");
            AddCache(0.6, "06");
            AddCache(0.7, "07");
            AddCache(0.8, "08");
            AddCache(0.9, "09");
            AddCache(1, "0A");
            AddCache(1.1, "0B");
            AddCache(1.2, "0C");
            AddCache(1.3, "0D");
            AddCache(1.4, "0E");
            AddCache(1.5, "0F");
            AddCache(2, "14");
            AddCache(2.5, "19");
            AddCache(3, "1E");
            AddCache(3.5, "23");
            AddCache(4, "28");
            AddCache(4.5, "2D");
            AddCache(5, "32");
            AddCache(5.5, "37");
            AddCache(6, "3C");
            AddCache(6.5, "41");
            AddCache(7, "46");
            AddCache(7.5, "4B");
            AddCache(8, "50");
            AddCache(8.5, "55");
            AddCache(9, "5A");
            AddCache(9.5, "5F");
        }
        /// <summary>
        /// Each direction keeps its first entry, and a pair whose key already exists in one map is
        /// still added to the other map if the key is new there.
        /// </summary>
        private static void AddCache(double val, string bin16)
        {
            if (!stringsOf16Bin.ContainsKey(val))
            {
                stringsOf16Bin.Add(val, bin16);
            }
            if (!bin16OfStringes.ContainsKey(bin16))
            {
                bin16OfStringes.Add(bin16, val);
            }
        }
    }
}
