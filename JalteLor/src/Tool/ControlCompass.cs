using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace HiTeachToolLib
{
    /// <summary>
    /// 圆规: the needle stands at a centre, the pen at the end of the leg. A drag on the needle or
    /// the leg moves the compass, a drag on the square knob changes the radius, and a drag on the pen
    /// draws: drawCompassDown when it starts, drawCompassMove with the arc drawn so far, and
    /// drawCompassUp with the finished arc and the compass's box on the board. The compass covers
    /// its parent from (0,0), so its own coordinates, in which the arc is given, are the parent's
    /// (the board's). A full turn gives the whole circle, a press without a turn an empty arc.
    /// </summary>
    public class ControlCompass : UserControl
    {
        public delegate void DeleteHandler(ControlCompass cc);
        public event DeleteHandler deleteClick;
        public delegate void CompassDownHandler();
        public event CompassDownHandler drawCompassDown;
        public delegate void CompassMoveHandler(Geometry arc);
        public event CompassMoveHandler drawCompassMove;
        public delegate void CompassUpHandler(Geometry arc, double left, double top, double width, double height);
        public event CompassUpHandler drawCompassUp;

        private const double MIN_RADIUS = 40;
        private readonly Canvas body = new Canvas();
        private readonly Ellipse needle = new Ellipse { Width = 16, Height = 16, Fill = Brushes.DimGray, Tag = "move", Cursor = Cursors.SizeAll };
        private readonly Line leg = new Line { Stroke = Brushes.SteelBlue, StrokeThickness = 10, Tag = "move", Cursor = Cursors.SizeAll };
        private readonly Rectangle knob = new Rectangle { Width = 20, Height = 20, Fill = Brushes.Orange, Tag = "radius", Cursor = Cursors.Hand };
        private readonly Ellipse pen = new Ellipse { Width = 28, Height = 28, Fill = Brushes.IndianRed, Tag = "draw", Cursor = Cursors.Pen };
        private readonly Grid delete = new Grid { Width = 28, Height = 28, Background = Brushes.IndianRed, Tag = "delete", Cursor = Cursors.Hand };

        // Needle position (parent coordinates), radius, and the pen's angle in degrees (clockwise
        // from the positive x axis, as on screen).
        private double cx, cy, radius = 150, angle = 0;
        private string drag;
        private Point last;
        private double startAngle, sweep;

        /// <summary>
        /// The compass covers its parent (transparent, so only its parts take presses) and starts
        /// in the middle; each further compass (num) 30 px lower and further right.
        /// </summary>
        public ControlCompass(double parentWidth, double parentHeight, int num)
        {
            Width = parentWidth;
            Height = parentHeight;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            cx = parentWidth / 2 - radius / 2 + num * 30;
            cy = parentHeight / 2 + num * 30;
            delete.Children.Add(new TextBlock { Text = "×", Foreground = Brushes.White, FontSize = 18, IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
            body.Children.Add(leg);
            body.Children.Add(needle);
            body.Children.Add(knob);
            body.Children.Add(pen);
            body.Children.Add(delete);
            Content = body;
            Layout();
            MouseDown += OnDown;
            MouseMove += OnMove;
            MouseUp += OnUp;
        }

        /// <summary>
        /// Shifts the compass by the same offset as the board, so that it stays over the same ink.
        /// </summary>
        public void ToMove(double offsetX, double offsetY)
        {
            cx += offsetX;
            cy += offsetY;
            Layout();
        }

        private Point At(double deg)
        {
            double a = deg * Math.PI / 180;
            return new Point(cx + radius * Math.Cos(a), cy + radius * Math.Sin(a));
        }

        private void Layout()
        {
            Point tip = At(angle), middle = new Point((cx + tip.X) / 2, (cy + tip.Y) / 2);
            leg.X1 = cx; leg.Y1 = cy; leg.X2 = tip.X; leg.Y2 = tip.Y;
            Place(needle, cx, cy);
            Place(knob, middle.X, middle.Y);
            Place(pen, tip.X, tip.Y);
            Place(delete, cx - 30, cy - 30);
        }

        private static void Place(FrameworkElement element, double x, double y)
        {
            Canvas.SetLeft(element, x - element.Width / 2);
            Canvas.SetTop(element, y - element.Height / 2);
        }

        /// <summary>
        /// The arc from startAngle over sweep degrees; a full turn or more is the circle.
        /// </summary>
        private Geometry Arc()
        {
            if (Math.Abs(sweep) >= 360)
                return new EllipseGeometry(new Point(cx, cy), radius, radius);
            PathFigure figure = new PathFigure { StartPoint = At(startAngle) };
            figure.Segments.Add(new ArcSegment(At(startAngle + sweep), new Size(radius, radius), 0, Math.Abs(sweep) > 180,
                sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
            return new PathGeometry(new[] { figure });
        }

        private double PointerAngle(Point p)
        {
            return Math.Atan2(p.Y - cy, p.X - cx) * 180 / Math.PI;
        }

        private void OnDown(object sender, MouseButtonEventArgs e)
        {
            drag = (e.OriginalSource as FrameworkElement)?.Tag as string;
            if (drag == null)
                return;
            e.Handled = true;
            if (drag == "delete")
            {
                drag = null;
                deleteClick?.Invoke(this);
                return;
            }
            last = e.GetPosition(this);
            if (drag == "draw")
            {
                startAngle = angle;
                sweep = 0;
                drawCompassDown?.Invoke();
            }
            CaptureMouse();
        }

        private void OnMove(object sender, MouseEventArgs e)
        {
            if (drag == null)
                return;
            e.Handled = true;
            Point p = e.GetPosition(this);
            if (drag == "move")
            {
                cx += p.X - last.X;
                cy += p.Y - last.Y;
            }
            else if (drag == "radius")
            {
                // The knob sits halfway along the leg.
                radius = Math.Max(MIN_RADIUS, 2 * (p - new Point(cx, cy)).Length);
            }
            else
            {
                // The step is taken the short way round, so crossing ±180° does not jump.
                double step = PointerAngle(p) - angle;
                step -= 360 * Math.Round(step / 360);
                sweep = Math.Max(-360, Math.Min(360, sweep + step));
                angle += step;
                drawCompassMove?.Invoke(Arc());
            }
            last = p;
            Layout();
        }

        private void OnUp(object sender, MouseButtonEventArgs e)
        {
            if (drag == null)
                return;
            e.Handled = true;
            if (drag == "draw")
            {
                drawCompassUp?.Invoke(sweep == 0 ? Geometry.Empty : Arc(), 0, 0, Width, Height);
            }
            drag = null;
            ReleaseMouseCapture();
        }
    }
}
