namespace ZalvaLor
{
    using ZalvaLor.Util;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Ink;
    
    //Stroke的区域约定是靠StylusPoints围成的，所以用了虚线不能使直线的断开失效
    //固继承Stroke并重写DrawCore，用StylusPoints组成Lines的方式去画虚线
    //The region of a Stroke is defined by a polygon formed from a collection of stylus points，using a dashed line can't
    //make the Stroke break. So rewrite DrawCore to draw a dashed line.
    internal class SelectPathStroke : Stroke
    {
        /// <summary>
        /// Dash pattern in multiples of the pen thickness: 5 on, 3 off. At Thickness 3 that is 15
        /// units drawn and 9 units skipped.
        /// </summary>
        private static double[] dashs = new double[] { 5, 3 };
        private Geometry endGeometry;
        private Size endSize;

        private static Brush EndBrush = Brushes.Red;
        /// <summary>
        /// The placeholders are {0} = Thickness * Ratio (15) and {1} = half of that (7.5). This
        /// gives the triangle M 0,0 L 15,7.5 L 0,15, which points toward +X.
        /// </summary>
        private static string EndGeometryString = "M 0,0 L {0},{1} L0,{0}z";

        private Geometry headGeometry;
        private Size headSize;
        private static Brush HeadBrush = Brushes.Green;
        /// <summary>
        /// Same placeholders as the end shape. This gives M 0,7.5 L 15,0 L 15,15, the mirror
        /// triangle pointing toward -X.
        /// </summary>
        private static string HeadGeometryString = "M 0,{1} L {0},0 L{0},{0}z";
        private static double Ratio = 5;
        private static double Thickness = 3;

        public SelectPathStroke(StylusPointCollection spc)
            : base(spc)
        {
            // The format strings use the invariant culture. Ratio 5 and Thickness 3 give "15" and
            // "7.5", since a culture with a comma decimal separator would not parse as path markup.
            string headGeometryString = string.Format(CultureInfo.InvariantCulture, HeadGeometryString, Thickness * Ratio, (Thickness * Ratio) / 2);
            string endGeometryString = string.Format(CultureInfo.InvariantCulture, EndGeometryString, Thickness * Ratio, (Thickness * Ratio) / 2);
            this.headGeometry = Geometry.Parse(headGeometryString);
            this.endGeometry = Geometry.Parse(endGeometryString);

            // Bounding box of the 15 by 15 triangles.
            this.headSize = new Size(Thickness * Ratio, Thickness * Ratio);
            this.endSize = new Size(Thickness * Ratio, Thickness * Ratio);
        }
        /// <summary>
        /// Points are appended to the existing StylusPoints, so the stroke's hit region grows with
        /// each call.
        /// </summary>
        public void AddPoints(IEnumerable<StylusPoint> stylusPoints)
        {
            foreach (StylusPoint point in stylusPoints)
            {
                this.StylusPoints.Add(point);
            }
        }

        protected override void DrawCore(DrawingContext dc, DrawingAttributes da)
        {
            Brush brush = ColorUtil.Brush.GetBrush(da.Color);
            StylusPointCollection points = this.StylusPoints;

            // A null or empty pattern falls back to the solid ink rendering of the base Stroke.
            if (null == dashs || dashs.Length == 0)
            {
                base.DrawCore(dc, da);
            }
            else
            {
                // With no points nothing is drawn. With one point the figure has no segments, so
                // only the two dots appear, on the same spot.
                if (points.Count > 0)
                {
                    //虚线
                    //Use PathGeometry & LineSegment to replace the LineGeometry
                    Pen pen = new Pen() { Brush = brush, Thickness = Thickness, DashStyle = new DashStyle(dashs, 0), DashCap = PenLineCap.Round, LineJoin = PenLineJoin.Round, MiterLimit = 0 };
                    PathGeometry path = new PathGeometry();
                    PathFigure figure = new PathFigure() { StartPoint = (Point)points[0], IsClosed = false };
                    for (int i = 1; i < points.Count; i++)
                    {
                        figure.Segments.Add(new LineSegment((Point)points[i], true));
                    }
                    path.Figures.Add(figure);
                    // A null brush strokes only the outline, so the open polyline is never filled
                    // between its first and last point.
                    dc.DrawGeometry(null, pen, path);

                    //光标起止标记
                    dc.DrawGeometry(brush, null, new EllipseGeometry((Point)points[0], Thickness / 2, Thickness / 2));
                    // The dot radius is Thickness / 2 (1.5), so each dot is as wide as the line
                    // and marks its start and end even where a dash gap falls.
                    dc.DrawGeometry(brush, null, new EllipseGeometry((Point)points[points.Count - 1], Thickness / 2, Thickness / 2));
                }
            }
        }

    }
}
