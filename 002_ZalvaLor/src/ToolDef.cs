using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Web.Script.Serialization;
using ZalvaLor.WPF.Model;
using RecFigureLib;
using ZalvaLor.Util;
using ZalvaLor.Conf;
using ZalvaLor.Util.TYetD;

namespace ZalvaLor
{
    /// <summary>
    /// 实际被调用的操作工具，均没有具体的操作方法。调用前需要将具体操作工具给予该类。
    /// </summary>
    public interface ToolDef
    {
        /// <summary>
        /// Contract for per-page undo, redo and the pan and zoom that the touch code drives; an
        /// implementation must be assigned to OperationClass.toolDef before use.
        /// </summary>
        OperationColletion UndoStrokeCollection(int pageIndex);
        OperationColletion GetRedoLast(int pageIndex);
        void Move(PathGrid pathGrid,List<ExcelGrid> excel_grids,double offsetX, double offsetY);
        /// <summary>
        /// Receives the damped per-step factor and a centre point, not the total scale.
        /// </summary>
        void ZoomOutZoomIn(PathGrid pathGrid,List<ExcelGrid> excel_grids,double scale, Point center);
        bool CanUndo(int pageIndex);
        bool CanRedo(int pageIndex);
        void AddUndo(StrokeCollection strokeCollection, List<ImgClass> imgList, List<ExcelGrid> excel_grids, PathGrid pathGrid);
        void CleanRedo(int pageIndex);
        void CleanUndo(int pageIndex);
        bool Undo(int pageIndex);
        bool Redo(int pageIndex);
    }
}
