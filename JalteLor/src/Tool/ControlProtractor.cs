/*
 * Draws a protractor on TeachToolBase, which supplies the 2R × R box and the moving, turning and ×
 * handling: an outlined half disc, degree marks and numbers, a centre mark and the two handles.
 * With no drawing edge added, a drag on it only moves it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tool
{
    /// <summary>
    /// 量角器: a half disc of radius 200 with a mark every 5° and a number every 30°.
    /// </summary>
    public class ControlProtractor : TeachToolBase
    {
        public delegate void DeleteHandler(ControlProtractor cp);
        public event DeleteHandler deleteClick;

        private const double R = 200;

        public ControlProtractor(double parentWidth, double parentHeight, int num)
            : base(parentWidth, parentHeight, 2 * R, R, num)
        {
            PathFigure half = new PathFigure { StartPoint = new Point(0, R), IsClosed = true };
            half.Segments.Add(new ArcSegment(new Point(2 * R, R), new Size(R, R), 0, false, SweepDirection.Clockwise, true));
            Add(new Path { Data = new PathGeometry(new[] { half }), Fill = BodyBrush, Stroke = MarkBrush }, 0, 0);
            for (int deg = 0; deg <= 180; deg += 5)
            {
                double a = deg * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
                double inner = R - (deg % 30 == 0 ? 24 : 10);
                // Screen y grows downward, so y is R minus R·sin: 0° lies at (400, 200) and 90° at
                // the top (200, 0); marks at whole 30° steps reach 24 px inward, the others 10.
                AddMark(R + R * cos, R - R * sin, R + inner * cos, R - inner * sin);
                if (deg % 30 == 0)
                    AddText(deg.ToString(), R + (R - 42) * cos - 8, R - (R - 42) * sin - 8);
            }
            AddMark(R, R, R, R - 12);
            AddHandles(new Point(R - 40, R - 20), new Point(R + 40, R - 20));
        }

        protected override void OnDelete()
        {
            deleteClick?.Invoke(this);
        }
    }
}
