/*
 * Reads a protobuf HiPointMessage from bytes and rebuilds a PointItem from it, the reverse of
 * RemoteBuilder. Messages with a blank MAC or no header are dropped. A message bearing the local
 * MAC is used only for the delay and loss check in RemoteHandler, then dropped. Otherwise the
 * header fills the common fields and the command type selects one body handler, and a handler
 * returning false makes the whole result null.
 */
using ZalvaLor;
using ZalvaLor.Area;
using ZalvaLor.Touch;
using GardeFenParser.Handler;
using ProtoBuf;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace GardeFenParser.Protobuf
{
    /// <summary>
    /// protobuf 协议解析
    /// </summary>
    class RemoteParser
    {
        /// <summary>
        /// Deserialize throws on malformed input, and ProtobufParser catches it and returns null.
        /// The mac argument is the local MAC that received messages are compared against.
        /// </summary>
        public static PointItem CreatePointItem(byte[] bytes,string mac)
        {
            if (null == bytes)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // The bytes are copied into a fresh stream and the position is rewound to 0. Write
                // leaves the position at the end, and Deserialize reads from the current position.
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = 0;

                HiPointMessage message = Serializer.Deserialize<HiPointMessage>(ms);

                // The blank-MAC check comes first because the local-MAC test below calls Equals on
                // message.MAC.
                if (string.IsNullOrWhiteSpace(message.MAC))
                {
                    return null;
                }
                if(null == message.Header)
                {
                    return null;
                }

                // A message carrying the local MAC is passed to LogLocalRemoteDelayAndLost with
                // its header index, time and byte length. It then yields null instead of a
                // PointItem.
                if (message.MAC.Equals(mac))
                {
                    RemoteHandler.LogLocalRemoteDelayAndLost(message.Header.SendIndex,message.Header.SendTime, bytes.Length);
                    return null;
                }

                return CreatePointItem(message);
            }
        }

        private static PointItem CreatePointItem(HiPointMessage message)
        {
            PointItem item = new PointItem();
            item.Mac = message.MAC;
            // Header ints are cast straight to the enums. An unknown number gives an enum value
            // with no named member rather than an error.
            item.CmdAction = (PointItem.CommandAction)message.Header.CmdAction;
            item.Device = (PointItem.InputDevice)message.Header.Device;
            item.DeviceId = message.Header.DeviceId;
            item.color = ZalvaLor.Util.PointItemColor.GetColor(message.Header.Color);
            // The header's SendIndex and SendTime are read only on the local-MAC path; this method
            // does not copy them onto the item.
            switch (message.CmdType)
            {
                case PointCmdType.Base:
                    if(!OnBase(item, message))
                    {
                        return null;
                    }
                    return item;
                case PointCmdType.BackGround:
                    if(!OnBackGround(item,message))
                    {
                        return null;
                    }
                    return item;
                case PointCmdType.Figure:
                    if(!OnFigure(item, message))
                    {
                        return null;
                    }
                    return item;
                case PointCmdType.Area:
                    if(!OnArea(item, message))
                    {
                        return null;
                    }
                    return item;
                case PointCmdType.EraseEx:
                    if(!OnEraseEx(item, message))
                    {
                        return null;
                    }
                    return item;
                 // Extends always yields an item. ExtendsInfo is left unset when the body is
                 // missing.
                 case PointCmdType.Extends:
                    OnExtends(item, message);
                    return item;
                default:
                    return null;
            }
        }

        private static bool OnExtends(PointItem item, HiPointMessage message)
        {
            if (null != message.ExtendsInfoMsg)
            {
                item.ExtendsInfo = message.ExtendsInfoMsg.Info;
            }
            return true;
        }

        private static bool OnEraseEx(PointItem item, HiPointMessage message)
        {
            HiPointEraseEx pEx = message.EraseExMsg;
            if (null == pEx)
            {
                return false;
            }

            ZalvaLor.Touch.EraseItem erase = new ZalvaLor.Touch.EraseItem();
            item.EraseInfo = erase;

            erase.EraserWidth = Int2Double(pEx.EraseWidth);
            erase.EraserHeight = Int2Double(pEx.EraseHeight);
            // Both lists are always created, so the result has empty lists rather than null when
            // the message carries none.
            erase.Points = new System.Collections.Generic.List<Point>();
            if (pEx.Points != null)
            {
                foreach (HiPointEx p in pEx.Points)
                {
                    // Null entries are skipped, so the rebuilt list can be shorter than the one
                    // received.
                    if (null == p)
                    {
                        continue;
                    }
                    erase.Points.Add(ParserPoint(p));
                }
            }


            erase.TouchPoints = new System.Collections.Generic.List<HiTouchPoint>();
            if (pEx.TouchPoints != null)
            {
                foreach (HiPointTouch p in pEx.TouchPoints)
                {
                    if (null == p)
                    {
                        continue;
                    }
                    erase.TouchPoints.Add(ParserTouchPoint(p));
                }
            }

            return true;
        }

        private static bool OnArea(PointItem item,HiPointMessage message)
        {
            HiAreaItem areaItem = message.AreaItemMsg;
            if(null == areaItem)
            {
                return false;
            }

            ZalvaLor.Area.AreaItem area = new ZalvaLor.Area.AreaItem();
            item.Area = area;

            // Only Remove and Move are mapped. Any other value leaves area.Operate at its default.
            if(HiAreaOperate.Remove == areaItem.Operate)
            {
                area.Operate = AreaItem.AreaOperate.Remove;
            }

            if (HiAreaOperate.Move == areaItem.Operate)
            {
                area.Operate = AreaItem.AreaOperate.Move;
            }

            // Each point is optional, and a missing one keeps the AreaItem's default coordinates.
            if (null != areaItem.Point1)
            {
                area.X1 = Int2Double(areaItem.Point1.X);
                area.Y1 = Int2Double(areaItem.Point1.Y);
            }

            if (null != areaItem.Point2)
            {
                area.X2 = Int2Double(areaItem.Point2.X);
                area.Y2 = Int2Double(areaItem.Point2.Y);
            }

            if (null != areaItem.Point3)
            {
                area.X3 = Int2Double(areaItem.Point3.X);
                area.Y3 = Int2Double(areaItem.Point3.Y);
            }

            if (null != areaItem.Point4)
            {
                area.X4 = Int2Double(areaItem.Point4.X);
                area.Y4 = Int2Double(areaItem.Point4.Y);
            }

            if (null != areaItem.Point5)
            {
                area.X5 = Int2Double(areaItem.Point5.X);
                area.Y5 = Int2Double(areaItem.Point5.Y);
            }

            // Without a matrix in the message, the AreaItem keeps its default MoveMatrix.
            if (null != areaItem.Matrix)
            {
                area.MoveMatrix = new Matrix();
                area.MoveMatrix.M11 = Int2Double(areaItem.Matrix.M11);
                area.MoveMatrix.M12 = Int2Double(areaItem.Matrix.M12);
                area.MoveMatrix.M21 = Int2Double(areaItem.Matrix.M21);
                area.MoveMatrix.M22 = Int2Double(areaItem.Matrix.M22);
                area.MoveMatrix.OffsetX = Int2Double(areaItem.Matrix.OffsetX);
                area.MoveMatrix.OffsetY = Int2Double(areaItem.Matrix.OffsetY);
            }

            return true;
        }

        private static bool OnFigure(PointItem item,HiPointMessage message)
        {
            HiPointFigure figureMsg = message.FingureMsg;
            if(null == figureMsg)
            {
                return false;
            }

            ZalvaLor.FigureItem figure = new FigureItem();
            // The figure is attached to the item before the matrix check. If the matrix is missing
            // this returns false, and the caller then drops the whole item.
            item.FigureInfo = figure;
            figure.Name = figureMsg.Name;
            figure.Operate = (FigureItem.FigureOperate)figureMsg.FigureOperate;
            figure.Figure = (FigureItem.FigureType)figureMsg.FigureType;
            // PenWidth arrives unscaled, matching the direct cast in RemoteBuilder.
            figure.PenWidth = (ZalvaLor.GardeFenInkCanvas.PENWIDTH)figureMsg.PenWidth;
            if (null == figureMsg.matrix)
            {
                return false;
            }

            Matrix matrix = new Matrix();
            matrix.M11 = Int2Double( figureMsg.matrix.M11);
            matrix.M12 = Int2Double(figureMsg.matrix.M12);
            matrix.M21 = Int2Double(figureMsg.matrix.M21);
            matrix.M22 = Int2Double(figureMsg.matrix.M22);
            matrix.OffsetX = Int2Double(figureMsg.matrix.OffsetX);
            matrix.OffsetY = Int2Double(figureMsg.matrix.OffsetY);

            figure.MoveMatrix = matrix;

            return true;
        }

        private static bool OnBackGround(PointItem item,HiPointMessage message)
        {
            if(null == message.BackGroundMsg)
            {
                return false;
            }
            item.BackGround = (ZalvaLor.PathGrid.SelectedBackgroundManage)message.BackGroundMsg.BackGround;
            return true;
        }

        private static bool OnBase(PointItem item,HiPointMessage message)
        {
            HiPointBase bas = message.BaseMsg;
            if(null == bas)
            {
                return false;
            }

            // Widths come back divided by 1000, so a received 2500 becomes 2.5.
            item.DrawWidth = Int2Double(message.BaseMsg.DrawWidth);
            item.WidthRatio = Int2Double(message.BaseMsg.WidthRatio);
            item.PageIndex = bas.PageIndex;
            item.IsEraser = bas.IsErase;
            item.IsPenFront = bas.IsPenFront;
            item.SettingMode = (ZalvaLor.GardeFenInkCanvas.CurrentSettingMode)bas.SettingMode;
            // Point and touch point are optional. When absent, the item keeps its own point and
            // Tpoint.
            if (null != bas.Point)
            {
                item.point = ParserPoint(bas.Point);
            }

            HiTouchPoint touchPoint = ParserTouchPoint(bas.TouchPoint);
            if(null != touchPoint)
            {
                item.Tpoint = touchPoint;
            }
            return true;
        }

        private static Point ParserPoint(HiPointEx point)
        {
            return new Point(Int2Double(point.X), Int2Double(point.Y));
        }

        private static HiTouchPoint ParserTouchPoint(HiPointTouch data)
        {
            if (null == data)
            {
                return null;
            }

            HiTouchPoint item = new HiTouchPoint();
            if (null != data.Point)
            {
                item.Position = new Point(Int2Double(data.Point.X), Int2Double(data.Point.Y));
            }
            // Size is always set from the two size fields. Position is set only when the message
            // has a Point.
            item.Size = new Size(Int2Double(data.SizeWidth), Int2Double(data.SizeHeight));
            return item;
        }

        /// <summary>
        /// Divides by 1000, so 12345 gives 12.345. The parameter is a double, so int arguments are
        /// widened first and no integer division happens.
        /// </summary>
        private static double Int2Double(double val)
        {
            return (double)(val * 1.0 / 1000);
        }
    }
}
