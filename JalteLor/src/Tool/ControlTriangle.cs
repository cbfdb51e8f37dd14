/*
 * Draws a right-angled set square on TeachToolBase with marks along its bottom side, a drawing
 * edge on each side and the handles near the right angle; the × passes the type along with the
 * triangle to deleteClick.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tool
{
    /// <summary>
    /// 三角板: type 1 is the 45° set square, any other type the 30°/60° one. Each of its three
    /// sides draws.
    /// </summary>
    public class ControlTriangle : TeachToolBase
    {
        public delegate void DeleteHandler(ControlTriangle ct, int triangleType);
        public event DeleteHandler deleteClick;

        private const double LEG = 360;
        private readonly int triangleType;

        public ControlTriangle(double parentWidth, double parentHeight, int triangleType, int num)
            : base(parentWidth, parentHeight, LEG, SideHeight(triangleType), num)
        {
            this.triangleType = triangleType;
            // Worked out again here because the base constructor call cannot share a local with
            // the body.
            double h = SideHeight(triangleType);
            // Right angle at the lower left.
            Point top = new Point(0, 0), corner = new Point(0, h), end = new Point(LEG, h);
            Add(new Polygon { Points = new PointCollection { top, corner, end }, Fill = BodyBrush, Stroke = MarkBrush }, 0, 0);
            for (int x = 10; x < LEG; x += 10)
                AddMark(x, h, x, h - (x % 50 == 0 ? 16 : 8));
            AddEdge(top, corner);
            AddEdge(corner, end);
            AddEdge(end, top);
            AddHandles(new Point(30, h - 34), new Point(70, h - 34));
        }

        private static double SideHeight(int triangleType)
        {
            // Type 1 makes the height equal to the 360 px leg (45°); any other gives round(360 ·
            // tan 30°) = 208, so the angle at the far end is about 30° and at the top about 60°.
            return triangleType == 1 ? LEG : Math.Round(LEG * Math.Tan(Math.PI / 6));
        }

        protected override void OnDelete()
        {
            deleteClick?.Invoke(this, triangleType);
        }
    }
}
