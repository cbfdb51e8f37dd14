/*
 * Holds one figure's shape kind, the operation applied to it, a pen width, a name and a transform
 * matrix in plain settable properties and fields, none of which check their values.
 */
using static ZalvaLor.GardeFenInkCanvas;

namespace ZalvaLor {
    public class FigureItem {
        public enum FigureType { Invalid, Triangle, Square, Rectangle, Circle, Ellipse };
        public System.Windows.Media.Matrix MoveMatrix;

        /// <summary>
        /// Stays Invalid until a shape kind is assigned.
        /// </summary>
        private FigureType figure = FigureType.Invalid;
        public FigureType Figure {
            get { return figure; }
            set { figure = value; }
        }
        public enum FigureOperate { Add, Remove, Move, Scale, Flip };
        /// <summary>
        /// Defaults to Add when no operation is set.
        /// </summary>
        private FigureOperate operate = FigureOperate.Add;
        public FigureOperate Operate {
            get { return operate; }
            set { operate = value; }
        }
        private PENWIDTH penWidth;
        public PENWIDTH PenWidth {
            get { return penWidth; }
            set { penWidth = value; }
        }

        private string name;
        public string Name {
            get { return name; }
            set { name = value; }
        }
    }
}
