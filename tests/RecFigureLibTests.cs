/*
 * xUnit tests that feed synthetic pen strokes through RecFigureLib's recognizers and check the
 * lines, figures, arrow and circle they report. Stroke builds each input from corner points. The
 * tests pass its output to RecCommon.get_lines, then find_figure, is_closed and Figure.get_type,
 * or straight to getLine, getArrow and judge_circle. The tests share no state, so they run in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using RecFigureLib;
using Xunit;

namespace Tests
{
    public class RecFigureLibTests
    {
        // Points every 5 px along a path through the given corners.
        static List<Point> Stroke(params Point[] corners)
        {
            // Each segment gets one point per whole 5 px of its length, starting at its first
            // corner. A 300 px side gives 60 points. Odd points are nudged 0.5 px in x and y, so
            // the stroke is not perfectly straight. A segment under 5 px adds no points, and the
            // final corner is added once at the end.
            var points = new List<Point>();
            for (int i = 1; i < corners.Length; i++)
            {
                Vector d = corners[i] - corners[i - 1];
                int steps = (int)(d.Length / 5);
                for (int s = 0; s < steps; s++)
                    points.Add(corners[i - 1] + d * s / steps + new Vector(s % 2 * 0.5, s % 2 * 0.5));
            }
            points.Add(corners[corners.Length - 1]);
            return points;
        }

        [Fact]
        public void SquareStrokeIsRecognisedAsClosedSquare()
        {
            var lines = RecCommon.get_lines(Stroke(new Point(100, 100), new Point(400, 100), new Point(400, 400), new Point(100, 400), new Point(100, 100)));
            var figure = RecCommon.find_figure(lines, null);
            Assert.Equal(4, figure.Count);
            Assert.True(RecCommon.is_closed(figure));
            Assert.Equal(Figure.FIGURE_TYPE.SQUARE, new Figure(figure).get_type());
        }

        [Fact]
        public void TriangleStrokeIsRecognisedAsTriangle()
        {
            var lines = RecCommon.get_lines(Stroke(new Point(100, 400), new Point(250, 100), new Point(400, 400), new Point(100, 400)));
            var figure = RecCommon.find_figure(lines, null);
            Assert.Equal(3, figure.Count);
            Assert.True(RecCommon.is_closed(figure, out List<Point> corners));
            Assert.Contains(new Figure(figure).get_type(), new[] { Figure.FIGURE_TYPE.TRIANGLE, Figure.FIGURE_TYPE.ISOSCELES_TRIANGLE, Figure.FIGURE_TYPE.EQUILATERAL_TRIANGLE });
        }

        [Fact]
        public void FigureOfOneStraightLineIsOther()
        {
            var lines = RecCommon.get_lines(Stroke(new Point(0, 0), new Point(300, 0)));
            Assert.Equal(Figure.FIGURE_TYPE.OTHER, new Figure(lines).get_type());
        }

        [Fact]
        public void WobbleOnStraightStrokeIsNoCorner()
        {
            var points = Stroke(new Point(0, 0), new Point(400, 0));
            // The 400 px line has 80 steps, so index 40 is (200, 0). Moving it to (200, 6) makes a
            // single 6 px bump at the midpoint.
            points[40] = new Point(200, 6);
            Assert.Single(RecCommon.get_lines(points));
        }

        [Fact]
        public void TooShortStrokeGivesNoLines()
        {
            Assert.Null(RecCommon.get_lines(new List<Point> { new Point(0, 0), new Point(1, 1), new Point(2, 2) }));
            Assert.False(RecCommon.getLine(Stroke(new Point(0, 0), new Point(50, 0)), out _, out _, out _));
        }

        [Fact]
        public void SlopedAndVerticalLinesAreFitted()
        {
            // The line from (0,0) to (300,150) has slope 0.5 and passes through the origin. The
            // vertical case expects type 2, with b equal to the shared x of 50.
            Assert.True(RecCommon.getLine(Stroke(new Point(0, 0), new Point(300, 150)), out double k, out double b, out int type));
            Assert.Equal(3, type);
            Assert.Equal(0.5, k, 2);
            Assert.InRange(b, -1, 1);

            Assert.True(RecCommon.getLine(new List<Point> { new Point(50, 0), new Point(50, 100), new Point(50, 200) }, out k, out b, out type));
            Assert.Equal(2, type);
            Assert.Equal(50, b);
            Assert.False(double.IsNaN(k));
        }

        [Fact]
        public void ArrowAndCircleAreRecognised()
        {
            // The stroke is a 300 px shaft followed by a short head. That head runs (-60,-40),
            // about 72 px, or 14 points.
            Assert.True(RecCommon.getArrow(Stroke(new Point(0, 300), new Point(300, 300), new Point(240, 260)), out int index, out Point p1, out Point p2));

            var circle = new List<Point>();
            // There are 121 points, 3° apart, on a radius-100 circle centred at (200,200). The
            // last point repeats the first.
            for (int i = 0; i <= 120; i++)
                circle.Add(new Point(200 + 100 * Math.Cos(i * Math.PI / 60), 200 + 100 * Math.Sin(i * Math.PI / 60)));
            Assert.True(RecCommon.judge_circle(circle, out Point center, out double xr, out double yr));
            Assert.Equal(200, center.X, 0);
            Assert.InRange(xr, 90, 110);
        }

        [Fact]
        public void AdjustPointCoordMovesTheCallersPoint()
        {
            // p2 is passed by ref, and the test expects its X to be moved to 100, the first
            // point's X.
            Point p2 = new Point(110, 300);
            Assert.True(Figure.adjust_point_coord(new Point(100, 100), ref p2));
            Assert.Equal(100, p2.X);
        }
    }
}
