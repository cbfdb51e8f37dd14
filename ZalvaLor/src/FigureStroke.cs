/*
 * A WPF ink stroke that draws itself as a geometric figure instead of freehand ink. The
 * FIGURE_TYPE value picks the rendering path in DrawCore and the geometry built by getGeometry.
 * Circles and ellipses are drawn from a stored center and two radii. Every other type is drawn
 * from its stylus points. The static factories build preset shapes centered near (960,540).
 * currMatrix collects transforms that only the circle branch of getGeometry applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalvaLor
{
    public class FigureStroke : Stroke
    {
        /// <summary>
        /// 图形类型
        /// </summary>
        private FIGURE_TYPE figureType;

        public FIGURE_TYPE FigureType
        {
            get { return figureType; }
            set { figureType = value; }
        }

        /// <summary>
        /// True only for the CIRCLE type, which also covers ellipses because both are built by the
        /// center-and-radii constructor.
        /// </summary>
        public bool ISCircle
        {
            get
            {
                return FIGURE_TYPE.CIRCLE == FigureType;
            }
        }
        /// <summary>
        /// OTHER is the type the triangle, square and rectangle factories use; it is drawn as a
        /// polyline through every stylus point.
        /// </summary>
        public enum FIGURE_TYPE
        {
            /// <summary>
            /// 圆
            /// </summary>
            CIRCLE,
            LINE,
            ARROW,
            OTHER// EQUILATERAL_TRIANGLE,SQUARE,RECTANGLE
        }

        /// <summary>
        /// Builds one open polyline from the first stylus point through every later point in order,
        /// so at least one point must exist; it ignores FigureType.
        /// </summary>
        public PathGeometry getPathGeometry()
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();

            StylusPointCollection pts = this.StylusPoints;

            pf.StartPoint = (Point)pts[0];
            for (int i = 1; i < pts.Count; i++)
            {
                pf.Segments.Add(new LineSegment((Point)pts[i], true));
            }
            pg.Figures.Add(pf);

            return pg;
        }
        /// <summary>
        /// 得到两个point的中点坐标
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private Point GetPoint(StylusPoint p1, StylusPoint p2)
        {
            double x = p1.X + (p2.X - p1.X) / 2;
            double y = p1.Y + (p2.Y - p1.Y) / 2;
            return new Point(x, y);
        }

        public double nowScal = 1;
        //画笔
        private Pen pen = null;
        //路径
        public PathGeometry pg = null;
        //路径的图形
        private PathFigure pf = null;

        public string strokeNum = string.Empty;

        //得到圆形的中心点
        private Point centerPoint = new Point();
        //得到圆形的X轴半径，矩形得到的是宽
        private double xRadius = 0;
        //得到圆形的Y轴半径，矩形得到的是高
        private double yRadius = 0;
        /// <summary>
        /// 当前的图形的矩阵信息，用于恢复图形
        /// </summary>
        public Matrix currMatrix = new Matrix();

        /// <summary>
        /// Keeps the points exactly as given; no circle points are generated here, so centerPoint
        /// and both radii stay at zero.
        /// </summary>
        public FigureStroke(StylusPointCollection pts, FIGURE_TYPE type)
            : base(pts)
        {
            StylusPoints = pts;
            figureType = type;
        }

        /// <summary>
        /// The constructor for circles and ellipses. The supplied points are kept, and
        /// AddCirclePoint then appends outline points after them, so the stroke's point set covers
        /// the shape's outline and not just the center.
        /// </summary>
        public FigureStroke(StylusPointCollection pts, Point center, double xr, double yr)
            : base(pts)
        {
            figureType = FIGURE_TYPE.CIRCLE;

            //初始化矩阵信息
            currMatrix.M11 = 1;
            // These assignments and M11 = 1 above set currMatrix to identity, so the first
            // updateMatrix call leaves exactly the matrix it is given.
            currMatrix.M12 = 0;
            currMatrix.M21 = 0;
            currMatrix.M22 = 1;
            currMatrix.OffsetX = 0;
            currMatrix.OffsetY = 0;

            centerPoint.X = center.X;
            centerPoint.Y = center.Y;
            xRadius = xr;
            yRadius = yr;
            AddCirclePoint();
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="drawingAttributes"></param>
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            // The pen is built on the first draw and rebuilt when the color or width in
            // drawingAttributes changes.
            SolidColorBrush penBrush = pen == null ? null : pen.Brush as SolidColorBrush;
            if (pen == null || pen.Thickness != drawingAttributes.Width || penBrush == null || penBrush.Color != drawingAttributes.Color)
            {
                pen = new System.Windows.Media.Pen
                { 
                    Brush = Util.ColorUtil.Brush.GetBrush(drawingAttributes.Color),
                    Thickness = drawingAttributes.Width,
                    EndLineCap = PenLineCap.Round,
                    StartLineCap = PenLineCap.Round
                };
            }

            StylusPointCollection pts = this.StylusPoints;
            // Circles draw from centerPoint and the radii, not from the stylus points, so moving
            // the stylus points alone does not move a drawn circle.
            if (figureType == FIGURE_TYPE.CIRCLE)
            {
                EllipseGeometry ellipseGeometry = new EllipseGeometry(centerPoint, xRadius, yRadius);
                drawingContext.DrawGeometry(null, pen, ellipseGeometry);
            }
            else if (figureType == FIGURE_TYPE.LINE)
            {
                // pg and pf are rebuilt on every draw, so after a draw the public pg holds the
                // path that was last rendered.
                pg = new PathGeometry();
                pf = new PathFigure();

                // Only the first and last points matter for a line; with fewer than two points
                // nothing is drawn.
                if (pts.Count < 2) return;

                pf.StartPoint = (Point)pts[0];
                pf.Segments.Add(new LineSegment((Point)pts.Last(), true));
                pg.Figures.Add(pf);
                drawingContext.DrawGeometry(null, pen, pg);
            }
            else if(figureType == FIGURE_TYPE.ARROW)
            {
                pg = new PathGeometry();
                pf = new PathFigure();

                // The drawn arrow uses points 0 to 3 plus the last point, so at least five points
                // are needed; otherwise nothing is drawn.
                if (pts.Count < 5) return;

                pf.StartPoint = (Point)pts[0];
                pf.Segments.Add(new LineSegment((Point)pts[1], true));
                pf.Segments.Add(new LineSegment((Point)pts[2], true));
                pf.Segments.Add(new LineSegment((Point)pts[3], true));
                pf.Segments.Add(new LineSegment((Point)pts.Last(), true));
                pg.Figures.Add(pf);
                drawingContext.DrawGeometry(null, pen, pg);
            }
            else
            {
                pg = new PathGeometry();
                pf = new PathFigure();

                // Needs at least one point, because pts[0] is read with no count check.
                pf.StartPoint = (Point)pts[0];
                for (int i = 1; i < pts.Count; i++)
                {
                    pf.Segments.Add(new LineSegment((Point)pts[i], true));
                }
                pg.Figures.Add(pf);
                drawingContext.DrawGeometry(null, pen, pg);
            }
        }

        /// <summary>
        /// 得到当前stroke的geometry对象。用于形状复制
        /// </summary>
        /// <returns></returns>
        public Geometry getGeometry(Matrix matrix = new Matrix())
        {
            // The circle branch folds the argument into currMatrix before applying it, so each
            // call permanently adds to the stored transform and repeated calls compound.
            if (figureType == FIGURE_TYPE.CIRCLE)
            {
                EllipseGeometry ellipseGeometry = new EllipseGeometry(centerPoint, xRadius, yRadius);
                updateMatrix(matrix);
                MatrixTransform mt = new MatrixTransform();
                mt.Matrix = currMatrix;
                ellipseGeometry.Transform = mt;
                return ellipseGeometry;
            }
            else if (figureType == FIGURE_TYPE.LINE)
            {
                // Returns null instead of a geometry when fewer than two points exist, so callers
                // must handle null.
                PathGeometry pg = new PathGeometry();
                PathFigure pf = new PathFigure();
                StylusPointCollection pts = this.StylusPoints;

                if (pts.Count < 2) return null;

                pf.StartPoint = (Point)pts[0];
                pf.Segments.Add(new LineSegment((Point)pts.Last(), true));
                pg.Figures.Add(pf);
                return pg;
            }
            else if (figureType == FIGURE_TYPE.ARROW)
            {
                // The arrow is returned as two figures that both start at pts[0]: one runs 0→1→2,
                // the other 0→1→last. Only four points are required here, unlike the five DrawCore
                // needs.
                PathGeometry pg = new PathGeometry();
                PathFigure fg = new PathFigure();
                PathFigure fg2 = new PathFigure();
                StylusPointCollection pts = this.StylusPoints;

                if (pts.Count < 4) return null;

                fg.StartPoint = (Point)pts[0];
                fg2.StartPoint = (Point)pts[0];
                fg.Segments.Add(new LineSegment((Point)pts[1], true));
                fg.Segments.Add(new LineSegment((Point)pts[2], true));
                fg2.Segments.Add(new LineSegment((Point)pts[1], true));
                fg2.Segments.Add(new LineSegment((Point)pts.Last(), true));
                pg.Figures.Add(fg);
                pg.Figures.Add(fg2);
                return pg;
            }
            else
            {
                // Same polyline as getPathGeometry: every point in order, with pts[0] read
                // unchecked.
                PathGeometry pg = new PathGeometry();
                PathFigure pf = new PathFigure();

                StylusPointCollection pts = this.StylusPoints;

                pf.StartPoint = (Point)pts[0];
                for (int i = 1; i < pts.Count; i++)
                {
                    pf.Segments.Add(new LineSegment((Point)pts[i], true));
                }
                pg.Figures.Add(pf);
                return pg;
            }
        }
      

        /// <summary>
        /// The setter copies only X and Y. The outline points made by AddCirclePoint are not
        /// regenerated, so they keep the old position while the drawn ellipse moves; the radius
        /// setters behave the same way.
        /// </summary>
        public Point CenterPoint
        {
            get
            {
                return centerPoint;
            }
            set
            {
                centerPoint.X = value.X;
                centerPoint.Y = value.Y;
            }
        }
        public double XRadius
        {
            get
            { return xRadius; }
            set
            {
                xRadius = value;
            }
        }
        public double YRadius
        {
            get
            { return yRadius; }
            set
            {
                yRadius = value;
            }
        }
        /// <summary>
        /// Computes currMatrix × matrix, so the stored transform is applied first and the new one
        /// after it. Example: a stored translation of 10 on X followed by a scale of 2 gives
        /// OffsetX = 10·2 + 0 + 0 = 20.
        /// </summary>
        public void updateMatrix(Matrix matrix)
        {
            Matrix mat;
            mat = new Matrix();

            mat.M11 = currMatrix.M11 * matrix.M11 + currMatrix.M12 * matrix.M21;
            mat.M12 = currMatrix.M11 * matrix.M12 + currMatrix.M12 * matrix.M22;
            mat.M21 = currMatrix.M21 * matrix.M11 + currMatrix.M22 * matrix.M21;
            mat.M22 = currMatrix.M21 * matrix.M12 + currMatrix.M22 * matrix.M22;
            // Offsets pass through the new matrix's linear part and then gain its own offset; the
            // two lines above do the same for the Y row.
            mat.OffsetX = currMatrix.OffsetX * matrix.M11 + currMatrix.OffsetY * matrix.M21 + matrix.OffsetX;
            mat.OffsetY = currMatrix.OffsetX * matrix.M12 + currMatrix.OffsetY * matrix.M22 + matrix.OffsetY;

            currMatrix = mat;
        }

        /// <summary>
        /// Appends outline points to the existing StylusPoints. Exactly equal radii give a fixed
        /// 12-point ring; any other pair gives a dense sampled ellipse.
        /// </summary>
        private void AddCirclePoint()
        {
            StylusPointCollection stc = this.StylusPoints;

            if (xRadius == yRadius)//正圆
            {
                // yy = r·sin 30° and xx = r·cos 30°, so the ring has points every 30°. For r =
                // 100, yy = 50 and xx ≈ 86.6.
                double yy = xRadius / 2;
                double xx = (xRadius / 2) * Math.Sqrt(3);
                //12个点
                stc.Add(new StylusPoint(centerPoint.X - xRadius, centerPoint.Y));
                // Starts at the leftmost point (cx − r, cy), runs up through the top (smaller Y),
                // then round the right side and back along the bottom.
                stc.Add(new StylusPoint(centerPoint.X - xx, centerPoint.Y - yy));
                stc.Add(new StylusPoint(centerPoint.X - yy, centerPoint.Y - xx));
                stc.Add(new StylusPoint(centerPoint.X, centerPoint.Y - xRadius));
                stc.Add(new StylusPoint(centerPoint.X + yy, centerPoint.Y - xx));
                stc.Add(new StylusPoint(centerPoint.X + xx, centerPoint.Y - yy));
                stc.Add(new StylusPoint(centerPoint.X + xRadius, centerPoint.Y));
                stc.Add(new StylusPoint(centerPoint.X + xx, centerPoint.Y + yy));
                stc.Add(new StylusPoint(centerPoint.X + yy, centerPoint.Y + xx));
                stc.Add(new StylusPoint(centerPoint.X, centerPoint.Y + xRadius));
                stc.Add(new StylusPoint(centerPoint.X - yy, centerPoint.Y + xx));
                stc.Add(new StylusPoint(centerPoint.X - xx, centerPoint.Y + yy));
            }
            else
            {
                List<Point> pts = new List<Point>();
                // Samples every 0.01 radian from 0 up to 2π, about 629 points. For GetEllipse the
                // first point is (960 + 200, 540) = (1160, 540).
                for (double angle = 0; angle <= 2 * Math.PI; angle += 0.01)
                {
                    pts.Add(new Point(centerPoint.X + xRadius * Math.Cos(angle), centerPoint.Y + yRadius * Math.Sin(angle)));
                }
                
                // Adds all sampled points at once by wrapping them in a new StylusPointCollection.
                stc.Add(new StylusPointCollection(pts));
            }
        }

        /// <summary>
        /// An equilateral triangle of side 200 with its apex at (960,540). The first point is
        /// repeated at the end, so the polyline closes.
        /// </summary>
        public static FigureStroke GetEquilateralTriangle()
        {
            StylusPointCollection pts = new StylusPointCollection();
            pts.Add(new StylusPoint(960, 540));
            // 713.2 is 540 + 173.2, and 173.2 ≈ 200·√3/2 is the height of a triangle with side
            // 200. Each base corner is therefore 200 from the apex: √(100² + 173.2²) ≈ 200.
            pts.Add(new StylusPoint(960 - 100, 713.2));
            pts.Add(new StylusPoint(960 + 100, 713.2));
            pts.Add(new StylusPoint(960, 540));
            FigureStroke figure = new FigureStroke(pts, FIGURE_TYPE.OTHER);

            return figure;
        }

        public static FigureStroke GetSquare()
        {
            StylusPointCollection pts = new StylusPointCollection();
            // A 200×200 square with top-left corner (860,440), so its center is (960,540). The
            // last point repeats the first to close the outline.
            pts.Add(new StylusPoint(860, 440));
            pts.Add(new StylusPoint(860 + 200, 440));
            pts.Add(new StylusPoint(860 + 200, 440 + 200));
            pts.Add(new StylusPoint(860, 440 + 200));
            pts.Add(new StylusPoint(860, 440));
            FigureStroke figure = new FigureStroke(pts, FIGURE_TYPE.OTHER);

            return figure;
        }

        public static FigureStroke GetRectangle()
        {
            StylusPointCollection pts = new StylusPointCollection();
            // A 200×100 rectangle with top-left corner (860,490), which also centers it on
            // (960,540).
            pts.Add(new StylusPoint(860, 490));
            pts.Add(new StylusPoint(860 + 200, 490));
            pts.Add(new StylusPoint(860 + 200, 490 + 100));
            pts.Add(new StylusPoint(860, 490 + 100));
            pts.Add(new StylusPoint(860, 490));
            FigureStroke figure = new FigureStroke(pts, FIGURE_TYPE.OTHER);

            return figure;
        }

        /// <summary>
        /// A radius-100 circle centered at (960,540). Its only supplied point is the center; the
        /// equal radii then add the 12-point ring.
        /// </summary>
        public static FigureStroke GetCircle()
        {
            Point pt = new Point(960, 540);
            
            double xRadius = 100;
            double yRadius = 100;

            StylusPointCollection pts = new StylusPointCollection();
            // The center is passed as the initial stylus point, so it stays first in StylusPoints
            // ahead of the generated outline.
            pts.Add(new StylusPoint(pt.X, pt.Y));
            FigureStroke figure = new FigureStroke(pts, pt, xRadius, yRadius);

            return figure;
        }
        //椭圆
        public static FigureStroke GetEllipse()
        {
            // Radii 200 and 100 differ, so AddCirclePoint samples the full ellipse instead of
            // using the 12-point ring.
            Point pt = new Point(960, 540);
            
            double xRadius = 200;
            double yRadius = 100;

            StylusPointCollection pts = new StylusPointCollection();
            pts.Add(new StylusPoint(pt.X, pt.Y));
            FigureStroke figure = new FigureStroke(pts, pt, xRadius, yRadius);

            return figure;
        }
    }
}
