/*
 * Plain data holder for a grid's settings: top-left point, cell width and height, line color and
 * border width, either set together by the first constructor or left at their defaults.
 */
using System.Windows;
using System.Windows.Media;

namespace ZalvaLor
{
    public class ExcelGridTool
    {
        public Color mColor;
        public double mWidth;
        public double MHeight;
        public Point left_top;
        public double mBoardWidth;

        public ExcelGridTool(Point lefttop, double w, double h, Color color, double mBoardWidth)
        {
            left_top = lefttop;
            mWidth = w;
            MHeight = h;
            mColor = color;
            this.mBoardWidth = mBoardWidth;
        }

        public ExcelGridTool()
        {
        }
    }
}
