using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tool
{
    /// <summary>
    /// What the ruler, the set squares and the protractor share. The tool lies on the board's
    /// TeachTool_Parent: a drag on its body moves it, a drag on the round handle turns it about its
    /// centre, the × removes it, and a drag along one of its drawing edges raises drawLineDown /
    /// drawLineMove / drawLineUp with the point on that edge in the parent's (the board's)
    /// coordinates, so the board draws a straight line along the edge.
    /// </summary>
    public abstract class TeachToolBase : UserControl
    {
        public delegate void DrawLineHandler(Point point);
        public event DrawLineHandler drawLineDown;
        public event DrawLineHandler drawLineMove;
        public event DrawLineHandler drawLineUp;

        protected static readonly Brush BodyBrush = new SolidColorBrush(Color.FromArgb(0x60, 0x9C, 0xD2, 0xF5));
        protected static readonly Brush MarkBrush = Brushes.Black;

        /// <summary>The tool's drawing, in its own coordinates (0,0)-(Width,Height).</summary>
        protected readonly Canvas Body = new Canvas();

        private readonly TranslateTransform move = new TranslateTransform();
        private readonly RotateTransform turn = new RotateTransform();
        private enum DragKind { None, Move, Turn, Line }
        private DragKind drag = DragKind.None;
        // Last pointer position, in the parent's coordinates.
        private Point last;
        // The drawing edge in use, in the tool's coordinates.
        private Point edgeA, edgeB;

        /// <summary>
        /// The tool starts in the middle of a parent of the given size; each further tool of one kind
        /// (num) lies 30 px lower and further right, so that none hides another.
        /// </summary>
        protected TeachToolBase(double parentWidth, double parentHeight, double width, double height, int num)
        {
            Width = width;
            Height = height;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            turn.CenterX = width / 2;
            turn.CenterY = height / 2;
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(turn);
            transform.Children.Add(move);
            RenderTransform = transform;
            move.X = (parentWidth - width) / 2 + num * 30;
            move.Y = (parentHeight - height) / 2 + num * 30;
            Content = Body;
            MouseDown += OnToolDown;
            MouseMove += OnToolMove;
            MouseUp += OnToolUp;
        }

        /// <summary>
        /// Shifts the tool by the same offset as the board, so that it stays over the same ink.
        /// </summary>
        public void ToMove(double offsetX, double offsetY)
        {
            move.X += offsetX;
            move.Y += offsetY;
        }

        /// <summary>Raises the tool's own deleteClick.</summary>
        protected abstract void OnDelete();

        protected void Add(UIElement element, double left, double top)
        {
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            Body.Children.Add(element);
        }

        protected void AddMark(double x1, double y1, double x2, double y2)
        {
            Body.Children.Add(new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = MarkBrush, StrokeThickness = 1, IsHitTestVisible = false });
        }

        protected void AddText(string text, double left, double top)
        {
            Add(new TextBlock { Text = text, FontSize = 12, Foreground = MarkBrush, IsHitTestVisible = false }, left, top);
        }

        /// <summary>
        /// A drawing edge from a to b: a band along it takes the presses that draw.
        /// </summary>
        protected void AddEdge(Point a, Point b)
        {
            Body.Children.Add(new Line
            {
                X1 = a.X, Y1 = a.Y, X2 = b.X, Y2 = b.Y,
                Stroke = new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x64, 0xC8)),
                StrokeThickness = 14,
                Cursor = Cursors.Pen,
                Tag = new Point[] { a, b }
            });
        }

        /// <summary>
        /// The × that removes the tool and the round handle that turns it.
        /// </summary>
        protected void AddHandles(Point deleteAt, Point turnAt)
        {
            Grid delete = new Grid { Width = 28, Height = 28, Background = Brushes.IndianRed, Tag = "delete", Cursor = Cursors.Hand };
            delete.Children.Add(new TextBlock { Text = "×", Foreground = Brushes.White, FontSize = 18, IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
            Add(delete, deleteAt.X - 14, deleteAt.Y - 14);
            Add(new Ellipse { Width = 28, Height = 28, Fill = Brushes.SteelBlue, Tag = "turn", Cursor = Cursors.Hand }, turnAt.X - 14, turnAt.Y - 14);
        }

        private void OnToolDown(object sender, MouseButtonEventArgs e)
        {
            UIElement parent = Parent as UIElement;
            if (parent == null)
                return;
            e.Handled = true;
            object tag = (e.OriginalSource as FrameworkElement)?.Tag;
            if ("delete".Equals(tag))
            {
                OnDelete();
                return;
            }
            last = e.GetPosition(parent);
            if (tag is Point[] edge)
            {
                edgeA = edge[0];
                edgeB = edge[1];
                drag = DragKind.Line;
                drawLineDown?.Invoke(EdgePoint(e));
            }
            else
            {
                drag = "turn".Equals(tag) ? DragKind.Turn : DragKind.Move;
            }
            CaptureMouse();
        }

        private void OnToolMove(object sender, MouseEventArgs e)
        {
            UIElement parent = Parent as UIElement;
            if (drag == DragKind.None || parent == null)
                return;
            e.Handled = true;
            Point p = e.GetPosition(parent);
            if (drag == DragKind.Move)
            {
                move.X += p.X - last.X;
                move.Y += p.Y - last.Y;
            }
            else if (drag == DragKind.Turn)
            {
                Point c = TranslatePoint(new Point(Width / 2, Height / 2), parent);
                turn.Angle += Angle(c, p) - Angle(c, last);
            }
            else
            {
                drawLineMove?.Invoke(EdgePoint(e));
            }
            last = p;
        }

        private void OnToolUp(object sender, MouseButtonEventArgs e)
        {
            if (drag == DragKind.None)
                return;
            e.Handled = true;
            if (drag == DragKind.Line && Parent is UIElement)
            {
                drawLineUp?.Invoke(EdgePoint(e));
            }
            drag = DragKind.None;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// The pointer projected onto the drawing edge (kept between its ends), in the parent's
        /// coordinates.
        /// </summary>
        private Point EdgePoint(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            Vector ab = edgeB - edgeA;
            double t = ab.LengthSquared == 0 ? 0 : Vector.Multiply(p - edgeA, ab) / ab.LengthSquared;
            t = Math.Max(0, Math.Min(1, t));
            return TranslatePoint(edgeA + t * ab, (UIElement)Parent);
        }

        private static double Angle(Point centre, Point p)
        {
            return Math.Atan2(p.Y - centre.Y, p.X - centre.X) * 180 / Math.PI;
        }
    }
}
