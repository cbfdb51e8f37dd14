/*
 * Converts values with one decimal place to and from two hex digits holding ten times the value,
 * for example 1.5 and "0F". Both directions are cached in paired dictionaries. Each access through
 * the cache properties takes the lock and runs Init, which creates the dictionaries once and seeds
 * preset values. New results are added under the same lock.
 */
using System.Collections.Generic;

namespace ZaldaLor.Draw
{
	/// <summary>
	/// 缓存单个16进制字符是解析
	/// </summary>
	class PointItem16Str
	{
		/// <summary>
		/// Keyed by hex text and paired with stringsOf16Bin, so both directions hold the same
		/// pairs.
		/// </summary>
		private static IDictionary<string, double> bin16OfStringes = null;
		private static IDictionary<double, string> stringsOf16Bin = null;
		private static object mutex = new object();

		/// <summary>
		///  获取单个16进制
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		internal static string GetStringOf16Binary(double val)
		{
			// The lookup uses exact double equality, so 0.30000000000000004 misses the 0.3 entry
			// and goes through the computed path.
			if (StringsOf16Bin.ContainsKey(val))
			{
				return StringsOf16Bin[val];
			}
			// The value is clamped before scaling, so the text always fits in two hex digits.
			if (val > 25.5)
			{
				val = 25.5;
			}
			//乘以10方式 
			int temp = (int)(val * 10.0);
			//转化为16进制字符
			string t = temp.ToString("X2");
			lock (mutex)
			{
				// The clamped value is the cache key, so an input above 25.5 is not cached under
				// its own value.
				AddCache(val, t);
			}
			return t;
		}

		/// <summary>
		/// 获取16进制字符解析之前的double值
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		internal static double GetDoubleBy16BinString(string val)
		{
			if (Bin16OfStringes.ContainsKey(val))
			{
				return Bin16OfStringes[val];
			}
			// Parses base 16, so "0F" gives 15 and then 1.5. Text that is not hex throws to the
			// caller.
			int temp = System.Convert.ToInt16(val, 16);
			double t = temp / 10.0;
			lock (mutex)
			{
				AddCache(t, val);
			}
			return t;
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

		private static void CheckCache()
		{
			lock (mutex)
			{
				Init();
			}
		}

		/// <summary>
		/// Runs on every access. AddCache skips keys already present, so repeated runs add nothing.
		/// </summary>
		private static void Init()
		{
			if (null == stringsOf16Bin)
			{
				stringsOf16Bin = new Dictionary<double, string>();
				bin16OfStringes = new Dictionary<string, double>();
			}

			AddCache(0.0, "00");
			AddCache(0.1, "01");
			AddCache(0.2, "02");
			AddCache(0.3, "03");
			AddCache(0.4, "04");
			AddCache(0.5, "05");
			AddCache(0.6, "06");
			AddCache(0.7, "07");
			AddCache(0.8, "08");
			AddCache(0.9, "09");
			AddCache(1.0, "0A");
			AddCache(1.1, "0B");
			AddCache(1.2, "0C");
			AddCache(1.3, "0D");
			AddCache(1.4, "0E");
			AddCache(1.5, "0F");
			AddCache(2.0, "14");
			AddCache(2.5, "19");
			AddCache(3.0, "1E");
			AddCache(3.5, "23");
			AddCache(4.0, "28");
			AddCache(4.5, "2D");
			AddCache(5.0, "32");
			AddCache(5.5, "37");
			AddCache(6.0, "3C");
			AddCache(6.5, "41");
			AddCache(7.0, "46");
			AddCache(7.5, "4B");
			AddCache(8.0, "50");
			AddCache(8.5, "55");
			AddCache(9.0, "5A");
			AddCache(9.5, "5F");
		}

		/// <summary>
		/// Each direction is checked on its own, so when a value or text is already present that
		/// side keeps its first mapping.
		/// </summary>
		private static void AddCache(double val, string bin16)
		{
			bool contains = stringsOf16Bin.ContainsKey(val);
			if (!contains)
			{
				stringsOf16Bin.Add(val, bin16);
			}
			contains = bin16OfStringes.ContainsKey(bin16);
			if (!contains)
			{
				bin16OfStringes.Add(bin16, val);
			}
		}
	}
}
