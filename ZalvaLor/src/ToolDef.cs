using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Web.Script.Serialization;
using RecFigureLib;
using ZalvaLor.Util;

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
        /// <summary>
        /// The newest record of the board's history (all pages, page adds and deletes too), or an
        /// empty record when there is none.
        /// </summary>
        OperationColletion UndoStrokeCollection { get; }
        /// <summary>The record the next Redo() brings back, or an empty record.</summary>
        OperationColletion GetRedoLast { get; }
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
        /// <summary>
        /// Board-wide history, newest first, as the whiteboard's undo and redo buttons use it.
        /// </summary>
        bool CanUndo();
        bool CanRedo();
        void CleanRedo();
        void CleanUndo();
        bool Undo();
        bool Redo();
        /// <summary>Records that a page was added ("ADD") or deleted ("DELETE") at position gridNum.</summary>
        void AddUndoPage(PathGrid pathGrid, string type, int gridNum);
        /// <summary>The newest content record of the page, or null.</summary>
        OperationColletion getLastPage(PathGrid pathGrid);
    }
}
