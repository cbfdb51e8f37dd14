/*
 * Turns a PointItem into a protobuf HiPointMessage and serialises it to bytes. The command action
 * picks one body type, and only that body is filled next to the shared header and MAC. Each double
 * is stored as an int scaled by 1000, the inverse of RemoteParser's Int2Double, so about three
 * decimal places survive the round trip. A null result means the item could not be turned into a
 * message.
 */
using ZalvaLor;
using ZalvaLor.Area;
using ZalvaLor.Touch;
using System.Windows;
using System.Windows.Media;
using ZalvaLor.Util;
using System.IO;
using ProtoBuf;

namespace GardeFenParser.Protobuf
{
    /// <summary>
    /// 构造远程信令
    /// </summary>
    class RemoteBuilder
    {
        /// <summary>
        /// Returns null without writing anything when CreateMessageInstance does. Otherwise it
        /// returns the bytes of one serialised message with no length prefix. RemoteParser reads
        /// that back by deserialising the whole buffer.
        /// </summary>
        public static byte[] CreateMessage(PointItem item)
        {
            HiPointMessage message = CreateMessageInstance(item);

            if (null == message)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.Serialize(ms, message);
                return ms.ToArray();
            }
        }

        private static HiPointMessage CreateMessageInstance(PointItem item)
        {
            // The header is filled the same way for every command type. It includes the SendIndex
            // and SendTime that BeforeSend sets on the item.
            HiPointHeader header = new HiPointHeader();
            header.CmdAction = (int)item.CmdAction;
            header.Color = PointItemColor.GetColorIndex(item.color);
            header.Device = (int)item.Device;
            header.DeviceId = item.DeviceId;
            header.SendIndex = item.SendIndex;
            header.SendTime = item.SendTime;

            HiPointMessage msg = new HiPointMessage();
            msg.Header = header;
            msg.MAC = item.Mac;
            // The body type follows the command action. GetPointCmdType sends any action it does
            // not list to Base.
            msg.CmdType = GetPointCmdType(item);
            switch (msg.CmdType)
            {
                case PointCmdType.Base:
                    OnBaseCmd(msg, item);
                    return msg;
                case PointCmdType.BackGround:
                    OnBackground(msg, item);
                    return msg;
                // Figure, Area and EraseEx need their detail object on the item. Without it the
                // whole message becomes null rather than being sent with an empty body.
                case PointCmdType.Figure:
                    FigureItem fingure = item.FigureInfo;
                    if (null == fingure)
                    {
                        return null;
                    }
                    OnFigure(msg, fingure);
                    return msg;
                case PointCmdType.Area:
                    AreaItem area = item.Area;
                    if (null == area)
                    {
                        return null;
                    }
                    OnArea(msg, area);
                    return msg;
                case PointCmdType.EraseEx:
                    ZalvaLor.Touch.EraseItem eraseInfo = item.EraseInfo;
                    if (null == eraseInfo)
                    {
                        return null;
                    }
                    OnEraserEx(msg, eraseInfo);
                    return msg;
                // Extends is always sent, even with no info text, because OnExtends substitutes an
                // empty string.
                case PointCmdType.Extends:
                    OnExtends(msg,item.ExtendsInfo);
                    return msg;
                default:
                    return null;
            }
        }

        private static void OnExtends(HiPointMessage message, string info)
        {
            // Blank or whitespace-only text is replaced by an empty string, so Info is never null
            // on the outgoing message.
            if (string.IsNullOrWhiteSpace(info))
            {
                info = "";
            }

            message.ExtendsInfoMsg = new ExtendsInfo();
            message.ExtendsInfoMsg.Info = info;
        }

        private static void OnEraserEx(HiPointMessage message, EraseItem eraseInfo)
        {
            HiPointEraseEx msg = new HiPointEraseEx();
            msg.EraseHeight = Double2Int(eraseInfo.EraserHeight);
            msg.EraseWidth = Double2Int(eraseInfo.EraserWidth);
            // Either list may be null; a null list is skipped instead of being treated as an
            // error.
            if (eraseInfo.Points != null)
            {
                foreach (Point point in eraseInfo.Points)
                {
                    HiPointEx pt = new HiPointEx();
                    pt.X = Double2Int(point.X);
                    pt.Y = Double2Int(point.Y);
                    msg.Points.Add(pt);
                }
            }

            if (eraseInfo.TouchPoints != null)
            {
                foreach (HiTouchPoint item in eraseInfo.TouchPoints)
                {
                    HiPointTouch pt = CreatePointTouch(item);
                    // CreatePointTouch returns null only for a null entry, and such an entry is
                    // left out of the list.
                    if (null != pt)
                    {
                        msg.TouchPoints.Add(pt);
                    }
                }
            }

            message.EraseExMsg = msg;
        }

