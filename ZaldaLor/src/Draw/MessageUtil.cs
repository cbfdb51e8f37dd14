/*
 * Field codecs shared by the message builders and parsers. Sizes and points are written as fixed
 * 4-digit integers or as 8-character fields through a DoubleWrapper, and integers are parsed from
 * fixed-width substrings. The figure and touch helpers reuse GetIntBy3Char, GetIntBy4Char and the
 * same wrapper pattern.
 */
using System.Text;
using System.Windows;

namespace ZaldaLor.Draw
{
	internal class MessageUtil
	{
        /// <summary>
        /// msg构建图形尺寸
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="size"></param>
		internal static void AppendSize(StringBuilder msg, Size size)
		{
			// Height is written before width. GetSizeBy8Chars undoes this order when it reads the
			// fields back.
			msg.Append(string.Format("{0:D4}", (int)size.Height));
			msg.Append(string.Format("{0:D4}", (int)size.Width));
		}

        /// <summary>
        /// 尺寸编码
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="msg"></param>
        /// <param name="size"></param>
		internal static void AppendSize(DoubleWrapper wrapper, StringBuilder msg, Size size)
		{
			wrapper.Init(size.Height);
			wrapper.To8String(msg);
			wrapper.Init(size.Width);
			wrapper.To8String(msg);
		}

		//画点
		internal static void AppendPoint(StringBuilder msg, Point point)
		{
			msg.Append(string.Format("{0:D4}", (int)point.X));
			msg.Append(string.Format("{0:D4}", (int)point.Y));
		}

        /// <summary>
		/// 点编码
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="msg"></param>
        /// <param name="point"></param>
		internal static void AppendPoint(DoubleWrapper wrapper, StringBuilder msg, Point point)
		{
			wrapper.Init(point.X);
			wrapper.To8String(msg);
			wrapper.Init(point.Y);
			wrapper.To8String(msg);
		}

		/// <summary>
		/// Any failure returns 0, such as a range running past the end of the string or non-digit
		/// text. For example, "0042" read at its start with length 4 gives 42.
		/// </summary>
		internal static int GetInt(string str, int begin, int len)
		{
			try
			{
				return int.Parse(str.Substring(begin, len));
			}
			catch
			{
				return 0;
			}
		}

		internal static int GetIntBy3Char(string str, int begin)
		{
			return GetInt(str, begin, 3);
		}

		internal static int GetIntBy4Char(string str, int begin)
		{
			return GetInt(str, begin, 4);
		}

		/// <summary>
        /// 从8字节字符串暑山点
        /// </summary>
        /// <param name="str"></param>
        /// <param name="begin">起始位置</param>
        /// <returns>点</returns>
		internal static Point GetPointBy8Chars(string str, int begin)
		{
            // X comes from the first four characters and Y from the next four.
            int iX = GetIntBy4Char(str, begin);
			int iY = GetIntBy4Char(str, begin + 4);
			return new Point(iX, iY);
		}

        /// <summary>
        /// 从16字节中解析点(double)
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="str"></param>
        /// <param name="begin"></param>
        /// <returns></returns>
        internal static Point GetPoint(DoubleWrapper wrapper, string str, int begin)
		{
			// Reads two consecutive 8-character fields, X then Y, 16 characters in all.
			wrapper.Init(str, begin);
			begin += 8;
			double x = wrapper.Value;
			wrapper.Init(str, begin);
			double y = wrapper.Value;
			return new System.Windows.Point(x, y);
		}

        /// <summary>
        /// 从4 中换进尺寸
        /// </summary>
        /// <param name="str"></param>
        /// <param name="begin"></param>
        /// <returns></returns>
        internal static Size GetSizeBy8Chars(string str, int begin)
		{
			int width = GetIntBy4Char(str, begin);
			int height = GetIntBy4Char(str, begin + 4);
            // The first field, the written height, lands in the width variable, and the pair is
            // passed swapped to Size(width, height). So the written height 30 and width 80 come
            // back as Width 80 and Height 30.
            return new System.Windows.Size(height, width);
		}

		/// <summary>
		/// Same swap as the integer form, so a size written by the double AppendSize comes back
		/// with Width and Height in place.
		/// </summary>
		internal static Size GetSizeBy8Chars(DoubleWrapper wrapper, string str, int begin)
		{
			wrapper.Init(str, begin);
			begin += 8;
			double width = wrapper.Value;
			wrapper.Init(str, begin);
			double height = wrapper.Value;
			return new System.Windows.Size(height, width);
		}
	}
}
