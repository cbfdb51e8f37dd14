/*
 * Converts command actions and other enums to and from the fixed three-digit decimal text used in
 * message fields. For example, action 5 becomes "005", and "005" parses back to 5.
 */
using System;
using ZalvaLor;

namespace ZaldaLor.Draw
{
    class EnumUtil
    {
        /// <summary>
        /// 解析action字符串
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static PointItem.CommandAction GetAction(string action)
        {
            // Text that is not a number, or does not fit a 16-bit integer, throws here and yields
            // CommandAction.none instead.
            try
            {
                int temp = System.Convert.ToInt16(action);
                return (PointItem.CommandAction)temp;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return PointItem.CommandAction.none;
            }
        }

        /// <summary>
        /// 获取动作字符串
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        internal static string GeActionStr(PointItem.CommandAction action)
        {
            int temp = (int)action;
            return string.Format("{0:D3}", temp);
        }

        /// <summary>
        /// A value above 999 gives more than three digits.
        /// </summary>
        internal static string GetEnumStr3<T>(T t)
        {
            int val = System.Convert.ToInt16(t);
            return string.Format("{0:D3}", val);
        }
    }
}
