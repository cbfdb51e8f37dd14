using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RecFigureLib
{
    /// <summary>
    /// A stock figure put on the board from the shape tool: a line, a plane figure or a solid,
    /// drawn in a square box with the given fill and outline colours. Eight sizing handles sit on
    /// the corners and edge midpoints of the box; each is shown or hidden on its own. The owner
    /// places and turns the figure with its RenderTransform and keeps its centre in Center.
    /// </summary>
    public class ControlFigure : UserControl
    {
        /// <summary>Side of the figure's box.</summary>
        public const double FigureSize = 400;
        /// <summary>
        /// Inset of the drawing on each side, so shapes are built in a square of side 360 (400
        /// minus twice 20).
        /// </summary>
        private const double Margin0 = 20;
        private const double HandleSize = 16;

        private readonly Visibility[] handleVisibilities;

        /// <summary>The figure kind, one of the shape tool's names (e.g. "Square", "Cylinder").</summary>
        public string Kind { get; private set; }
        public string FillColor { get; private set; }
        public string StrokeColor { get; private set; }
        /// <summary>Shift of the drawing inside the box.</summary>
        public double OffsetX { get; private set; }
        public double OffsetY { get; private set; }
        /// <summary>Centre of the figure on the page.</summary>
        public Point Center { get; set; }

        public Visibility[] HandleVisibilities
        {
            // Returns a copy, so changing the returned array does not show or hide any handle.
            get { return (Visibility[])handleVisibilities.Clone(); }
        }

        /// <summary>
        /// Handles run clockwise from the top-left corner: top-left, top, top-right, right,
        /// bottom-right, bottom, bottom-left, left.
        /// </summary>
        public ControlFigure(string kind, string fillColor, string strokeColor,
            Visibility leftTop, Visibility top, Visibility rightTop, Visibility right,
            Visibility rightBottom, Visibility bottom, Visibility leftBottom, Visibility left,
            double offsetX, double offsetY)
        {
            Kind = kind;
            FillColor = fillColor;
            StrokeColor = strokeColor;
            OffsetX = offsetX;
            OffsetY = offsetY;
            // The order must match the hx and hy tables below, where index 0 is top left and the
            // rest run clockwise.
            handleVisibilities = new[] { leftTop, top, rightTop, right, rightBottom, bottom, leftBottom, left };
            Width = FigureSize;
            Height = FigureSize;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            // With origin (0,0), rotations and scales in RenderTransform act about the box's
            // top-left corner, not its centre.
            RenderTransformOrigin = new Point(0, 0);

            // A transparent background lets the whole box take hits, not only the stroked outline.
            Canvas canvas = new Canvas { Background = Brushes.Transparent };
            BrushConverter converter = new BrushConverter();
            // BrushConverter reads colour names and #-hex strings. A string it cannot read throws
            // here, during construction.
            Path path = new Path
            {
                Data = BuildGeometry(kind, FigureSize - 2 * Margin0),
                Fill = (Brush)converter.ConvertFromString(fillColor),
                Stroke = (Brush)converter.ConvertFromString(strokeColor),
                StrokeThickness = 3,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            };
            if (kind == "ImaginaryLine")
            {
                // Dash and gap lengths are multiples of the stroke thickness, so at thickness 3
                // these give 12-pixel dashes and 9-pixel gaps.
                path.StrokeDashArray = new DoubleCollection { 4, 3 };
            }
            // The offsets move only the drawing. The handles stay on the box.
            Canvas.SetLeft(path, Margin0 + offsetX);
            Canvas.SetTop(path, Margin0 + offsetY);
            canvas.Children.Add(path);

            double[] hx = { 0, 0.5, 1, 1, 1, 0.5, 0, 0 };
            double[] hy = { 0, 0, 0, 0.5, 1, 1, 1, 0.5 };
            for (int i = 0; i < 8; i++)
            {
                Rectangle handle = new Rectangle
                {
                    Width = HandleSize,
                    Height = HandleSize,
                    Fill = Brushes.White,
                    Stroke = Brushes.DodgerBlue,
                    StrokeThickness = 2,
                    Visibility = handleVisibilities[i],
                };
                // Handles are placed by their top-left corner at a fraction of 384 (400 minus 16),
                // so they sit at 0, 192 or 384. The right-hand ones end exactly at the box edge,
                // and the middle ones are centred on the 200 mark.
                Canvas.SetLeft(handle, hx[i] * (FigureSize - HandleSize));
                Canvas.SetTop(handle, hy[i] * (FigureSize - HandleSize));
                canvas.Children.Add(handle);
            }
            Content = canvas;
        }

        /// <summary>The outline of the figure kind inside a square of side s (origin top left).</summary>
        private static Geometry BuildGeometry(string kind, double s)
        {
            // h is both the half side and the mid line, 180 for s 360.
            double h = s / 2;
            switch (kind)
            {
                case "StraightLine":
                case "ImaginaryLine":
                    return Lines(new Point(0, h), new Point(s, h));
                case "WavyLine":
                    {
                        PathFigure f = new PathFigure { StartPoint = new Point(0, h), IsFilled = false };
                        // Four half-waves, each s/4 wide, with control points alternately s/4
                        // above and below the mid line. For s 360 each crest reaches half of that,
                        // 45, from the line, and the first one rises.
                        for (int i = 0; i < 4; i++)
                        {
                            double x = i * s / 4;
                            double dy = i % 2 == 0 ? -s / 8 : s / 8;
                            f.Segments.Add(new QuadraticBezierSegment(new Point(x + s / 8, h + 2 * dy), new Point(x + s / 4, h), true));
                        }
                        return new PathGeometry(new[] { f });
                    }
                case "OneWayArrow":
                    return Combine(Lines(new Point(0, h), new Point(s, h)), Open(new Point(s - s / 8, h - s / 16), new Point(s, h), new Point(s - s / 8, h + s / 16)));
                case "DoubleSidedArrow":
                    return Combine(Lines(new Point(0, h), new Point(s, h)),
                        Open(new Point(s - s / 8, h - s / 16), new Point(s, h), new Point(s - s / 8, h + s / 16)),
                        Open(new Point(s / 8, h - s / 16), new Point(0, h), new Point(s / 8, h + s / 16)));
                case "EquilateralTriangle":
                    // A side of s has height s times root 3 over 2, about 311.8 for s 360, so the
                    // apex sits near y 48 rather than at the top.
                    return Closed(new Point(h, s - s * Math.Sqrt(3) / 2), new Point(s, s), new Point(0, s));
                case "IsoscelesTriangle":
                    return Closed(new Point(h, 0), new Point(s * 0.8, s), new Point(s * 0.2, s));
                case "RightTriangle":
                    return Closed(new Point(0, 0), new Point(s, s), new Point(0, s));
                case "ObtuseTriangle":
                    return Closed(new Point(s * 0.2, s * 0.5), new Point(s, s), new Point(0, s));
                case "AcuteTriangle":
                    return Closed(new Point(s * 0.4, 0), new Point(s, s), new Point(0, s));
                case "Square":
                    return new RectangleGeometry(new Rect(0, 0, s, s));
                case "Rectangle":
                    return new RectangleGeometry(new Rect(0, s * 0.2, s, s * 0.6));
                case "Rhombus":
                    return Closed(new Point(h, 0), new Point(s, h), new Point(h, s), new Point(0, h));
                case "Parallelogram":
                    return Closed(new Point(s * 0.25, s * 0.2), new Point(s, s * 0.2), new Point(s * 0.75, s * 0.8), new Point(0, s * 0.8));
                case "IsoscelesTrapezoid":
                    return Closed(new Point(s * 0.25, s * 0.2), new Point(s * 0.75, s * 0.2), new Point(s, s * 0.8), new Point(0, s * 0.8));
                case "RightTrapezoid":
                    return Closed(new Point(0, s * 0.2), new Point(s * 0.6, s * 0.2), new Point(s, s * 0.8), new Point(0, s * 0.8));
                case "Roundness":
                    return new EllipseGeometry(new Point(h, h), h, h);
                case "Oval":
                    return new EllipseGeometry(new Point(h, h), h, h * 0.6);
                case "Sector":
                    {
                        // The centre is three quarters down. The two radius ends lie at -45 and
                        // -135 degrees, which is up on screen, and the small counterclockwise arc
                        // joins them over the top, a 90-degree sector.
                        PathFigure f = new PathFigure { StartPoint = new Point(h, s * 0.75), IsClosed = true };
                        Point a = new Point(h + h * Math.Cos(-Math.PI * 0.25), s * 0.75 + h * Math.Sin(-Math.PI * 0.25));
                        Point b = new Point(h + h * Math.Cos(-Math.PI * 0.75), s * 0.75 + h * Math.Sin(-Math.PI * 0.75));
                        f.Segments.Add(new LineSegment(a, true));
                        f.Segments.Add(new ArcSegment(b, new Size(h, h), 0, false, SweepDirection.Counterclockwise, true));
                        return new PathGeometry(new[] { f });
                    }
                case "HeartShaped":
                    {
                        PathFigure f = new PathFigure { StartPoint = new Point(h, s), IsClosed = true };
                        f.Segments.Add(new BezierSegment(new Point(-s * 0.1, s * 0.55), new Point(s * 0.05, 0), new Point(h, s * 0.25), true));
                        f.Segments.Add(new BezierSegment(new Point(s * 0.95, 0), new Point(s * 1.1, s * 0.55), new Point(h, s), true));
                        return new PathGeometry(new[] { f });
                    }
                case "RegularPentagon":
                    return Closed(Regular(5, h, h, h, 1));
                case "RegularHexagon":
                    return Closed(Regular(6, h, h, h, 1));
                case "Heptagon":
                    return Closed(Regular(7, h, h, h, 1));
                case "RegularOctagon":
                    return Closed(Regular(8, h, h, h, 1));
                case "RegularTwelveSided":
                    return Closed(Regular(12, h, h, h, 1));
                case "FivePointedStar":
                    {
                        Point[] outer = Regular(5, h, h, h, 1);
                        // The inner corners are turned by pi/5 (36 degrees) so each falls midway
                        // between two outer points. Alternating outer and inner corners gives the
                        // ten corners of the star.
                        Point[] inner = Regular(5, h, h, h * 0.382, 1, Math.PI / 5);
                        Point[] star = new Point[10];
                        for (int i = 0; i < 5; i++)
                        {
                            star[2 * i] = outer[i];
                            star[2 * i + 1] = inner[i];
                        }
                        return Closed(star);
                    }
                case "Sphere":
                    // The inner ellipse, a quarter as tall as the circle, marks the equator.
                    return Combine(new EllipseGeometry(new Point(h, h), h, h), new EllipseGeometry(new Point(h, h), h, h * 0.25));
                case "HemiSpheroid":
                    {
                        PathFigure f = new PathFigure { StartPoint = new Point(0, s * 0.7), IsFilled = false };
                        // The two ends are a diameter apart, so the small arc is exactly a half
                        // circle. Going clockwise from left to right puts it above the chord,
                        // which lies at y 252 for s 360.
                        f.Segments.Add(new ArcSegment(new Point(s, s * 0.7), new Size(h, h), 0, false, SweepDirection.Clockwise, true));
                        return Combine(new PathGeometry(new[] { f }), new EllipseGeometry(new Point(h, s * 0.7), h, h * 0.25));
                    }
                case "Cylinder":
                    return Combine(new EllipseGeometry(new Point(h, s * 0.12), h * 0.8, s * 0.12), new EllipseGeometry(new Point(h, s * 0.88), h * 0.8, s * 0.12),
                        Lines(new Point(h - h * 0.8, s * 0.12), new Point(h - h * 0.8, s * 0.88)), Lines(new Point(h + h * 0.8, s * 0.12), new Point(h + h * 0.8, s * 0.88)));
                case "CircularCone":
                    return Combine(new EllipseGeometry(new Point(h, s * 0.88), h * 0.8, s * 0.12),
                        Open(new Point(h - h * 0.8, s * 0.88), new Point(h, 0), new Point(h + h * 0.8, s * 0.88)));
                case "Cube":
                    // The front face is 0.7s square on the bottom edge, and the shift of 0.3s up
                    // and right puts the back face's far corner exactly at the top-right corner of
                    // the square.
                    return Prism(Box(s * 0.7, s * 0.7), new Vector(s * 0.3, -s * 0.3));
                case "Cuboid":
                    return Prism(Box(s * 0.8, s * 0.5), new Vector(s * 0.2, -s * 0.2));
                case "TriangularPrism":
                    return Prism(Base(3, s), new Vector(0, -s * 0.6));
                case "Quadrangular":
                    return Prism(Base(4, s), new Vector(0, -s * 0.6));
                case "PentagonalPrism":
                    return Prism(Base(5, s), new Vector(0, -s * 0.6));
                case "HexagonalPrisms":
                    return Prism(Base(6, s), new Vector(0, -s * 0.6));
                case "TriangularPyramid":
                    return Pyramid(Base(3, s), new Point(h, 0));
                case "RectangularPyramid":
                    return Pyramid(Base(4, s), new Point(h, 0));
                case "PentagonalPyramid":
                    return Pyramid(Base(5, s), new Point(h, 0));
                case "SixPyramid":
                    return Pyramid(Base(6, s), new Point(h, 0));
                default:
                    // Unknown kinds, null included, draw as a full square instead of failing.
                    return new RectangleGeometry(new Rect(0, 0, s, s));
            }
        }

        /// <summary>n corners on a circle (or flattened ellipse), the first one at the top.</summary>
        private static Point[] Regular(int n, double cx, double cy, double r, double flatten, double turn = 0)
        {
            Point[] points = new Point[n];
            for (int i = 0; i < n; i++)
            {
                // Starting at -pi/2 puts the first corner straight up, since y grows downward.
                // flatten scales only y.
                double a = -Math.PI / 2 + turn + 2 * Math.PI * i / n;
                points[i] = new Point(cx + r * Math.Cos(a), cy + r * flatten * Math.Sin(a));
            }
            return points;
        }

        /// <summary>The base polygon of a solid, seen slanted from above, at the bottom of the box.</summary>
        private static Point[] Base(int n, double s)
        {
            // For s 360 the centre is at y 306, with corners up to 162 left or right and 48.6 up
            // or down. A four-sided base is turned 45 degrees so its edges lie level instead of
            // its corners pointing up and down.
            return Regular(n, s / 2, s * 0.85, s * 0.45, 0.3, n == 4 ? Math.PI / 4 : 0);
        }

        /// <summary>The front face of a box with depth drawn up and to the right.</summary>
        private static Point[] Box(double w, double h)
        {
            // Box takes no side length, so it works out the same 360 square as the constructor.
            // The face is w by h, standing on the bottom edge at the left.
            double s = FigureSize - 2 * Margin0;
            return new[] { new Point(0, s - h), new Point(w, s - h), new Point(w, s), new Point(0, s) };
        }

        /// <summary>A solid with the base outline and the same outline moved by shift, joined edge by edge.</summary>
        private static Geometry Prism(Point[] bottom, Vector shift)
        {
            // Every corner of the base is joined to its shifted copy, including edges that would
            // be hidden on a real solid.
            Point[] top = new Point[bottom.Length];
            GeometryGroup group = new GeometryGroup();
            for (int i = 0; i < bottom.Length; i++)
            {
                top[i] = bottom[i] + shift;
                group.Children.Add(Lines(bottom[i], top[i]));
            }
            group.Children.Add(Closed(bottom));
            group.Children.Add(Closed(top));
            return group;
        }

        /// <summary>
        /// The base outline plus one line from every base corner to the apex.
        /// </summary>
        private static Geometry Pyramid(Point[] bottom, Point apex)
        {
            GeometryGroup group = new GeometryGroup();
            group.Children.Add(Closed(bottom));
            foreach (Point p in bottom)
            {
                group.Children.Add(Lines(p, apex));
            }
            return group;
        }

        private static Geometry Lines(Point a, Point b)
        {
            return new LineGeometry(a, b);
        }

        private static Geometry Open(params Point[] points)
        {
            return Poly(points, false);
        }

        private static Geometry Closed(params Point[] points)
        {
            return Poly(points, true);
        }

        private static Geometry Poly(IList<Point> points, bool closed)
        {
            // Open outlines are not filled, so arrowheads stay as strokes while closed polygons
            // take the fill. At least one point is required.
            PathFigure f = new PathFigure { StartPoint = points[0], IsClosed = closed, IsFilled = closed };
            for (int i = 1; i < points.Count; i++)
            {
                f.Segments.Add(new LineSegment(points[i], true));
            }
            return new PathGeometry(new[] { f });
        }

        private static Geometry Combine(params Geometry[] parts)
        {
            // A GeometryGroup fills with EvenOdd by default, so overlapping parts cancel. The
            // sphere's inner ellipse, lying inside the circle, is left unfilled.
            GeometryGroup group = new GeometryGroup();
            foreach (Geometry g in parts)
            {
                group.Children.Add(g);
            }
            return group;
        }
    }
}
