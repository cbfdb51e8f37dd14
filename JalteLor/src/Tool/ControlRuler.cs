/*
 * Draws a 600 × 90 ruler on TeachToolBase: the body, marks hanging from the top side, one drawing
 * edge on that side and the handles near the lower edge; the × raises deleteClick with the ruler.
 */
using System.Windows;
using System.Windows.Shapes;

namespace Tool
{
    /// <summary>
    /// 直尺: a 600 px ruler with a mark every 10 px and a number every 50 px; its upper edge draws.
    /// </summary>
    public class ControlRuler : TeachToolBase
    {
        public delegate void DeleteHandler(ControlRuler cr);
        public event DeleteHandler deleteClick;

        private const double LENGTH = 600, BREADTH = 90;

        public ControlRuler(double parentWidth, double parentHeight, int num)
            : base(parentWidth, parentHeight, LENGTH, BREADTH, num)
        {
            Add(new Rectangle { Width = LENGTH, Height = BREADTH, Fill = BodyBrush, Stroke = MarkBrush }, 0, 0);
            for (int x = 10; x < LENGTH; x += 10)
            {
                AddMark(x, 0, x, x % 50 == 0 ? 20 : 10);
                if (x % 50 == 0)
                    AddText((x / 50).ToString(), x - 4, 22);
            }
            AddEdge(new Point(0, 0), new Point(LENGTH, 0));
            AddHandles(new Point(24, BREADTH - 22), new Point(LENGTH - 24, BREADTH - 22));
        }

        protected override void OnDelete()
        {
            deleteClick?.Invoke(this);
        }
    }
}
