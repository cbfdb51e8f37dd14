/*
 * Plain data holder that pairs touch points and plain points with the eraser's width and height.
 */
using System.Collections.Generic;
using System.Windows;

namespace ZalvaLor.Touch
{
    public class EraseItem
    {
        public List<HiTouchPoint> TouchPoints { get; set; }
        public List<Point> Points { get; set; }
        public double EraserWidth { get; set; }
        public double EraserHeight { get; set; }
    }
}
