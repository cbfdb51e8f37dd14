/*
 * Keeps one static record of the points in the current area selection and converts between those
 * points, area items and gray selection-path strokes. OnSelectPathStroke fills the point list from
 * a five-point stroke. IsAreaSelect and GetArea read that list to build an item tagged Remove or
 * Move, and FinishSelect empties it. CreateSelectPath turns an item back into a stroke and drops
 * coordinate pairs stored as -1. The CreateSelectPathStroke overloads build a closed rectangle
 * stroke from two corners. All state is static, so every caller shares the same selection.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ZalvaLor;

namespace ZalvaLor
{
    /// <summary>
    /// 区域选择工具类
    /// </summary>
    internal class AreaSelectUtil
    {
        /// <summary>
        /// Holds the selected points; the capacity of 5 matches the closed rectangle stroke. Only
        /// OnSelectPathStroke refills it and only FinishSelect empties it.
        /// </summary>
        private static List<System.Windows.Input.StylusPoint> areaSelectPoints = new List<System.Windows.Input.StylusPoint>(5);

        private static bool usingAreaSelect = false;

        private static bool isRemote = false;

        public static bool UsingAreaSelect
        {
            get { return usingAreaSelect; }
            set { usingAreaSelect = value; }
        }

        /// <summary>
        /// True only when the selection flag is on and the list holds exactly one or exactly five
        /// points; any other count, including an empty list, reads as no selection.
        /// </summary>
        public static bool IsAreaSelect
        {
            get
            {
                return (5 == areaSelectPoints.Count ||
                    1== areaSelectPoints.Count) && usingAreaSelect;
            }
        }

        public static bool IsRemote
        {
            get { return isRemote; }
            set { isRemote = value; }
        }

        /// <summary>
        /// Empties the points but leaves UsingAreaSelect as it is, so IsAreaSelect stays false
        /// until a new five-point stroke arrives.
        /// </summary>
        public static void FinishSelect()
        {
            areaSelectPoints.Clear();
        }

        /// <summary>
        /// Builds a new item on each call, so callers may change it without touching the stored
        /// points; returns null whenever IsAreaSelect is false.
        /// </summary>
        public static Area.AreaItem GetArea()
        {
            if (!IsAreaSelect)
            {
                return null;
            }
            else
            {
                Area.AreaItem item;
                if (1 == areaSelectPoints.Count)
                {
                    item = new Area.AreaItem();
                    item.Operate = Area.AreaItem.AreaOperate.Remove;

                    item.X1 = areaSelectPoints[0].X;
                    item.Y1 = areaSelectPoints[0].Y;
                    // -1 marks an unused corner; AppendStylusPoint skips any pair equal to (-1,
                    // -1), so CreateSelectPath on this item yields a one-point stroke.
                    item.X2 = -1;
                    item.Y2 = -1;
                    item.X3 = -1;
                    item.Y3 = -1;
                    item.X4 = -1;
                    item.Y4 = -1;
                    item.X5 = -1;
                    item.Y5 = -1;
                    return item;
                }
                else if (5 == areaSelectPoints.Count)
                {
                    item = new Area.AreaItem();
                    // Both branches tag the item as Remove; the matrix overload of GetArea
                    // replaces this with Move.
                    item.Operate = Area.AreaItem.AreaOperate.Remove;

                    item.X1 = areaSelectPoints[0].X;
                    item.Y1 = areaSelectPoints[0].Y;
                    item.X2 = areaSelectPoints[1].X;
                    item.Y2 = areaSelectPoints[1].Y;
                    item.X3 = areaSelectPoints[2].X;
                    item.Y3 = areaSelectPoints[2].Y;
                    item.X4 = areaSelectPoints[3].X;
                    item.Y4 = areaSelectPoints[3].Y;
                    item.X5 = areaSelectPoints[4].X;
                    item.Y5 = areaSelectPoints[4].Y;
                    return item;
                }
                else return null;
            }
        }

        /// <summary>
        /// Builds the same item as GetArea and turns it into a Move that carries the given matrix;
        /// returns null when there is no selection.
        /// </summary>
        public static Area.AreaItem GetArea(Matrix matrix)
        {
            Area.AreaItem item = GetArea();
            if (null == item)
            {
                return null;
            }
            item.Operate = Area.AreaItem.AreaOperate.Move;
            item.MoveMatrix = matrix;
            return item;
        }

        /// <summary>
        /// Adds the five coordinate pairs in order and skips (-1, -1) pairs, so a five-point item
        /// gives a five-point stroke and a single-point item gives a one-point stroke.
        /// </summary>
        public static SelectPathStroke CreateSelectPath(Area.AreaItem item)
        {
            System.Windows.Input.StylusPointCollection sp = new System.Windows.Input.StylusPointCollection();
            AppendStylusPoint(sp, item.X1, item.Y1);
            AppendStylusPoint(sp, item.X2, item.Y2);
            AppendStylusPoint(sp, item.X3, item.Y3);
            AppendStylusPoint(sp, item.X4, item.Y4);
            AppendStylusPoint(sp, item.X5, item.Y5);
            // The stroke is gray and 15 wide; Height keeps its default here, whereas the
            // CreateSelectPathStroke overloads also set it to 15.
            return new SelectPathStroke(sp) { DrawingAttributes = { Width = 15, Color = Colors.Gray } };
        }

        /// <summary>
        /// Copies the stroke's points into the shared selection only when the stroke and its points
        /// exist, the mode is SELECT and there are exactly five points; otherwise the earlier
        /// selection stays as it was.
        /// </summary>
        public static void OnSelectPathStroke(SelectPathStroke selectPath, GardeFenInkCanvas.CurrentSettingMode mode)
        {
            if (null == selectPath)
            {
                return;
            }
            if (!(mode == GardeFenInkCanvas.CurrentSettingMode.SELECT))
            {
                return;
            }
            if (null == selectPath.StylusPoints)
            {
                return;
            }
            if (!(selectPath.StylusPoints.Count == 5))
            {
                return;
            }
            // Clearing first makes a new stroke replace the old selection instead of appending to
            // it.
            areaSelectPoints.Clear();
            foreach (var item in selectPath.StylusPoints)
            {
                areaSelectPoints.Add(item);
            }
        }

        /// <summary>
        /// Same as the overload above, but it checks the operation mode instead of the setting
        /// mode.
        /// </summary>
        public static void OnSelectPathStroke(SelectPathStroke selectPath, GardeFenInkCanvas.CurrentOperationMode mode)
        {
            if (null == selectPath)
            {
                return;
            }
            if (!(mode == GardeFenInkCanvas.CurrentOperationMode.SELECT))
            {
                return;
            }
            if (null == selectPath.StylusPoints)
            {
                return;
            }
            if (!(selectPath.StylusPoints.Count == 5))
            {
                return;
            }
            areaSelectPoints.Clear();
            foreach (var item in selectPath.StylusPoints)
            {
                areaSelectPoints.Add(item);
            }
        }

        /// <summary>
        /// Skips a pair only when both values are -1; a pair such as (-1, 7) is still added.
        /// </summary>
        private static void AppendStylusPoint(System.Windows.Input.StylusPointCollection sp, double x, double y)
        {
            if (-1 == x && -1 == y)
            {
                return;
            }
            sp.Add(new System.Windows.Input.StylusPoint(x, y));
        }

        /// <summary>
        /// Builds a closed rectangle from two opposite corners. For (10, 20) and (50, 80) the
        /// points are (10,20), (10,80), (50,80), (50,20) and back to (10,20). That gives the five
        /// points OnSelectPathStroke requires.
        /// </summary>
        public static SelectPathStroke CreateSelectPathStroke(double pointX, double pointY, double positionX, double positionY)
        {
            System.Windows.Input.StylusPointCollection sp = new System.Windows.Input.StylusPointCollection();
            sp.Add(new System.Windows.Input.StylusPoint(pointX, pointY));
            sp.Add(new System.Windows.Input.StylusPoint(pointX, positionY));
            sp.Add(new System.Windows.Input.StylusPoint(positionX, positionY));
            sp.Add(new System.Windows.Input.StylusPoint(positionX, pointY));
            sp.Add(new System.Windows.Input.StylusPoint(pointX, pointY));

            return new SelectPathStroke(sp) { DrawingAttributes = { Width = 15, Height = 15, Color = Colors.Gray } };
        }

        /// <summary>
        /// Point-based form of the overload above, producing the same five-point closed rectangle.
        /// </summary>
        public static SelectPathStroke CreateSelectPathStroke(System.Windows.Point point, System.Windows.Point position)
        {
            System.Windows.Input.StylusPointCollection sp = new System.Windows.Input.StylusPointCollection();
            sp.Add(new System.Windows.Input.StylusPoint(point.X, point.Y));
            sp.Add(new System.Windows.Input.StylusPoint(point.X, position.Y));
            sp.Add(new System.Windows.Input.StylusPoint(position.X, position.Y));
            sp.Add(new System.Windows.Input.StylusPoint(position.X, point.Y));
            sp.Add(new System.Windows.Input.StylusPoint(point.X, point.Y));

            return new SelectPathStroke(sp) { DrawingAttributes = { Width = 15, Height = 15, Color = Colors.Gray } };
        }
    }
}
