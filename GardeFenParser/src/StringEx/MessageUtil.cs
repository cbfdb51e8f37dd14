/*
 * Fixed-width text helpers shared by the message builders. They append sizes and points either as
 * four-digit integers or as eight-character DoubleWrapper fields, and read them back from a given
 * offset. Order matters on both sides: a size is height then width, a point is X then Y, and the
 * readers rely on that order.
 */
using System.Text;
using System.Windows;
namespace GardeFenParser.StringEx
{
    internal class MessageUtil
    {
        public static void AppendSize(StringBuilder msg, Size size)
        {
            msg.Append(string.Format("{0:D4}", (int)size.Height));
            msg.Append(string.Format("{0:D4}", (int)size.Width));
        }
        public static void AppendSize(DoubleWrapper wrapper, StringBuilder msg, Size size)
        {
            wrapper.Init(size.Height);
            wrapper.To8String(msg);
            wrapper.Init(size.Width);
            wrapper.To8String(msg);
        }
        public static void AppendPoint(StringBuilder msg, Point point)
        {
            msg.Append(string.Format("{0:D4}", (int)point.X));
            msg.Append(string.Format("{0:D4}", (int)point.Y));
        }
        public static void AppendPoint(DoubleWrapper wrapper, StringBuilder msg, Point point)
        {
            wrapper.Init(point.X);
            wrapper.To8String(msg);
            wrapper.Init(point.Y);
            wrapper.To8String(msg);
        }
        /// <summary>
        /// Any failure, such as a range past the end or non-numeric text, yields 0 instead of
        /// throwing, so a short or damaged field reads as zero; for example GetInt("000123", 2, 4)
        /// gives 123.
        /// </summary>
        public static int GetInt(string str, int begin, int len)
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
        public static int GetIntBy3Char(string str, int begin)
        {
            return GetInt(str, begin, 3);
        }
        public static int GetIntBy4Char(string str, int begin)
        {
            return GetInt(str, begin, 4);
        }
        /// <summary>
        /// Reads 8 characters: X from begin to begin+3 and Y from begin+4 to begin+7.
        /// </summary>
        public static Point GetPointBy8Chars(string str, int begin)
        {
            int x = GetIntBy4Char(str, begin);
            int y = GetIntBy4Char(str, begin + 4);
            return new Point(x, y);
        }
        /// <summary>
        /// Reads 16 characters as two 8-character wrapper fields, reusing the same wrapper for
        /// both.
        /// </summary>
        public static Point GetPoint(DoubleWrapper wrapper, string str, int begin)
        {
            wrapper.Init(str, begin);
            begin += 8;
            double x = wrapper.Value;
            wrapper.Init(str, begin);
            double y = wrapper.Value;
            return new Point(x, y);
        }
        public static Size GetSizeBy8Chars(string str, int begin)
        {
            int height = GetIntBy4Char(str, begin);
            int width = GetIntBy4Char(str, begin + 4);
            // Height is read first but Size takes width first, which matches the height-then-width
            // order of AppendSize.
            return new Size(width, height);
        }
        public static Size GetSizeBy8Chars(DoubleWrapper wrapper, string str, int begin)
        {
            wrapper.Init(str, begin);
            begin += 8;
            double height = wrapper.Value;
            wrapper.Init(str, begin);
            double width = wrapper.Value;
            return new Size(width, height);
        }
    }
}
