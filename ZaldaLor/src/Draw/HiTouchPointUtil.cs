/*
 * Writes a touch point's size and position into message text and reads them back. Two forms are
 * used: four 4-digit integer fields, or four 8-character fields through a DoubleWrapper. Readers
 * take a start offset and step through the fields in order, so the caller decides where the touch
 * data sits in the message. Writers append nothing for a null point.
 */
using ZalvaLor.Touch;
using System.Text;
using System.Windows;

namespace ZaldaLor.Draw
{
	class HiTouchPointUtil
	{
		/// <summary>
		/// Length of the double form: four fields of 8 characters each.
		/// </summary>
		public const int TOUCH_POINT_STR_ELN = 32;

        /// <summary>
        /// 添加触摸点
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="tPoint"></param>
		public static void AppendHiTouchPoint(StringBuilder msg, HiTouchPoint tPoint)
		{
			// A null point appends nothing, so the message gets shorter instead of being padded.
			if (null == tPoint)
			{
				return;
			}
			// The int cast drops fractions, and D4 keeps exactly four digits only for values 0 to
			// 9999.
			msg.Append(string.Format("{0:D4}", (int)tPoint.Size.Height));
			msg.Append(string.Format("{0:D4}", (int)tPoint.Size.Width));
			msg.Append(string.Format("{0:D4}", (int)tPoint.Position.X));
			msg.Append(string.Format("{0:D4}", (int)tPoint.Position.Y));
		}

        /// <summary>
        /// 添加触摸点，double 方式
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="msg"></param>
        /// <param name="tPoint"></param>
		public static void AppendHiTouchPoint(DoubleWrapper wrapper, StringBuilder msg,HiTouchPoint tPoint)
		{
			if (null == tPoint)
			{
				return;
			}
			wrapper.Init(tPoint.Size.Height);
			wrapper.To8String(msg);
			wrapper.Init(tPoint.Size.Width);
			wrapper.To8String(msg);
			wrapper.Init(tPoint.Position.X);
			wrapper.To8String(msg);
			wrapper.Init(tPoint.Position.Y);
			wrapper.To8String(msg);
		}

        /// <summary>
        /// 创建触摸点
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="begin"></param>
        /// <returns></returns>
        public static HiTouchPoint CreateHiTouchPointMessage(string msg, int begin)
		{
			// Each 4-character field that fails to parse becomes 0 through MessageUtil.GetInt.
			int width = MessageUtil.GetIntBy4Char(msg, begin);
			begin += 4;
			int height = MessageUtil.GetIntBy4Char(msg, begin);
			begin += 4;
			int iX = MessageUtil.GetIntBy4Char(msg, begin);
			begin += 4;
			int iY = MessageUtil.GetIntBy4Char(msg, begin);
			return new HiTouchPoint(height, width, iX, iY);
		}

        /// <summary>
        /// 创建触摸点(double)
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="msg"></param>
        /// <param name="begin"></param>
        /// <returns></returns>
        public static HiTouchPoint CreateHiTouchPointMessage(DoubleWrapper wrapper, string msg, int begin)
		{
			// One wrapper is reused for every field, so Value is read right after each Init and
			// before the next one.
			wrapper.Init(msg, begin);
			begin += 8;
			double width = wrapper.Value;
			wrapper.Init(msg, begin);
			begin += 8;
			double height = wrapper.Value;
			wrapper.Init(msg, begin);
			begin += 8;
			double iX = wrapper.Value;
			wrapper.Init(msg, begin);
			begin += 8;
			double iY = wrapper.Value;
			return new HiTouchPoint(height, width, iX, iY);
		}
	}
}
