/*
 * Plain data holder for a figure: a point, X and Y radii and a Matrix, either filled by the
 * four-argument constructor or left at their defaults by the empty one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalvaLor
{
    public class FigureTool
    {
        public double XRadius;
        public double YRadius;
        public Point point;
        public Matrix currMatrix;

        public FigureTool(Point point, double XRadius, double YRadius, Matrix matrix)
        {
            this.point = point;
            this.XRadius = XRadius;
            this.YRadius = YRadius;
            this.currMatrix = matrix;
        }

        public FigureTool()
        {
        }
    }
}
