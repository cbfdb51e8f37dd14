/*
 * Holds a static tool definition that its factory creates once for OperationClass. Also defines a
 * plain record that groups strokes, pictures, ExcelGrid and WenLiImage lists, figures, a PathGrid,
 * a type string and a page number.
 */
using System.Collections.Generic;
using System.Windows.Ink;

namespace ZalvaLor
{
    public class OperationClass
    {
        public static ToolDef toolDef = ToolDefFactory.CreateToolDef();
    }
    public class OperationColletion
    {
        public StrokeCollection strokeCollection;
        public List<ImgClass> imageList;
        public List<ExcelGrid> excel_grids;
        public List<List<WenLiImage>> wenLiList;
        public List<RecFigureLib.ControlFigure> figureList;
        public PathGrid pathGrid;
        public string type;
        /// <summary>Position of the page on the board, for page records ("ADD", "DELETE").</summary>
        public int gridNum;
    }
}
