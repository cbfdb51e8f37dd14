/*
 * Converts command actions and other enums to and from three-digit text codes, zero-padded so that
 * 7 becomes 007.
 */
namespace GardeFenParser.StringEx
{
    using ZalvaLor;
    using System;

    internal class EnumUtil
    {
        /// <summary>
        /// Non-numeric text or a value outside the short range falls back to NORMAL instead of
        /// throwing.
        /// </summary>
        public static PointItem.CommandAction GetAction(string action)
        {
            try
            {
                int v = Convert.ToInt16(action);
                return (PointItem.CommandAction)v;
            }
            catch (Exception e) {
                string msg = e.ToString();
                return PointItem.CommandAction.NORMAL;
            }
        }

        public static string GeActionStr(PointItem.CommandAction action)
        {
            int v = (int)action;
            return string.Format("{0:D3}", v);
        }

        /// <summary>
        /// 枚举转换为3位数的字符串
        /// </summary>
        public static string GetEnumStr3<T>(T t)
        {
            int v = Convert.ToInt16(t);
            return string.Format("{0:D3}", v);
        }
    }
}
