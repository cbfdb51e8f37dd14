/*
 * Turns ink input into a filled outline of varying width. MyStroke keeps one contact size per
 * stylus point in tpSizeList. Segment by segment, calculateFilledPoints places two offset points
 * beside each point, inserting one side at the front of FilledPoints and appending the other, so
 * the list runs down one edge and back up the other. The Form methods trace that list into the
 * shared PathGeometry pg, with or without tip points. DrawCore extends the outline by the newest
 * segment on each call, getPathGeometry rebuilds it from all points, and getPathGeometryEraser
 * adjusts an outline already held in FilledPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Controls;

namespace ZalvaLor
{
    /// <summary>
    /// Contact size for one stylus point, 3 by 3 by default. Outline code uses a tenth of each
    /// value as the offset from the centre line, so a width of 30 moves outline points 3 units in
    /// X. A lone dot uses a ninth of each value as its radius.
    /// </summary>
    public class TouchPonitSize
    {
        public double Width;
        public double Height;
        public TouchPonitSize(double width,double height)
        {
            this.Width = width;
            this.Height = height;
        }
        public TouchPonitSize()
        {
            this.Width = 3;
            this.Height = 3;
        }
    }
    /// <summary>
    /// A tpSizeList with one size per stylus point gives the full outline. A single-size stroke or
    /// one with no sizes falls back to a small shape or the centre line.
    /// </summary>
    public class MyStroke : Stroke
    {
        /// <summary>
        /// Both axes must differ by less than this for IsSamePoints to match, so points 0.4 apart
        /// match and points 0.5 apart do not.
        /// </summary>
        public const double FILTER_POINT_DIS = 0.5;//Stroke点距过滤距离
        /// <summary>
        /// Scales the clamped start tip vector; at 0.0 the start tip point lands exactly on the
        /// first stylus point.
        /// </summary>
        public const double PENPOINTLEVELSTART = 0.0;//起始笔峰偏移
        /// <summary>
        /// Scales the end tip vector: a clamped step of (5, 2) puts the end tip 2.5 and 1 units
        /// past the last point.
        /// </summary>
        public const double PENPOINTLEVELEND = 0.5;//终止笔峰偏移
        /// <summary>
        /// Caps the larger axis of a tip vector and keeps its ratio, so a step of (10, 4) becomes
        /// (5, 2).
        /// </summary>
        public const double MAXPENPEAKLENGTH = 5;// 最大笔锋的长度
        /// <summary>
        /// Kept in step with StylusPoints, index for index; RemoveSamePointFromBegin removes
        /// entries from both lists together.
        /// </summary>
        public List<TouchPonitSize> tpSizeList;
        public double nowScal = 1;
        /// <summary>
        /// Built on the first DrawCore call from the drawing attributes and then reused for every
        /// later call.
        /// </summary>
        private Pen pen = null;
        /// <summary>
        /// Shared result geometry. The Form methods clear and refill this same instance, DrawCore's
        /// size-less branch replaces it with a new one, and GetPathFigureForOnePoint adds a figure
        /// to it.
        /// </summary>
        public PathGeometry pg = new PathGeometry();
        private PathFigure pf = null;
        public string strokeNum = String.Empty;
        /// <summary>
        /// Outline points. Offsets for one side are inserted at index 0 and offsets for the other
        /// side are appended, with tip points between and after them. Before any tips are added,
        /// index n-1-k holds point k's front-side offset for n points.
        /// </summary>
        public List<Point> FilledPoints = new List<Point>();//存储笔锋
        /// <summary>
        /// Set by the list constructor; DrawCore draws the single-point dot only when this is true.
        /// </summary>
        public bool TouchUpFlag = false;
        /// <summary>
        /// Together with isSoftWriteMode, selects the start tip in calculateFilledPoints and the
        /// tipped path in DrawCore.
        /// </summary>
        public bool newStroke = true;
        /// <summary>
        /// Read cursor shared by both Form methods; each resets it to 0 before walking
        /// FilledPoints.
        /// </summary>
        private int currIdx = 0;
        public int ZIndex = 0;
        public int RowIndex = 0;
        public int ColIndex = 0;
        /// <summary>
        /// Gets one entry per corner check in calculateFilledPoints, true where the segment
        /// direction changed.
        /// </summary>
        public List<bool> directionList = new List<bool>();
        /// <summary>
        /// Set by getPathGeometry and cleared by FormPathNoPenPeak after it adds the extra segment
        /// for an even point count.
        /// </summary>
        private bool isAfterUp = false;
        //SoftWrite模式下书写笔迹带笔锋
        public bool isSoftWriteMode = true;
        /// <summary>
        /// When true, getPathGeometry hands off to getPathGeometryEraser instead of rebuilding
        /// FilledPoints.
        /// </summary>
        public bool fromEraser = false;

        /// <summary>
        /// These pick the branch in getPathGeometryEraser. eraserHead re-centres the outline's end
        /// pair on the last stylus point, and eraserEnd re-centres the middle pair on the first
        /// stylus point. With neither set, tip points are added at both ends.
        /// </summary>
        public bool eraserHead= false;
        public bool eraserEnd = false;

        /// <summary>
        /// Maps a run of len stylus points starting at start to FilledPoints indices, leaving -1
        /// for a side with no entry. With count 10: start 0 and len 4 give lstart 6; start 6 and
        /// len 4 reach the end and give rstart 17; start 3 and len 4 give lstart 3 and rstart 13.
        /// Since index count-1-k holds point k's front-side offset, lstart is that entry for the
        /// run's last point.
        /// </summary>
        public void FindEraserFilledPointsIndex(int start, int len, out int lstart, out int rstart)
        {
            lstart = rstart = -1;
            int count = StylusPoints.Count;
            if (start == 0)
            {
                lstart = count - len;
            }
            else if (start + len == count)
            {
                rstart = count * 2 - len + 1;
            }
            else
            {
                lstart = count - start - len;
                rstart = count + start;
            }
        }

        /// <summary>
        /// Static, so one switch covers every MyStroke; when it is set, both geometry builders
        /// first trim repeated points at the start.
        /// </summary>
        private static bool addPointInDown = false;
        public static bool IsAddPointInDown
        {
            get { return addPointInDown; }
            set { addPointInDown = value; }
        }
        /// <summary>
        /// Adjusts the outline already in FilledPoints, keeping its existing offsets, and then
        /// traces it with tips. It relies on FilledPoints still holding an earlier outline and on
        /// there being at least two stylus points.
        /// </summary>
        public PathGeometry getPathGeometryEraser()
        {
            if (IsAddPointInDown)
            {
                RemoveSamePointFromBegin();
            }

            int count = StylusPoints.Count;

            // The first and last entries move as a pair so that their midpoint lands on the last
            // stylus point, keeping their spacing. Entries (10,0) and (0,10) have midpoint (5,5);
            // with the point at (8,9) they shift by (3,4) to (13,4) and (3,14).
            if (eraserHead)
            {
                Point topLeft = FilledPoints[0];
                Point bottomRight = FilledPoints.Last();
                Point center = new Point(topLeft.X + (bottomRight.X - topLeft.X) / 2, topLeft.Y + (bottomRight.Y - topLeft.Y) / 2);
                Point currentPoint = StylusPoints.Last().ToPoint();
                double offsetX = currentPoint.X - center.X;
                double offsetY = currentPoint.Y - center.Y;

                Point newTL = new Point(topLeft.X + offsetX, topLeft.Y + offsetY);
                Point newBR = new Point(bottomRight.X + offsetX, bottomRight.Y + offsetY);
                // List removal is by value and takes the first equal entry; the moved points go
                // back at the front and the end.
                FilledPoints.Remove(topLeft);
                FilledPoints.Remove(bottomRight);
                FilledPoints.Insert(0, newTL);
                FilledPoints.Add(newBR);
                StylusPoint sp1 = StylusPoints[count - 2];
                StylusPoint sp2 = StylusPoints.Last();
                // Adds a point a tiny step past the last stylus point along the last segment; a
                // step of (10,0) puts it 0.005 beyond.
                FilledPoints.Add(new Point(sp2.X + 0.0005 * (sp2.X - sp1.X), sp2.Y + 0.0005 * (sp2.Y - sp1.Y)));
                LogHelper.Info("添加终点笔锋效果");
            }
            else if(eraserEnd)
            {
                // Here the pair at count-1 and count+1, around the middle of the list, is
                // re-centred on the first stylus point in the same way.
                Point topLeft = FilledPoints[count - 1];
                Point bottomRight = FilledPoints[count + 1];
                Point center = new Point(topLeft.X + (bottomRight.X - topLeft.X) / 2, topLeft.Y + (bottomRight.Y - topLeft.Y) / 2);               
                Point currentPoint = StylusPoints[0].ToPoint();                
                double offsetX = currentPoint.X - center.X;
                double offsetY = currentPoint.Y - center.Y;
                Point newTL = new Point(topLeft.X + offsetX, topLeft.Y + offsetY);
                Point newBR = new Point(bottomRight.X + offsetX, bottomRight.Y + offsetY);
                // After both removals and both inserts, the pair is back at count-1 and count+1
                // with the former middle entry between them. The insert at count then puts the new
                // point right after the first of the pair.
                FilledPoints.Remove(topLeft);
                FilledPoints.Remove(bottomRight);
                FilledPoints.Insert(count - 1, newTL);
                FilledPoints.Insert(count + 1, newBR);
                StylusPoint sp1 = StylusPoints[0];
                StylusPoint sp2 = StylusPoints[1];
                // This point sits a tiny step before the first stylus point, against the direction
                // of the first segment.
                FilledPoints.Insert(count , new Point(sp1.X + 0.0005 * (sp1.X - sp2.X), sp1.Y + 0.0005 * (sp1.Y - sp2.Y)));
                LogHelper.Info("添加起点笔锋效果");
            }
            else
            {
                // With neither flag set, a point just before the first stylus point goes in at
                // index count, and a point just past the last is appended.
                StylusPoint sp1 = StylusPoints[0];
                StylusPoint sp2 = StylusPoints[1];
                FilledPoints.Insert(count,new Point(sp1.X + 0.0005 * (sp1.X - sp2.X), sp1.Y + 0.0005 * (sp1.Y - sp2.Y)));


                sp1 = StylusPoints[count - 2];
                sp2 = StylusPoints.Last();
                FilledPoints.Add(new Point(sp2.X + 0.0005 * (sp2.X - sp1.X), sp2.Y + 0.0005 * (sp2.Y - sp1.Y)));
                LogHelper.Info("添加两边笔锋效果");
            }

            LogHelper.Info("FilledPoints.count = " + FilledPoints.Count);
            LogHelper.Info("tpSizeList.count = " + tpSizeList.Count);
            LogHelper.Info("styluspoints.count = " + StylusPoints.Count);
            return FormPathWithPenPeak(FilledPoints);            
        }

        /// <summary>
        /// Leaves tpSizeList null, so both getPathGeometry and DrawCore use the plain centre line.
        /// </summary>
        public MyStroke(StylusPointCollection pts) : base(pts)
        {
            StylusPoints = pts;
        }
        /// <summary>
        /// A single size: in soft mode getPathGeometry gives a small closed shape at the first
        /// point, otherwise the centre line, and calculateFilledPoints returns -2.
        /// </summary>
        public MyStroke(StylusPointCollection pts, TouchPonitSize TPSize) : base(pts)
        {
            StylusPoints = pts;
            tpSizeList = new List<TouchPonitSize>();
            tpSizeList.Add(TPSize);
        }
        /// <summary>
        /// The size list is kept by reference, so trimming in RemoveSamePointFromBegin also changes
        /// the caller's list.
        /// </summary>
        public MyStroke(StylusPointCollection pts, List<TouchPonitSize> TPSizeList)
            : base(pts)
        {            
            TouchUpFlag = true;
            StylusPoints = pts;
            tpSizeList = TPSizeList;
        }

        /// <summary>
        /// Rebuilds FilledPoints from scratch over every stylus point and returns the traced
        /// geometry. Returns null when more than one size is given but the size and point counts
        /// differ.
        /// </summary>
        public PathGeometry getPathGeometry()
        {
            //如果是从Eraser转换过来的 调用getPathGeometryEraser生成样式
            if (fromEraser)
            {
                return getPathGeometryEraser();
            }
            isAfterUp = true;
            FilledPoints.Clear();
            if (tpSizeList != null && tpSizeList.Count > 0)
            {
                if (IsAddPointInDown)
                {
                    RemoveSamePointFromBegin();
                }


                Point prePoint = new Point();
                Point prePoint1 = new Point();
                if (tpSizeList.Count > 1)//当tpSizeList大于1时，所有的宽度都有值，正常绘制
                {
                    if (tpSizeList.Count != StylusPoints.Count)
                        return null;
                    // Only the first segment gets insertFirstPointFlag, which adds the start
                    // offsets and the start tip.
                    bool newStrokeTmp = true;
                    Point currentPoint = (Point)StylusPoints[0];
                    for (int i = 1; i < tpSizeList.Count; i++)
                    {
                        // The local names swap roles here. prePoint holds point i and is passed as
                        // the segment end, and currentPoint holds point i-1 and is passed as the
                        // segment start.
                        prePoint = (Point)StylusPoints[i];
                        currentPoint = (Point)StylusPoints[i - 1];
                        if (i >= 2)
                        {
                            // Before i reaches 2, prePoint1 stays (0,0). calculateFilledPoints
                            // reads it only once three sizes and four outline points exist, which
                            // never holds on the first call.
                            prePoint1 = (Point)StylusPoints[i - 2];
                        }
                        int direction = calculateFilledPoints(tpSizeList[i], tpSizeList[i - 1], prePoint, currentPoint, prePoint1, ref FilledPoints, newStrokeTmp);
                        newStrokeTmp = false;
                    }
                    if (isSoftWriteMode)
                    {
                        // The end tip runs from the last point along the last step, clamped by
                        // MAXPENPEAKLENGTH. From (90,96) to (100,100) the step (10,4) becomes
                        // (5,2), and the tip is added at (102.5,101).
                        int count = StylusPoints.Count;
                        double dx = Math.Abs(StylusPoints[count - 1].X - StylusPoints[count - 2].X);
                        double dy = Math.Abs(StylusPoints[count - 1].Y - StylusPoints[count - 2].Y);
                        // With no vertical change, dx is capped directly, so the ratio step below
                        // is skipped for it.
                        if (dy == 0 && dx > MAXPENPEAKLENGTH)
                        {
                            dx = MAXPENPEAKLENGTH;
                        }
                        if (dx > MAXPENPEAKLENGTH || dy > MAXPENPEAKLENGTH)
                        {
                            // Scaling keeps the step's direction: the longer axis becomes the cap
                            // and the other axis shrinks by the same factor.
                            double scal = dx / dy;
                            if (scal >= 1)
                            {
                                dx = MAXPENPEAKLENGTH;
                                dy = dx / scal;
                            }
                            else
                            {
                                dy = MAXPENPEAKLENGTH;
                                dx = dy * scal;                                
                            }
                        }
                        // dx and dy were taken as absolute values, and the signs are restored here
                        // from the last step's direction.
                        if (StylusPoints[count - 1].X < StylusPoints[count - 2].X)
                        {
                            dx *= -1;
                        }
                        if (StylusPoints[count - 1].Y < StylusPoints[count - 2].Y)
                        {
                            dy *= -1;
                        }
                        FilledPoints.Add(new Point(StylusPoints[count - 1].X + PENPOINTLEVELEND * dx, StylusPoints[count - 1].Y + PENPOINTLEVELEND * dy));                        
                    }
                    else
                    {
                        // Without tips, the outline ends on the last stylus point itself.
                        int count = StylusPoints.Count;
                        FilledPoints.Add(new Point(StylusPoints[count - 1].X,StylusPoints[count - 1].Y));
                    }                    
                    if (isSoftWriteMode)
                    {
                        return FormPathWithPenPeak(FilledPoints);                        
                    }
                    return FormPathNoPenPeak(FilledPoints);
                } 
                // A single size in soft mode: a small closed shape of three quadratic curves
                // around the first point, at fixed offsets, replaces the outline.
                if (isSoftWriteMode)
                {
                    PathFigure pf = new PathFigure();
                    var currentPoint = (Point)StylusPoints[0];
                    var p1 = new Point(StylusPoints[0].X - 3, StylusPoints[0].Y - 3);
                    var p2 = new Point(StylusPoints[0].X + 3, StylusPoints[0].Y + 3);
                    var p3 = new Point(StylusPoints[0].X + 4, StylusPoints[0].Y - 2);
                    pf.StartPoint = p1;
                    pf.Segments.Add(new QuadraticBezierSegment(p3, p2, true));
                    pf.Segments.Add(new QuadraticBezierSegment(currentPoint, p1, true));
                    pf.Segments.Add(new QuadraticBezierSegment(p3, p2, true));
                    pg.Figures.Clear();
                    pg.FillRule = FillRule.Nonzero;
                    pg.Figures.Add(pf);
                    return pg;
                }              
            }           
            // Reached with no sizes, or with one size outside soft mode.
            return GetPathFigureForOnePoint();     
        }

        /// <summary>
        /// Traces the centre line, not an outline. Each quadratic curve uses the previous point as
        /// control and ends at the midpoint to the next, and a final line reaches the last point.
        /// For (0,0), (10,0), (20,10) the curves end at (0,0), (5,0) and (15,5), then the line goes
        /// to (20,10).
        /// </summary>
        private PathGeometry GetPathFigureForOnePoint()
        {
            PathFigure pf = new PathFigure();
            StylusPointCollection pts = StylusPoints;
            int count = pts.Count;
            pf.StartPoint = (Point)pts[0];
            pf.Segments.Add(new QuadraticBezierSegment((Point)pts[0], (Point)pts[0], true));
            for (int i = 1; i < pts.Count; i++)
            {
                pf.Segments.Add(new QuadraticBezierSegment((Point)pts[i - 1], GetPoint(pts[i - 1], pts[i]), true));
            }
            pf.Segments.Add(new LineSegment((Point)pts[count - 1], true));
            pg.Figures.Add(pf);
            return pg;
        }
        /// <summary>
        /// Drops repeated points at the start of the stroke from StylusPoints and tpSizeList
        /// together, keeping point 0. It does nothing unless both lists have the same length and at
        /// least two points. With (10,10), (10.2,10.1), (10.3,10), (20,20), points 1 and 2 each
        /// match their predecessor, so both go and (10,10), (20,20) remain.
        /// </summary>
        private void RemoveSamePointFromBegin()
        {
            if (tpSizeList == null || null == StylusPoints)
                return;

            if (StylusPoints.Count != tpSizeList.Count)
            {
                return;
            }

            if (StylusPoints.Count < 2)
                return;

            int count = StylusPoints.Count;
            // Only the first three points are examined, so this loop marks at most two for
            // removal.
            if (count > 3)
                count = 3;
            int indexForRemove = 0;
            // Stops at the first pair that differs, so the marked points form an unbroken run from
            // point 0.
            for (int i = 1; i < count; ++i)
            {
                if (IsSamePoints(StylusPoints[i], StylusPoints[i - 1]))
                {
                    indexForRemove = i;
                }
                else
                {
                    break;
                }
            }
            if (indexForRemove <= 0)
                return;
            // Removes from the highest index down so lower indices stay valid, in both lists at
            // once to keep them aligned.
            for (int i = indexForRemove; i > 0; --i)
            {
                StylusPoints.RemoveAt(i);
                tpSizeList.RemoveAt(i);
            }
            // One more check on the new points 1 and 2 removes point 2 if they match.
            if (StylusPoints.Count > 2)
            {
                if (IsSamePoints(StylusPoints[1], StylusPoints[2]))
                {
                    StylusPoints.RemoveAt(2);
                    tpSizeList.RemoveAt(2);
                }

            }
        }

        /// <summary>
        /// 判断是否是自己的子Stroke，当是子Stroke时返回截取后半段的idx(0和1点相同时idx=0)；
        /// 当不是子Stroke时返回-1;
        /// </summary>
        /// <param name="stroke"></param>
        /// <returns></returns>
        public int IsChildStroke(Stroke stroke)
        {
            // Matching starts from the other stroke's second point and uses exact StylusPoint
            // equality. With own points A, B, C, D and another stroke X, C, D, C is found at 2 and
            // D follows it, so 1 is returned.
            int count = stroke.StylusPoints.Count;
            if (count < 2)
                return -1;
            StylusPoint sp1 = stroke.StylusPoints[1];
            // IndexOf returns the first match, so a repeated point yields its earliest position.
            int idx = StylusPoints.IndexOf(sp1);
            if (idx < 0)
                return -1;
            if (2 == count)
                return idx - 1;
            StylusPoint sp2 = stroke.StylusPoints[2];
            if (StylusPoints[idx + 1] == sp2)
                return idx - 1;
            // A three-point stroke whose next point does not match still counts when its first
            // point equals this stroke's first point, giving 0.
            if (count == 3)
            {
                if (StylusPoints[0] == stroke.StylusPoints[0])
                    return 0;
            }
            return -1;
        }

        /// <summary>
        /// Points are the same when both axes differ by less than FILTER_POINT_DIS: (0,0) and
        /// (0.3,0.49) match, (0,0) and (0.5,0) do not.
        /// </summary>
        public static bool IsSamePoints(Point point0, Point point1)
        {
            return (Math.Abs(point0.X - point1.X) < FILTER_POINT_DIS)
                && (Math.Abs(point0.Y - point1.Y) < FILTER_POINT_DIS);
        }

        /// <summary>
        /// StylusPoint overload with the same test, used when trimming repeated start points.
        /// </summary>
        public static bool IsSamePoints(StylusPoint point0, StylusPoint point1)
        {
            return (Math.Abs(point0.X - point1.X) < FILTER_POINT_DIS)
                && (Math.Abs(point0.Y - point1.Y) < FILTER_POINT_DIS);
        }

        /// <summary>
        /// Traces FilledPoints as one filled figure into pg. The first half uses midpoint-ended
        /// quadratic curves, straight lines cross the middle, and the second half uses curves
        /// again. Every caller in this class passes FilledPoints itself, which the method also pads
        /// directly.
        /// </summary>
        private PathGeometry FormPathWithPenPeak(List<Point> filledPoints)
        {
            bool append = false;
            // An odd count gets a padding point 5% of the last step past the last stylus point, so
            // the halving lands one entry later. With 5 entries the count becomes 6 and the split
            // index 2 becomes 3. No segment reaches the padding point, and it is removed before
            // returning.
            if (filledPoints.Count % 2 != 0 && StylusPoints.Count >= 2)
            {
                var prePoint = StylusPoints[StylusPoints.Count - 2].ToPoint();
                var lastPoint = StylusPoints[StylusPoints.Count - 1].ToPoint();
                FilledPoints.Add(new Point(lastPoint.X + 0.05 * (lastPoint.X - prePoint.X), lastPoint.Y + 0.05 * (lastPoint.Y - prePoint.Y)));
                append = true;
            }
            currIdx = 0;
            // An empty list yields null.
            if (currIdx >= filledPoints.Count())
            {
                return null;
            }
            PathFigure pf = new PathFigure();
            int number = filledPoints.Count();
            var p = filledPoints[currIdx];
            currIdx++;
            pf.StartPoint = p;
            var preP = p;
            var curP = p;
            // For 8 unpadded entries, curves run through indices 1 to 3, and straight lines go to
            // index 3 and to the midpoint of 3 and 4. Curves then run through 5 and 6, and the
            // closing steps below reach 7 and return to 0.
            while (currIdx < number / 2) //处理上半部分
            {
                curP = FilledPoints[currIdx];
                currIdx++;
                pf.Segments.Add(new QuadraticBezierSegment(preP, new Point((preP.X + curP.X) / 2, (preP.Y + curP.Y) / 2), true));
                preP = curP;
            }
            pf.Segments.Add(new LineSegment(curP, true));
            curP = FilledPoints[currIdx];
            currIdx++;
            pf.Segments.Add(new LineSegment(new Point((preP.X + curP.X) / 2, (preP.Y + curP.Y) / 2), true));
            preP = curP;

            while (currIdx < number - 1) //处理下半部分
            {
                curP = FilledPoints[currIdx];
                currIdx++;
                pf.Segments.Add(new QuadraticBezierSegment(preP, new Point((preP.X + curP.X) / 2, (preP.Y + curP.Y) / 2), true));
                preP = curP;
            }
            // A curve whose control and end are both the last point visited reaches that point
            // exactly.
            pf.Segments.Add(new QuadraticBezierSegment(preP, preP, true));

            // Without padding, the figure goes by lines to the last entry and back to the first,
            // then curves toward entry 1 to meet the opening segment; with padding these steps are
            // skipped.
            if (!append)
            {
                pf.Segments.Add(new LineSegment(filledPoints.Last(), true));
                pf.Segments.Add(new LineSegment(p, true));
                pf.Segments.Add(new QuadraticBezierSegment(p, new Point((p.X + filledPoints[1].X) / 2, (p.Y + filledPoints[1].Y) / 2), true));
            }

            pg.Figures.Clear();
            pg.FillRule = FillRule.Nonzero;
            pg.Figures.Add(pf);

            if (append)
            {
                filledPoints.Remove(filledPoints.Last());
            }
            return pg;
        }

        /// <summary>
        /// Traces FilledPoints without tips. Each kept entry is reached by a curve that uses the
        /// previous kept entry as control and ends at their midpoint.
        /// </summary>
        private PathGeometry FormPathNoPenPeak(List<Point> filledPoints)
        {
            currIdx = 0;
            if (currIdx >= filledPoints.Count())
            {
                return null;
            }
            PathFigure pf = new PathFigure();
            int number = filledPoints.Count();
            var p = filledPoints[currIdx];
            currIdx++;
            pf.StartPoint = p;
            var prePoint = p;

            while (currIdx < number)
            {
                Point filled = FilledPoints[currIdx];
                currIdx++;
                var dx = Math.Abs(filled.X - prePoint.X);
                var dy = Math.Abs(filled.Y - prePoint.Y);
                // An entry within 3 units of the last kept one on both axes is passed over, and
                // the next entry is compared against that same kept one. From (0,0), (2,1) is
                // skipped and (5,0) is kept.
                if (dx < 3 && dy < 3)
                {
                    // 重复的点不处理
                    continue;
                }
                pf.Segments.Add(new QuadraticBezierSegment(prePoint, new Point((prePoint.X + filled.X) / 2, (prePoint.Y + filled.Y) / 2), true));
                prePoint = filled;
            }

            // For an even count on the first trace after getPathGeometry, one extra curve reaches
            // the last kept entry. Clearing the flag makes this happen once per rebuild.
            if (isAfterUp && number % 2 == 0)
            {
                pf.Segments.Add(new QuadraticBezierSegment(prePoint, prePoint, true));
                isAfterUp = false;
            }
            // The closing curve uses the list's last entry as control and ends on the first entry.
            pf.Segments.Add(new QuadraticBezierSegment(FilledPoints.Last(), p, true));

            pg.Figures.Clear();
            pg.FillRule = FillRule.Nonzero;
            pg.Figures.Add(pf);

            return pg;
        }

        /// <summary>
        /// Nine-cell code for the step from prePoint to lastPoint, with a dead zone of 1 on each
        /// axis. A step of (5,-3) gives 1 and a step of (0.5,0.5) gives -1.
        /// </summary>
        private int GetDirectionTest(Point prePoint, Point lastPoint)
        {
            //1   2   3
            //0   4   5
            //7   6   8
            if (lastPoint.X - prePoint.X > 1)
            {
                if (lastPoint.Y - prePoint.Y > 1)
                {
                    return 3;
                }
                else if (lastPoint.Y - prePoint.Y < -1)
                {
                    return 1;
                }
                return 2;
            }
            else if (lastPoint.X - prePoint.X < -1)
            {
                if (lastPoint.Y - prePoint.Y > 1)
                {
                    return 5;
                }
                else if (lastPoint.Y - prePoint.Y < -1)
                {
                    return 7;
                }
                return 6;
            }
            else
            {
                if (lastPoint.Y - prePoint.Y > 1)
                {
                    return 4;
                }
                else if (lastPoint.Y - prePoint.Y < -1)
                {
                    return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// Quadrant code of the first argument relative to the second; a tie on X counts as not
        /// greater, so it falls to 3 or 4. First (10,10) and second (5,5) give 1, and the swapped
        /// arguments give 4. calculateFilledPoints passes the segment start first.
        /// </summary>
        private int GetDirection(Point lastPoint, Point prePoint)
        {
            if (lastPoint.X > prePoint.X)
            {
                if (lastPoint.Y > prePoint.Y)
                {
                    return 1;
                }
                return 2;
            }
            else
            {
                if (lastPoint.Y > prePoint.Y)
                {
                    return 3;
                }
                return 4;
            }
        }

        /// <summary>
        /// Adds one segment to the outline: the two offset points for its end point go to the front
        /// and back of filledPoints. Before that come an optional corner fix at the segment start
        /// and, for the first segment, the start offsets and tip. Returns the segment's
        /// GetDirection code, or -2 without adding anything when only one size exists.
        /// </summary>
        private int calculateFilledPoints(TouchPonitSize curTPSize, TouchPonitSize lastTPSize, Point currPoint, Point prePoint, Point prePoint1, ref List<Point> filledPoints, bool insertFirstPointFlag = false)
        {
            if (tpSizeList.Count == 1)
                return -2;
            int cnt = tpSizeList.Count;
            int num = filledPoints.Count;
            // The corner fix uses the previous point's size, and the new offsets use the current
            // point's size.
            double width = lastTPSize.Width / 10;
            double height = lastTPSize.Height / 10;
            // Needs three sizes and four outline points, so an outline entry for prePoint exists
            // at each end.
            if (cnt >= 3 && num >= 4)
            {
                int dir1 = GetDirection(prePoint1, prePoint);
                int dir2 = GetDirection(prePoint, currPoint);
                // On a change of direction, the front and back entries for prePoint become
                // averages of its offsets under both directions. With width and height 1 at (0,0),
                // direction 1 gives (1,-1) and direction 2 gives (-1,-1), so the front entry
                // becomes (0,-1) and the back one (0,1).
                if (dir1 != dir2)
                {
                    directionList.Add(true);
                    filledPoints.RemoveAt(0);
                    filledPoints.RemoveAt(filledPoints.Count - 1); //记录结束点

                    Point p1, p2, p3, p4;
                    p1 = new Point();
                    p2 = new Point();
                    GetFilledPoint(dir1, prePoint, ref p1, ref p2, width, height);
                    p3 = new Point();
                    p4 = new Point();
                    GetFilledPoint(dir2, prePoint, ref p3, ref p4, width, height);
                    var startPoint = new Point((p1.X + p3.X) / 2.0, (p1.Y + p3.Y) / 2.0);
                    var endPoint = new Point((p2.X + p4.X) / 2.0, (p2.Y + p4.Y) / 2.0);
                    filledPoints.Insert(0, startPoint);
                    filledPoints.Add(endPoint);
                }
                else
                {
                    directionList.Add(false);
                }
            }

            width = curTPSize.Width / 10;
            height = curTPSize.Height / 10;
            int direction = GetDirection(prePoint, currPoint);
            var p5 = new Point();
            var p6 = new Point();
            GetFilledPoint(direction, currPoint, ref p5, ref p6, width, height);
            // First segment only: StylusPoints.Count of 2 while drawing, or the flag during a full
            // rebuild.
            if (StylusPoints.Count == 2 || insertFirstPointFlag)
            {
                if (newStroke && isSoftWriteMode)
                {
                    // The start tip uses the first step reversed and clamped like the end tip, but
                    // PENPOINTLEVELSTART of 0 places it on the first point. It is appended before
                    // the start offsets, so it ends up between the two sides.
                    double dx = Math.Abs(StylusPoints[0].X - StylusPoints[1].X);
                    double dy = Math.Abs(StylusPoints[0].Y - StylusPoints[1].Y);
                    if (dy == 0 && dx > MAXPENPEAKLENGTH)
                    {
                        dx = MAXPENPEAKLENGTH;
                    }
                    if (dx > MAXPENPEAKLENGTH || dy > MAXPENPEAKLENGTH)
                    {
                        double scal = dx / dy;
                        if (scal >= 1)
                        {
                            dx = MAXPENPEAKLENGTH;
                            dy = dx / scal;
                        }
                        else
                        {
                            dy = MAXPENPEAKLENGTH;
                            dx = dy * scal;
                        }
                    }
                    if (StylusPoints[0].X < StylusPoints[1].X)
                    {
                        dx *= -1;
                    }
                    if (StylusPoints[0].Y < StylusPoints[1].Y)
                    {
                        dy *= -1;
                    }
                    filledPoints.Add(new Point(StylusPoints[0].X + PENPOINTLEVELSTART * dx, StylusPoints[0].Y + PENPOINTLEVELSTART * dy));
                }                
                // The current offsets shifted back by the segment vector give the start point's
                // offsets at the current point's width: from (0,0) to (10,0), an offset of (11,1)
                // becomes (1,1).
                filledPoints.Insert(0, new Point(p5.X + prePoint.X - currPoint.X, p5.Y + prePoint.Y - currPoint.Y));
                filledPoints.Add(new Point(p6.X + prePoint.X - currPoint.X, p6.Y + prePoint.Y - currPoint.Y));
            }
           
            // Front insert and back append keep both sides in order. After two points with a tip,
            // the list reads end offset, start offset, tip, start offset, end offset.
            filledPoints.Insert(0, p5);
            filledPoints.Add(p6);
            return direction;
        }

        /// <summary>
        /// Offset pair for a nine-cell code from GetDirectionTest, symmetric about p. Code 8 has no
        /// case and leaves p1 and p2 as passed.
        /// </summary>
        private void GetFilledPointTest(int direction, Point p, ref Point p1, ref Point p2, double width, double height)
        {
            /*
           * 1   2  3
           * 0   4  5
           * 7   6  8
           */
            //直角坐标系为:
            //          ↑ Y
            //          ∣
            //          ∣     
            //          ∣
            //          -------------→ X
            switch (direction)
            {
                case -1:
                    {
                        p1.X = p.X + width;
                        p2.X = p.X - width;
                        p1.Y = p.Y;
                        p2.Y = p.Y;
                        break;
                    }
                case 0:
                    {
                        p1.X = p.X + width;
                        p2.X = p.X - width;
                        p1.Y = p.Y;
                        p2.Y = p.Y;
                        break;
                    }
                case 1:
                    {
                        p1.X = p.X + width;
                        p2.X = p.X - width;
                        p1.Y = p.Y + height;
                        p2.Y = p.Y - height;
                        break;
                    }
                case 2:
                    {
                        p1.X = p.X;
                        p2.X = p.X;
                        p1.Y = p.Y + height;
                        p2.Y = p.Y - height;
                        break;
                    }
                case 3:
                    {
                        p1.X = p.X - width;
                        p2.X = p.X + width;
                        p1.Y = p.Y + height;
                        p2.Y = p.Y - height;
                        break;
                    }
                case 4:
                    {
                        p1.X = p.X - width;
                        p2.X = p.X + width;
                        p1.Y = p.Y;
                        p2.Y = p.Y;
                        break;
                    }
                case 5:
                    {
                        p1.X = p.X - width;
                        p2.X = p.X + width;
                        p1.Y = p.Y - height;
                        p2.Y = p.Y + height;
                        break;
                    }
                case 6:
                    {
                        p1.X = p.X;
                        p2.X = p.X;
                        p1.Y = p.Y - height;
                        p2.Y = p.Y + height;
                        break;
                    }
                case 7:
                    {
                        p1.X = p.X + width;
                        p2.X = p.X - width;
                        p1.Y = p.Y - height;
                        p2.Y = p.Y + height;
                        break;
                    }
            }
        }
        /// <summary>
        /// Places p1 and p2 on opposite sides of p, by width in X and height in Y. For each of the
        /// four codes the offset crosses the step's diagonal, and p1 stays on the same side of the
        /// travel direction, so the front inserts trace one edge. Codes outside 1 to 4 leave p1 and
        /// p2 unchanged.
        /// </summary>
        private void GetFilledPoint(int direction, Point p, ref Point p1, ref Point p2, double width, double height)
        {
            switch (direction)
            {
                case 1:
                    {
                        p1.X = p.X + width;
                        p2.X = p.X - width;
                        p1.Y = p.Y - height;
                        p2.Y = p.Y + height;
                        break;
                    }
                case 2:
                    {
                        p1.X = p.X - width;
                        p2.X = p.X + width;
                        p1.Y = p.Y - height;
                        p2.Y = p.Y + height;
                        break;
                    }
                case 3:
                    {
                        p1.X = p.X + width;
                        p2.X = p.X - width;
                        p1.Y = p.Y + height;
                        p2.Y = p.Y - height;
                        break;
                    }
                case 4:
                    {
                        p1.X = p.X - width;
                        p2.X = p.X + width;
                        p1.Y = p.Y + height;
                        p2.Y = p.Y - height;
                        break;
                    }
            }
        }

        //中点坐标偏离
        private Point GetPoint(StylusPoint p1, StylusPoint p2)
        {
            double min_x = p1.X + (p2.X - p1.X) / 2.0;
            double min_y = p1.Y + (p2.Y - p1.Y) / 2.0;
            return new Point(min_x, min_y);
        }

        /// <summary>
        /// Draws the stroke as it grows. With sizes, each call extends FilledPoints by the newest
        /// segment and fills the outline. Without sizes, it strokes a fresh centre-line geometry.
        /// </summary>
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == pen)
            {
                pen = new Pen
                {
                    Brush = Util.ColorUtil.Brush.GetBrush(drawingAttributes.Color),
                    Thickness = drawingAttributes.Width,
                    EndLineCap = PenLineCap.Round,
                    StartLineCap = PenLineCap.Round
                };
               
            }         
            StylusPointCollection pts = StylusPoints;
            
            if (tpSizeList != null && tpSizeList.Count > 0)
            {
                int count = StylusPoints.Count;
                // A lone point is drawn as a filled ellipse with radii width/9 and height/9 from
                // the first size, and only for strokes built from a size list; a width of 27 gives
                // radius 3.
                if (count == 1)//生成圆点
                {
                    Point pt = (Point)StylusPoints[0];                    
                    if (TouchUpFlag)
                    {
                        TouchPonitSize tpSize = tpSizeList[0];
                        Brush fill = Util.ColorUtil.Brush.GetBrush(drawingAttributes.Color);                        
                        drawingContext.DrawEllipse(fill, pen, (Point)StylusPoints[0], tpSize.Width/9, tpSize.Height/9 );
                    }
                }
                else {
                    Point prePoint;
                    Point prePoint1;
                    prePoint1 = new Point();
                    prePoint = (Point)StylusPoints[count - 2];
                    Point lastPoint = (Point)StylusPoints[count - 1];
                    if (count >= 3)
                    {
                        prePoint1 = (Point)StylusPoints[count - 3];
                    }
                    // The newest segment is added only once its size is present. Each call appends
                    // that segment's offsets, so one call per added point keeps FilledPoints in
                    // step until getPathGeometry rebuilds it.
                    if (tpSizeList.Count > count - 1)
                    {
                        int direction = calculateFilledPoints(tpSizeList[count - 1], tpSizeList[count - 2], lastPoint, prePoint, prePoint1, ref FilledPoints, false);
                        // -2 means only one size exists, so nothing is drawn on this call.
                        if (-2 == direction)
                        {
                            return;
                        }
                    }

                    // No end tip exists yet at this stage, so FormPathWithPenPeak pads an odd
                    // count here.
                    if (newStroke && isSoftWriteMode)
                        FormPathWithPenPeak(FilledPoints);
                    else
                        FormPathNoPenPeak(FilledPoints);

                    drawingContext.DrawGeometry(Util.ColorUtil.Brush.GetBrush(drawingAttributes.Color), pen, pg);
                }              
            }
            else
            {
                // Size-less strokes get a new geometry on every call, traced like
                // GetPathFigureForOnePoint, and drawn with the pen only, without fill.
                pg = new PathGeometry();
                pf = new PathFigure();
                int count = pts.Count;
                pf.StartPoint = (Point)pts[0];
                pf.Segments.Add(new QuadraticBezierSegment((Point)pts[0], (Point)pts[0], true));
                for (int i = 1; i < pts.Count; i++)
                {
                    pf.Segments.Add(new QuadraticBezierSegment((Point)pts[i - 1], GetPoint(pts[i - 1], pts[i]), true));
                }
                pf.Segments.Add(new LineSegment((Point)pts[count - 1], true));
                pg.Figures.Add(pf);
                drawingContext.DrawGeometry(null, pen, pg);
            }
        }
    }
}
