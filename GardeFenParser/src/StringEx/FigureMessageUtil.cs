/*
 * Encodes the figure of a PointItem into the fixed-width text message and parses it back. From
 * offset 27 the layout is three digits of figure type, three of operation, a 22-character name and
 * three of pen width, ending at 58. Only the Move operation adds six 8-character matrix values,
 * written and read through the caller's DoubleWrapper. OnFigureMessage and CreateFigureItem share
 * this field order, so a change to one must be matched in the other.
 */
namespace GardeFenParser.StringEx
{
    using ZalvaLor;
    using ZalvaLor.Area;
    using System.Text;
    using System.Windows.Media;

    internal class FigureMessageUtil
    {
        private const int STROKE_NAME_LEN = 22;

        private const int MOVE_LEN = 104;

        private const int FIGURE_BASE_LEN = 58;

        private static readonly int SPECIAL_START = 27;

        #region [ CreateFigureMessage ]

        /// <summary>
        /// Returns false and writes nothing when the item has no figure.
        /// </summary>
        public static bool OnFigureMessage(DoubleWrapper wraper, StringBuilder msg, PointItem item)
        {
            FigureItem figure = item.FigureInfo;
            if (null == figure) { return false; }

            CreateFigureMessage(msg, figure);

            if (FigureItem.FigureOperate.Move == figure.Operate)
            {
                CreateFigureMove(wraper, msg, figure);
            }

            return true;
        }

        private static void CreateFigureMessage(StringBuilder msg, FigureItem figure)
        {
            msg.Append(EnumUtil.GetEnumStr3(figure.Figure));
            msg.Append(EnumUtil.GetEnumStr3(figure.Operate));
            // The name is padded with spaces or cut to exactly 22 characters so the pen width and
            // matrix offsets do not move.
            string name = string.Format("{0,-22}", figure.Name);
            msg.Append(name.Substring(0, STROKE_NAME_LEN));
            msg.Append(EnumUtil.GetEnumStr3(figure.PenWidth));
        }

        private static void CreateFigureMove(DoubleWrapper wraper, StringBuilder msg, FigureItem figure)
        {
            Matrix matrix = figure.MoveMatrix;

            Append(wraper, msg, matrix.M11);
            Append(wraper, msg, matrix.M12);
            Append(wraper, msg, matrix.M21);
            Append(wraper, msg, matrix.M22);
            Append(wraper, msg, matrix.OffsetX);
            Append(wraper, msg, matrix.OffsetY);
        }

        private static void Append(DoubleWrapper wraper, StringBuilder msg, double val)
        {
            wraper.Init(val);
            wraper.To8String(msg);
        }
        #endregion


        #region [ CreateCmdString ]

        public static bool CreateFigureItem(DoubleWrapper wraper, string str, PointItem item)
        {
            // Strings shorter than 58 characters are rejected before item.FigureInfo is assigned.
            bool ret = (str.Length >= FIGURE_BASE_LEN);
            if (! ret) { return false; }

            FigureItem figure = new FigureItem();
            item.FigureInfo = figure;

            int begin = SPECIAL_START;
            var type = MessageUtil.GetIntBy3Char(str, begin);
            begin += 3;
            figure.Figure = (FigureItem.FigureType)type;

            var oper = MessageUtil.GetIntBy3Char(str, begin);
            begin += 3;

            // All 22 characters are kept, so the padding spaces added during encoding remain in
            // figure.Name.
            figure.Name = str.Substring(begin, STROKE_NAME_LEN);
            begin += STROKE_NAME_LEN;

            figure.Operate = (FigureItem.FigureOperate)oper;

            var penWidth = MessageUtil.GetIntBy3Char(str, begin);
            begin += 3;
            figure.PenWidth = (ZalvaLor.GardeFenInkCanvas.PENWIDTH)penWidth;

            // Non-Move figures end here, which matches OnFigureMessage writing a matrix only for
            // Move.
            if (FigureItem.FigureOperate.Move != figure.Operate) { return true; }

            // item.FigureInfo is already set at this point, so a string too short for the matrix
            // returns false while the item still holds a figure without its matrix.
            ret = AddMatrix(wraper, str, figure, begin);
            if (!ret) { return false; }

            return true;
        }
        #endregion


        #region [ Matrix ]

        /// <summary>
        /// The MOVE_LEN check is the only length test made up front. Each slot also passes through
        /// the bounds check in DoubleWrapper.Init and reads as 0.0 when that check fails.
        /// </summary>
        public static bool AddMatrix(DoubleWrapper wraper, string str, FigureItem figure, int begin)
        {
            if (str.Length < MOVE_LEN) { return false; }

            figure.MoveMatrix.M11 = GetDouble(wraper, str, begin);
            begin += 8;
            figure.MoveMatrix.M12 = GetDouble(wraper, str, begin);
            begin += 8;
            figure.MoveMatrix.M21 = GetDouble(wraper, str, begin);
            begin += 8;
            figure.MoveMatrix.M22 = GetDouble(wraper, str, begin);
            begin += 8;
            figure.MoveMatrix.OffsetX = GetDouble(wraper, str, begin);
            begin += 8;
            figure.MoveMatrix.OffsetY = GetDouble(wraper, str, begin);

            return true;
        }

        private static double GetDouble(DoubleWrapper wraper, string str, int begin)
        {
            bool ret = wraper.Init(str, begin);
            if (!ret) { return 0.0; }

            return wraper.Value;
        }
        #endregion
    }
}
