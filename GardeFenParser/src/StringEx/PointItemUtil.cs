/*
 * Builds and parses the text protocol for pen strokes. Every message starts with a 6-digit device
 * id, a 3-character action code, a 17-character MAC and one colour-index character, so the payload
 * always begins at index 27. The action code then chooses a background, figure, area, JSON erase
 * or normal-point payload. CreatePointItem drops messages carrying the given MAC after handing
 * their trailing timing values to RemoteHandler, and it turns single-point erases into EraseEx.
 * CreateMessage goes the other way and rewrites EraseEx or eraser items as Erase before encoding.
 * The static MAC must hold this device's 17-character address before any message is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;
using ZalvaLor;
using ZalvaLor.Touch;
using GardeFenParser.Handler;
using ZalvaLor.Util;
using Newtonsoft.Json;
using static ZalvaLor.PathGrid;
namespace GardeFenParser.StringEx
{
    ///<summary>
    /// 消息工具类,用于生成笔迹的字符串消息和由字符串生成消息
    ///</summary>
    public class PointItemUtil
    {
        //1. { '设备ID', '操作码', 'MAC地址', '笔迹坐标', '线宽'}
        //2. { '设备ID', '操作码', 'MAC地址', '坐标、大小、压力值为小于255的整数x10','线宽'}
        private const int NORMAL_MSG_LEN_OTHER = 49;
        /// <summary>
        /// Length when the touch point ends at index 92: the point covers 27–42, the widths 43–46,
        /// the page 47–48, the mode 49–51, the 9-character colour 52–60 and the 32-character touch
        /// point 61–92.
        /// </summary>
        private const int POINT_MSG_LEN_OTHER = 93;
        /// <summary>
        /// First payload index: 6 id + 3 action + 17 MAC + 1 colour character = 27.
        /// </summary>
        private static readonly int SPECIAL_START = 27;
        /// <summary>
        /// This device's address, which is written into every outgoing message in place of the
        /// item's own Mac.
        /// </summary>
        private static string mac = "";
        public static string MAC
        {
            get
            {
                return mac;
            }
            set
            {
                mac = value;
            }
        }
        private const int MAC_POSITION = 9;
        private const int MAC_LENGTH = 17;
        private const int ACTION_POSITION = 6;
        private const int ACTION_LENGTH = 3;
        /// <summary>
        /// Initial StringBuilder capacity; a longer message still grows the builder.
        /// </summary>
        private const int BUFFER_SIZE = 160;
        public static bool GuessIsStringProtocol(byte[] bytes)
        {
            // 26 is the 9 leading digits plus the 17-character MAC; the colour character is not
            // checked.
            if (bytes.Length < 26)
            {
                return false;
            }
            for (int i = 0; i < 9; i++)
            {
                char c = (char)bytes[i];
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            if (!IsMac(bytes, 9))
            {
                return false;
            }
            return true;
        }
        private static bool IsMac(byte[] bytes, int begin)
        {
            for (int i = begin; i < begin + MAC_LENGTH; i++)
            {
                char c = (char)bytes[i];
                // Every third character, at offsets 2, 5, 8, 11 and 14, must be ':' or '-', as in
                // "0A:1B:2C:3D:4E:5F"; all other characters must be hex digits in either case.
                if ((i - begin) % 3 == 2)
                {
                    if (c != ':' && c != '-')
                    {
                        return false;
                    }
                }
                else if (!(c >= '0' && c <= '9'
                    || c >= 'A' && c <= 'F'
                    || c >= 'a' && c <= 'f'))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool OnTranslateEraseToEraseEx(PointItem item)
        {
            item.CmdAction = PointItem.CommandAction.EraseEx;
            item.EraseInfo = new EraseItem();
            item.EraseInfo.Points = new List<Point>();
            item.EraseInfo.Points.Add(item.point);
            if (null != item.Tpoint)
            {
                item.EraseInfo.TouchPoints = new List<HiTouchPoint>();
                item.EraseInfo.TouchPoints.Add(item.Tpoint);
            }
            // A single-point erase carries no eraser size, so a fixed 50 × 73.3 is filled in.
            item.EraseInfo.EraserWidth = 50;
            item.EraseInfo.EraserHeight = 73.3;
            return true;
        }
        public static PointItem CreatePointItem(string str, string mac)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return null;
            }
            // 27 characters cover the header and the colour character at index 26, which are read
            // below.
            if (str.Length < 27)
            {
                return null;
            }
            string thisMac = str.Substring(MAC_POSITION, MAC_LENGTH);
            // A message with the caller's MAC is this device's own echo; it is used only for delay
            // logging and is not turned into an item.
            if (string.Equals(thisMac, mac))
            {
                if (str.Length > 18)
                {
                    // The last 6 hex characters are read as the end time and the 12 before them as
                    // the start time; non-hex text makes Convert throw.
                    long endTime = Convert.ToInt64(str.Substring(str.Length - 6), 16);
                    long startTime = Convert.ToInt64(str.Substring(str.Length - 18, 12), 16);
                    RemoteHandler.LogLocalRemoteDelayAndLost(endTime, startTime, str.Length);
                }
                return null;
            }
            PointItem item = new PointItem();
            // int.Parse throws on a non-numeric id instead of the method returning null.
            item.DeviceId = int.Parse(str.Substring(0, 6));
            item.CmdAction = EnumUtil.GetAction(str.Substring(ACTION_POSITION, ACTION_LENGTH));
            item.Mac = thisMac;
            char colorChar = str[26];
            // The colour index travels as the character's code, the inverse of the cast in
            // CreateMessage.
            item.color = PointItemColor.GetColor((int)colorChar);
            bool successFullyParseMessage = false;
            if (PointItem.CommandAction.ChangeBackGround == item.CmdAction)
            {
                successFullyParseMessage = CreateBackGroundItem(str, item);
            }
            else if (PointItem.CommandAction.Figure == item.CmdAction)
            {
                DoubleWrapper wrapper = new DoubleWrapper();
                successFullyParseMessage = FigureMessageUtil.CreateFigureItem(wrapper, str, item);
            }
            else if (PointItem.CommandAction.Area == item.CmdAction)
            {
                DoubleWrapper wrapper = new DoubleWrapper();
                successFullyParseMessage = AreaMessageUtil.CreateAreaItem(wrapper, str, item);
            }
            else if (PointItem.CommandAction.EraseEx == item.CmdAction)
            {
                int start = SPECIAL_START;
                // The JSON runs from index 27 through the last '}', so any trailing text after it
                // is excluded; with no '}' at all, end is -1 and the message is dropped.
                int end = str.LastIndexOf("}");
                if (end <= start)
                {
                    return null;
                }
                item.EraseInfo = JsonConvert.DeserializeObject<EraseItem>(str.Substring(start, end - start + 1));
                successFullyParseMessage = true;
            }
            else
            {
                DoubleWrapper wrapper = new DoubleWrapper();
                successFullyParseMessage = CreateNormalPointItem(wrapper, str, item);
            }
            if (!successFullyParseMessage)
            {
                return null;
            }
            // Erase is translated only after a successful parse, so callers receive the EraseEx
            // shape with EraseInfo filled in.
            if (PointItem.CommandAction.Erase == item.CmdAction)
            {
                OnTranslateEraseToEraseEx(item);
            }
            RemoteHandler.OnParserReceiveMessage(str, item);
            return item;
        }
        /// <summary>
        /// Turns EraseEx back into a single-point Erase: the first stored point becomes item.point,
        /// and a touch point, if present, overrides it with its position. Without EraseInfo, only
        /// the action changes.
        /// </summary>
        private static bool OnTranslateEraseExToEraseEx(PointItem item)
        {
            item.CmdAction = PointItem.CommandAction.Erase;
            if (null == item.EraseInfo)
            {
                return true;
            }
            if (null != item.EraseInfo.Points && item.EraseInfo.Points.Count > 0)
            {
                item.point = item.EraseInfo.Points[0];
            }
            if (null != item.EraseInfo.TouchPoints && item.EraseInfo.TouchPoints.Count > 0)
            {
                item.Tpoint = item.EraseInfo.TouchPoints[0];
                if (null != item.Tpoint)
                {
                    item.point = new Point(item.Tpoint.Position.X, item.Tpoint.Position.Y);
                }
            }
            return true;
        }
        public static string CreateMessage(PointItem item, bool hasTouch = false)
        {
            // With device id 0, only move, down, up and erase actions are encoded; any other
            // action yields an empty string.
            if (0 == item.DeviceId)
            {
                if (item.CmdAction != PointItem.CommandAction.Move &&
                        item.CmdAction != PointItem.CommandAction.Down &&
                        item.CmdAction != PointItem.CommandAction.Up &&
                        item.CmdAction != PointItem.CommandAction.Erase &&
                        item.CmdAction != PointItem.CommandAction.EraseEx)
                {
                    return "";
                }
            }
            if (item.DeviceId > 600000)
            {
                // Ids above 600000 are folded into the range 300000–599999, e.g. 612345 → 12345 +
                // 300000 = 312345, which keeps the six-digit field.
                item.DeviceId = item.DeviceId % 300000 + 300000;
            }
            DoubleWrapper wrapper = new DoubleWrapper();
            StringBuilder msg = new StringBuilder(BUFFER_SIZE);
            msg.Append(string.Format("{0:D6}", item.DeviceId));
            // The action is rewritten before it is appended below, so eraser items go out as Erase
            // through the normal-point encoding instead of as JSON.
            if (PointItem.CommandAction.EraseEx == item.CmdAction || item.IsEraser)
            {
                OnTranslateEraseExToEraseEx(item);
            }
            //一个临时方案,在普通画笔的时候会监听触摸事件,导致整个面板会有粗笔迹,感观性不是很好,所以就舍弃了触摸笔迹
            if (item.SettingMode == GardeFenInkCanvas.CurrentSettingMode.Normal &&
                    PointItem.CommandAction.Move == item.CmdAction)
            {
                return "";
            }
            if (PointItem.CommandAction.Select == item.CmdAction)
            {
                // Select is sent as Hilight, and the item itself is changed.
                item.CmdAction = PointItem.CommandAction.Hilight;
            }
            msg.Append(EnumUtil.GeActionStr(item.CmdAction));
            // MAC must be exactly 17 characters, or the colour and the payload land away from
            // index 26 and index 27, where the parser reads them.
            msg.Append(mac);
            int colorInt = PointItemColor.GetColorIndex(item.color);
            // The colour index is sent as a single character whose code is the index.
            char colorChar = (char)colorInt;
            msg.Append(colorChar);
            if (PointItem.CommandAction.ChangeBackGround == item.CmdAction)
            {
                CreateBackGroundMessage(msg, item);
            }
            else if (PointItem.CommandAction.Figure == item.CmdAction)
            {
                if (!FigureMessageUtil.OnFigureMessage(wrapper, msg, item))
                {
                    return "";
                }
            }
            else if (PointItem.CommandAction.Area == item.CmdAction)
            {
                if (!AreaMessageUtil.OnAreaMessage(wrapper, msg, item))
                {
                    return "";
                }
            }
            else if (PointItem.CommandAction.EraseEx == item.CmdAction)
            {
                if (null == item.EraseInfo)
                {
                    return "";
                }
                msg.Append(JsonConvert.SerializeObject(item.EraseInfo));
            }
            else
            {
                CreateNormalMessage(wrapper, msg, item);
            }
            RemoteHandler.BeforeCreateSendMessage(msg, item);
            return msg.ToString();
        }
        /// <summary>
        /// Writes the normal payload in the order CreateNormalPointItem reads it: the 16-character
        /// point, two hex widths, the 2-digit page, the 3-character setting mode, then the colour
        /// text.
        /// </summary>
        private static void CreateNormalMessage(DoubleWrapper wrapper, StringBuilder msg, PointItem item)
        {
            MessageUtil.AppendPoint(wrapper, msg, item.point);
            msg.Append(PointItem16Str.GetStringOf16Binary(item.DrawWidth));
            msg.Append(PointItem16Str.GetStringOf16Binary(item.WidthRatio));
            if (item.PageIndex >= 100)
            {
                // Pages from 100 up are reset to 0 on the item, so the field stays two digits.
                item.PageIndex = 0;
            }
            msg.Append(string.Format("{0:D2}", item.PageIndex));
            msg.Append(EnumUtil.GetEnumStr3(item.SettingMode));
            // A WPF Color prints as "#AARRGGBB", nine characters, which the parser detects by its
            // '#'.
            msg.Append(item.color);
        }
        private static bool CreateNormalPointItem(DoubleWrapper wrapper, string str, PointItem item)
        {
            // 49 characters hold everything through the 2-digit page index ending at index 48; a
            // missing or short mode field reads as 0 through GetInt.
            if (str.Length < NORMAL_MSG_LEN_OTHER)
            {
                return false;
            }
            int position = SPECIAL_START;
            item.point = MessageUtil.GetPoint(wrapper, str, position);
            position += 16;
            string strDrawWidth = str.Substring(position, 2);
            position += 2;
            item.DrawWidth = PointItem16Str.GetDoubleBy16BinString(strDrawWidth);
            string strWidthRatio = str.Substring(position, 2);
            position += 2;
            item.WidthRatio = PointItem16Str.GetDoubleBy16BinString(strWidthRatio);
            item.PageIndex = MessageUtil.GetInt(str, position, 2);
            position += 2;
            int intMode = MessageUtil.GetIntBy3Char(str, position);
            position += 3;
            item.SettingMode = (GardeFenInkCanvas.CurrentSettingMode)intMode;
            // The colour text is read only when a '#' appears anywhere in the string; without it,
            // the touch point starts at 52 instead of 61.
            if (str.Contains("#"))
            {
                string strColor = str.Substring(position, 9);
                position += 9;
                item.color = (Color)ColorConverter.ConvertFromString(strColor);
            }
            // Older message formats stop earlier, so each length check returns the partly filled
            // item as a success.
            if (str.Length < POINT_MSG_LEN_OTHER)
            {
                return true;
            }
            item.Tpoint = HiTouchPointUtil.CreateHiTouchPointMessage(wrapper, str, position);
            position += HiTouchPointUtil.TOUCH_POINT_STR_ELN;
            if (str.Length < 94)
            {
                //旧的手写笔信息,不包含画笔标记和橡皮擦大小
                return true;
            }
            // With the colour present, this flag sits at index 93, and '1' marks an eraser.
            item.IsEraser = str[position] == '1';
            position++;
            if (str.Length < 110)
            {
                //旧的带橡皮擦信息.不包含橡皮擦大小
                return true;
            }
            // The eraser size is two 8-character wrapper fields at 94–109, read only for erasers.
            if (item.IsEraser)
            {
                //设置橡皮擦宽和高
                wrapper.Init(str, position);
                position += 8;
                item.EraserImageWidth = wrapper.Value;
                wrapper.Init(str, position);
                position += 8;
                item.EraserImageHeight = wrapper.Value;
            }
            return true;
        }
        private static void CreateBackGroundMessage(StringBuilder msg, PointItem item)
        {
            // The background is written as a 3-digit number, the form that CreateBackGroundItem
            // reads at index 27.
            msg.Append(string.Format("{0:D3}", (int)item.BackGround));
        }
        private static bool CreateBackGroundItem(string str, PointItem item)
        {
            // Reads the 3-digit code at index 27; text that isn't a number reads as 0.
            int backGroundInt = MessageUtil.GetInt(str, SPECIAL_START, 3);
            try
            {
                item.BackGround = (SelectedBackgroundManage)backGroundInt;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
