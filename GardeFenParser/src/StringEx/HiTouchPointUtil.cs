/*
 * Writes and reads a touch point as fixed-width text fields inside a message string, in two
 * encodings: four-digit integers, or eight-character fields produced and parsed by a shared
 * DoubleWrapper. Writers append height, width, X and Y in that order. Readers consume four
 * consecutive fields starting at begin and leave the caller's position untouched, so the caller
 * must advance by 16 or 32 characters itself.
 */
using System.Text;
using System.Windows;
using ZalvaLor.Touch;
namespace GardeFenParser.StringEx
{
    internal class HiTouchPointUtil
    {
        /// <summary>
        /// Length of the DoubleWrapper form: four fields of 8 characters each.
        /// </summary>
        public const int TOUCH_POINT_STR_ELN = 32;

        public static void AppendHiTouchPoint(StringBuilder msg, HiTouchPoint tPoint)
        {
            // A null point appends nothing, so the message is shorter and every later field moves
            // forward.
            if (null == tPoint)
            {
                return;
            }
            // Values are truncated to int, and the field stays four characters only for 0 to 9999,
            // e.g. 12.7 becomes "0012".
            msg.Append(string.Format("{0:D4}", (int)tPoint.Size.Height));
            msg.Append(string.Format("{0:D4}", (int)tPoint.Size.Width));
            msg.Append(string.Format("{0:D4}", (int)tPoint.Position.X));
            msg.Append(string.Format("{0:D4}", (int)tPoint.Position.Y));
        }
        public static void AppendHiTouchPoint(DoubleWrapper wrapper, StringBuilder msg, HiTouchPoint tPoint)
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

        public static HiTouchPoint CreateHiTouchPointMessage(string msg, int begin)
        {
            int width = MessageUtil.GetIntBy4Char(msg, begin);
            begin += 4;
            int height = MessageUtil.GetIntBy4Char(msg, begin);
            begin += 4;
            int posX = MessageUtil.GetIntBy4Char(msg, begin);
            begin += 4;
            int posY = MessageUtil.GetIntBy4Char(msg, begin);
            return new HiTouchPoint(height, width, posX, posY);
        }
        public static HiTouchPoint CreateHiTouchPointMessage(DoubleWrapper wrapper, string msg, int begin)
        {
            // The wrapper is reused, and each Init overwrites the previous value, so Value must be
            // read before the next Init.
            wrapper.Init(msg, begin);
            begin += 8;
            double width = wrapper.Value;
            wrapper.Init(msg, begin);
            begin += 8;
            double height = wrapper.Value;
            wrapper.Init(msg, begin);
            begin += 8;
            double posX = wrapper.Value;
            wrapper.Init(msg, begin);
            begin += 8;
            double posY = wrapper.Value;
            return new HiTouchPoint(height, width, posX, posY);
        }
    }
}