        private static void OnArea(HiPointMessage message, AreaItem areaItem)
        {
            HiAreaItem item = new HiAreaItem();

            // Only Move and Remove are mapped. Any other operation leaves item.Operate at its
            // default.
            if (AreaItem.AreaOperate.Move == areaItem.Operate)
            {
                item.Operate = HiAreaOperate.Move;
            }

            if (AreaItem.AreaOperate.Remove == areaItem.Operate)
            {
                item.Operate = HiAreaOperate.Remove;
            }

            // All five points and the matrix are always written. The parser, by contrast, accepts
            // any of them missing.
            item.Point1 = new HiPointEx();
            item.Point1.X = Double2Int(areaItem.X1);
            item.Point1.Y = Double2Int(areaItem.Y1);

            item.Point2 = new HiPointEx();
            item.Point2.X = Double2Int(areaItem.X2);
            item.Point2.Y = Double2Int(areaItem.Y2);

            item.Point3 = new HiPointEx();
            item.Point3.X = Double2Int(areaItem.X3);
            item.Point3.Y = Double2Int(areaItem.Y3);

            item.Point4 = new HiPointEx();
            item.Point4.X = Double2Int(areaItem.X4);
            item.Point4.Y = Double2Int(areaItem.Y4);

            item.Point5 = new HiPointEx();
            item.Point5.X = Double2Int(areaItem.X5);
            item.Point5.Y = Double2Int(areaItem.Y5);

            // Matrix entries are scaled like coordinates. A scale factor of 1.5 goes out as 1500,
            // and any factor below 0.001 goes out as 0.
            HiMatrix martix = new HiMatrix();
            martix.M11 = Double2Int(areaItem.MoveMatrix.M11);
            martix.M12 = Double2Int(areaItem.MoveMatrix.M12);
            martix.M21 = Double2Int(areaItem.MoveMatrix.M21);
            martix.M22 = Double2Int(areaItem.MoveMatrix.M22);
            martix.OffsetX = Double2Int(areaItem.MoveMatrix.OffsetX);
            martix.OffsetY = Double2Int(areaItem.MoveMatrix.OffsetY);

            item.Matrix = martix;
            message.AreaItemMsg = item;
        }

        private static void OnFigure(HiPointMessage message, FigureItem figure)
        {
            HiPointFigure msg = new HiPointFigure();
            msg.FigureOperate = (int)figure.Operate;
            msg.FigureType = (int)figure.Figure;
            msg.Name = figure.Name;
            // PenWidth is cast directly, without the 1000 scaling applied to the other values.
            msg.PenWidth = (int)figure.PenWidth;

            HiMatrix martix = new HiMatrix();
            martix.M11 = Double2Int(figure.MoveMatrix.M11);
            martix.M12 = Double2Int(figure.MoveMatrix.M12);
            martix.M21 = Double2Int(figure.MoveMatrix.M21);
            martix.M22 = Double2Int(figure.MoveMatrix.M22);
            martix.OffsetX = Double2Int(figure.MoveMatrix.OffsetX);
            martix.OffsetY = Double2Int(figure.MoveMatrix.OffsetY);

            msg.matrix = martix;
            message.FingureMsg = msg;
        }

        private static void OnBackground(HiPointMessage message, PointItem item)
        {
            HiPointBackGroung msg = new HiPointBackGroung();
            msg.BackGround = (int)item.BackGround;
            message.BackGroundMsg = msg;
        }

        private static void OnBaseCmd(HiPointMessage message, PointItem item)
        {
            HiPointBase msg = new HiPointBase();
            // Widths are scaled like coordinates: 2.5 goes out as 2500 and comes back as 2.5
            // through RemoteParser.
            msg.DrawWidth = Double2Int(item.DrawWidth);
            msg.WidthRatio = Double2Int(item.WidthRatio);
            msg.PageIndex = item.PageIndex;

            HiPointEx po = new HiPointEx();
            po.X = Double2Int(item.point.X);
            po.Y = Double2Int(item.point.Y);

            msg.Point = po;

            msg.SettingMode = (int)item.SettingMode;
            msg.IsErase = item.IsEraser;
            msg.IsPenFront =item.IsPenFront;
            // A null touch point leaves TouchPoint unset. RemoteParser's ParserTouchPoint then
            // returns null and the item keeps its own Tpoint.
            HiPointTouch ptouch = CreatePointTouch(item.Tpoint);
            if (null != ptouch)
            {
                msg.TouchPoint = ptouch;
            }

            message.BaseMsg = msg;
        }

        private static HiPointTouch CreatePointTouch(HiTouchPoint touchPoint)
        {
            if (null == touchPoint)
            {
                return null;
            }

            HiPointTouch PTouch = new HiPointTouch();
            PTouch.Point = new HiPointEx();
            PTouch.Point.X = Double2Int(touchPoint.Position.X);
            PTouch.Point.Y = Double2Int(touchPoint.Position.Y);
            PTouch.SizeWidth = Double2Int(touchPoint.Size.Width);
            PTouch.SizeHeight = Double2Int(touchPoint.Size.Height);

            return PTouch;
        }

        /// <summary>
        /// Multiplies by 1000 and truncates toward zero, so 12.3456 becomes 12345 and -0.0009
        /// becomes 0. Only values whose magnitude is below about 2147483.647 fit in an int.
        /// </summary>
        private static int Double2Int(double val)
        {
            return (int)(val * 1000);
        }

        /// <summary>
        /// Maps the five command actions that have their own body type. Every other action falls
        /// through to Base.
        /// </summary>
        private static PointCmdType GetPointCmdType(PointItem item)
        {
            switch (item.CmdAction)
            {
                case PointItem.CommandAction.ChangeBackGround:
                    return PointCmdType.BackGround;
                case PointItem.CommandAction.Figure:
                    return PointCmdType.Figure;
                case PointItem.CommandAction.Area:
                    return PointCmdType.Area;
                case PointItem.CommandAction.EraseEx:
                    return PointCmdType.EraseEx;
                case PointItem.CommandAction.Extends:
                    return PointCmdType.Extends;
            }

            return PointCmdType.Base;
        }
    }
}
