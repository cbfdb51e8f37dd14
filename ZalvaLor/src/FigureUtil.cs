/*
 * Converts between FigureItem.FigureType values, their display names and freshly built
 * FigureStroke presets. The string names link the three lookups, so a name must match across all
 * of them for a round trip to work.
 */
using System.Windows;

namespace ZalvaLor
{
    class FigureUtil
    {
        /// <summary>
        /// Unknown or unlisted enum values map to an empty string.
        /// </summary>
        public static string GetFigureName(FigureItem.FigureType type)
        {
            switch (type)
            {
                case FigureItem.FigureType.Triangle:
                    return "Triangle";
                case FigureItem.FigureType.Square:
                    return "Square";
                case FigureItem.FigureType.Rectangle:
                    return "Rectangle";
                case FigureItem.FigureType.Circle:
                    return "Circle";
                case FigureItem.FigureType.Ellipse:
                    return "Ellipse";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Each call returns a new FigureStroke from the matching factory. Unknown names, including
        /// the empty string from GetFigureName, return null.
        /// </summary>
        public static FigureStroke GetStroke(string type)
        {
            switch (type)
            {
                case "Triangle":
                    return FigureStroke.GetEquilateralTriangle();
                case "Square":
                    return FigureStroke.GetSquare();
                case "Rectangle":
                    return FigureStroke.GetRectangle();
                case "Circle":
                    return FigureStroke.GetCircle();
                case "Ellipse":
                    return FigureStroke.GetEllipse();
            }

            return null;
        }
        /// <summary>
        /// The reverse of GetFigureName; any unrecognized string gives FigureType.Invalid.
        /// </summary>
        public static FigureItem.FigureType GetType(string type)
        {
            switch (type)
            {
                case "Triangle":
                    return FigureItem.FigureType.Triangle;
                case "Square":
                    return FigureItem.FigureType.Square;
                case "Rectangle":
                    return FigureItem.FigureType.Rectangle;
                case "Circle":
                    return FigureItem.FigureType.Circle;
                case "Ellipse":
                    return FigureItem.FigureType.Ellipse;
            }

            return FigureItem.FigureType.Invalid;
        }
    }
}
