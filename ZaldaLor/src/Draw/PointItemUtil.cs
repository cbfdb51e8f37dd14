/*
 * Converts drawing items to and from fixed-width text messages. CreatePointItem reads a
 * 27-character header and then hands the rest to a payload parser chosen by the action. The header
 * holds a six-digit device id at 0, a three-character action at 6, a 17-character MAC at 9 and a
 * color character at 26. CreateMessage writes the same header from the item and the static MAC,
 * then the matching payload. A received message whose MAC equals the given one is used only for
 * delay logging and yields null. Both directions pass their result to RemoteHandler, so each
 * payload writer and its reader must keep the same field order and widths.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using ZalvaLor;
using ZalvaLor.Util;

namespace ZaldaLor.Draw
{
	public class PointItemUtil
	{
        /// <summary>
        /// Offset where the payload starts: 6 device digits + 3 action characters + 17 MAC
        /// characters + 1 color character = 27. It is also the shortest string CreatePointItem
        /// accepts.
        /// </summary>
        private static readonly int SPECIAL_START = 27;
        /// <summary>
        /// Shortest normal point message: 27 + 16 (point) + 2 (width) + 2 (ratio) + 2 (page) = 49.
        /// </summary>
        private const int NORMAL_MSG_LEN_OTHER = 49;
        /// <summary>
        /// Normal messages shorter than this carry no touch point, and CreateNormalPointItem stops
        /// before reading one.
        /// </summary>
        private const int POINT_MSG_LEN_OTHER = 93;

        /// <summary>
        /// These offsets and lengths match the literal Substring(9, 17) and Substring(6, 3) calls
        /// in CreatePointItem.
        /// </summary>
        private const int MAC_POSITION = 9;
        private const int MAC_LENGTH = 17;
        private const int ACTION_POSITION = 6;
        private const int ACTION_LENGTH = 3;
        /// <summary>
        /// Initial capacity of the StringBuilder used by CreateMessage.
        /// </summary>
        private const int BUFFER_SIZE = 160;

        /// <summary>
        /// Starts empty. CreateMessage writes it into every outgoing header, so it must be set to
        /// the local 17-character MAC before sending.
        /// </summary>
        static string mac = "";
        public static string MAC
        {
            get { return mac; }
            set { mac = value; }
        }

        /// <summary>
        /// Returns null for blank or too-short text, for this sender's own echo, or when the
        /// payload parser fails. Int32.Parse and Convert.ToInt64 throw on non-numeric text instead
        /// of returning null, so callers must catch.
        /// </summary>
        public static PointItem CreatePointItem(string str, string mac)
        {
            if (String.IsNullOrWhiteSpace(str))
            {
                return null;
            }

            if(str.Length < SPECIAL_START)
            {
                return null;
            }

            string macFlag = str.Substring(9,17);
            // The text was sent by this MAC, so it is not drawn. Its tail carries timing values
            // for RemoteHandler instead.
            if( string.Equals( macFlag, mac ) )
            {
                // The length check keeps Substring(Length - 18, 12) in range. For a 60-character
                // message, the send time is read from 42–53 and the current time from 54–59, both
                // as hexadecimal.
                if (str.Length > 18)
                {
                    long currentTime = Convert.ToInt64(str.Substring(str.Length - 6), 16);
                    long sendTime = Convert.ToInt64(str.Substring(str.Length - 18, 12), 16);
                    RemoteHandler.LogLocalRemoteDelayAndLost(currentTime, sendTime, str.Length);
                }
                return null;
            }

            PointItem item = new PointItem();
            item.DeviceId = Int32.Parse(str.Substring(0,6));
            item.CmdAction = EnumUtil.GetAction(str.Substring(6, 3));
            item.Mac = macFlag;

            // The color arrives as one raw character holding an index, the reverse of the
            // (char)index that CreateMessage writes.
            char ch = str[26];
            item.color = PointItemColor.GetColor(ch);

            bool isSuccess = false;
            if (PointItem.CommandAction.backgroundMsg == item.CmdAction)
            {
                isSuccess = CreateBackGroundItem(str, item);
            }
            else if( PointItem.CommandAction.figureMsg == item.CmdAction)
            {
                DoubleWrapper wrapper = new DoubleWrapper();
                isSuccess = FigureMessageUtil.CreateFigureItem(wrapper, str, item);
            }
            else if (PointItem.CommandAction.areaMsg == item.CmdAction)
            {
                DoubleWrapper wrapper = new DoubleWrapper();
                isSuccess = AreaMessageUtil.CreateAreaItem(wrapper, str, item);
            }
            else
            {
                DoubleWrapper wrapper = new DoubleWrapper();
                isSuccess = CreateNormalPointItem(wrapper, str, item);
            }
            // A failed payload returns null before RemoteHandler sees the message.
            if (!isSuccess)
            {
                return null;
            }

            RemoteHandler.OnParserReceiveMessage(str, item);
            return item;
        }
        
        //擦除时的消息转换
        private static bool OnTranslateEraseExToEraseEx(PointItem item)
        {
            // Changes the caller's item in place: the erase becomes a down message, and the touch
            // point position, if present, becomes the drawn point. The result is always true.
            item.CmdAction = PointItem.CommandAction.downMsg;
            if (null != item.Tpoint)
            {
                item.point = new Point(item.Tpoint.Position.X, item.Tpoint.Position.Y);
            }
            return true;
        }
		
        //生成通信消息
        public static string CreateMessage(PointItem item, bool hasTouch = false)
        {
            // Pen and erase actions from device 0 produce an empty string, and no header is built.
            if (item.DeviceId == 0 && (item.CmdAction == PointItem.CommandAction.downMsg
                || item.CmdAction == PointItem.CommandAction.moveMsg || item.CmdAction == PointItem.CommandAction.upMsg
                || item.CmdAction == PointItem.CommandAction.eraseMsg ))
            {
                return "";
            }
            // Ids above 600000 are folded into 300000–599999 and written back to the item. For
            // example, 612345 % 300000 = 12345, plus 300000 = 312345.
            if (item.DeviceId > 600000)
            {
                item.DeviceId = item.DeviceId % 300000 + 300000;
            }

            DoubleWrapper wrapper = new DoubleWrapper();
            StringBuilder itemMessage = new StringBuilder(BUFFER_SIZE);
            // Zero-padded to six digits, matching the six characters that CreatePointItem parses.
            itemMessage.Append(String.Format("{0:D6}", item.DeviceId));

            // This must run before the action string is appended, so that an eraseEx erase goes
            // out as a down message carrying the touch point position.
            if (item.CmdAction == PointItem.CommandAction.eraseMsg &&
                GardeFenInkCanvas.CurrentSettingMode.eraseEx == item.SettingMode)
            {
                OnTranslateEraseExToEraseEx(item);
            }
            itemMessage.Append(EnumUtil.GeActionStr(item.CmdAction));
            // The receiver compares these 17 characters with its own MAC to detect echoes.
            itemMessage.Append(MAC);

            int index = PointItemColor.GetColorIndex(item.color);
            char ch = (char)index;
            itemMessage.Append(ch);

            if (PointItem.CommandAction.backgroundMsg == item.CmdAction)
            {
                CreateBackGroundMessage(itemMessage, item);
            }
            else if (PointItem.CommandAction.figureMsg == item.CmdAction)
            {
                // A figure or area failure discards the partly built message and returns "".
                bool isSucess = FigureMessageUtil.OnFigureMessage(wrapper, itemMessage, item);
                if (!isSucess)
                {
                    return "";
                }
            }
            else if(PointItem.CommandAction.areaMsg == item.CmdAction)
            {
                bool isSucess = AreaMessageUtil.OnAreaMessage(wrapper, itemMessage, item);
                if (!isSucess)
                {
                    return "";
                }
            }
            else
            {
                CreateNormalMessage(wrapper, itemMessage, item);
            }
            // RemoteHandler gets the builder before it becomes a string.
            RemoteHandler.BeforeCreateSendMessage(itemMessage, item);
            return itemMessage.ToString();
        }

        private static void CreateNormalMessage(DoubleWrapper wrapper,
                StringBuilder msg, PointItem item)
        {
            // The fields are written in the order CreateNormalPointItem reads them: point, width,
            // ratio, two-digit page, three-character mode, color.
            MessageUtil.AppendPoint(wrapper, msg, item.point);
            msg.Append(PointItem16Str.GetStringOf16Binary(item.DrawWidth));
            msg.Append(PointItem16Str.GetStringOf16Binary(item.WidthRatio));
            // Pages of 100 or more reset to 0 so that D2 stays two characters; 123 would otherwise
            // take three and shift every later field.
            if (item.PageIndex >= (100))
            {
                item.PageIndex = 0;
            }
            msg.Append(String.Format("{0:D2}", item.PageIndex));
            msg.Append( EnumUtil.GetEnumStr3( item.SettingMode ) );
            // Color.ToString gives "#AARRGGBB", the nine characters that the receiver reads when
            // the text contains '#'.
            msg.Append(item.color);
        }

        private static bool CreateNormalPointItem(DoubleWrapper wrapper, string str, PointItem item)
        {
            if(str.Length < NORMAL_MSG_LEN_OTHER)
            {
                return false;
            }

            // next advances by each field's width: 16 for the point, then 2, 2, 2, 3 and, when
            // present, 9.
            int next = SPECIAL_START;
            item.point = MessageUtil.GetPoint(wrapper, str, next);

            next += 16;
            string strWidth = str.Substring(next + 0, 2);
            next += 2;
            item.DrawWidth = PointItem16Str.GetDoubleBy16BinString(strWidth);

            string wtratio = str.Substring(next + 0, 2);
            next += 2;
            item.WidthRatio = PointItem16Str.GetDoubleBy16BinString(wtratio);

            item.PageIndex = MessageUtil.GetInt(str, next, 2);
            next += 2;
            int mode = MessageUtil.GetIntBy3Char(str, next);
            next += 3;
            item.SettingMode = (GardeFenInkCanvas.CurrentSettingMode)mode;
            // The color is read only if a '#' appears anywhere in the text. Otherwise the color
            // from the header character is kept.
            if (str.Contains("#"))
            {
                string strColor = str.Substring(next + 0, 9);
                next += 9;
                item.color = (Color)ColorConverter.ConvertFromString(strColor);
            }

            // Messages from 49 to 92 characters end here without a touch point.
            if (str.Length < POINT_MSG_LEN_OTHER)
            {
                return true;
            }

            item.Tpoint = Draw.HiTouchPointUtil.CreateHiTouchPointMessage(wrapper, str, next);
            return true;
        }

        private static void CreateBackGroundMessage(StringBuilder msg, PointItem item)
        {
            // The background is written as a three-digit number, which CreateBackGroundItem reads
            // back from offset 27.
            msg.Append(String.Format("{0:D3}", (int)item.BackGround));
        }

        private static bool CreateBackGroundItem(string str, PointItem item)
        {
            int backGround = MessageUtil.GetInt(str, SPECIAL_START, 3);
            try
            {
                item.BackGround = (PathGrid.SelectedBackgroundManage)backGround;
                return true;
            }
            catch( Exception )
            {
                return false;
            }
        }
    }
}
