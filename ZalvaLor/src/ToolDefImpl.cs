/*
 * Keeps the undo and redo records for the board and applies pans and zooms to everything a page
 * holds. Records are kept twice: per page in undoList and redoList, keyed by page index, and
 * board-wide in history and redoHistory in the order they were made. Undo and Redo move the newest
 * board record between the two board stacks, and MoveLast moves the same object between the page
 * lists. AddUndo snapshots a page's strokes, pictures, grids, texture prints and figures into one
 * record. Move and ZoomOutZoomIn change stroke points in place and rebuild each Path's geometry,
 * picking render transforms or margins for pictures by GardeFenInkCanvas.isCanRotate.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZalvaLor
{
    public class ToolDefImpl : ToolDef
    {
        /// <summary>
        /// Per-page undo records keyed by page index, with the newest last; each one is also held
        /// in history.
        /// </summary>
        private Dictionary<int, List<OperationColletion>> undoList = new Dictionary<int, List<OperationColletion>>();
        /// <summary>
        /// The same records over the whole board in the order they were made, plus the page
        /// records; the newest is last.
        /// </summary>
        private List<OperationColletion> history = new List<OperationColletion>();
        /// <summary>
        /// Board-wide redo stack: Undo pushes onto its end and Redo pops from it.
        /// </summary>
        private List<OperationColletion> redoHistory = new List<OperationColletion>();
        /// <summary>
        /// Returns the newest board record, or a new empty record when history is empty, so callers
        /// never receive null.
        /// </summary>
        public OperationColletion UndoStrokeCollection
        {
            get { if (history.Count == 0) { return new OperationColletion(); } else { return history.Last(); } }
        }
        /// <summary>
        /// Per-page redo records keyed by page index, filled by MoveLast and Undo(int).
        /// </summary>
        private Dictionary<int, List<OperationColletion>> redoList = new Dictionary<int, List<OperationColletion>>();
        /// <summary>
        /// Same as UndoStrokeCollection, but reads the board redo stack.
        /// </summary>
        public OperationColletion GetRedoLast
        {
            get { if (redoHistory.Count == 0) { return new OperationColletion(); } else { return redoHistory.Last(); } }
        }
        /// <summary>
        /// Pans a page by (offsetX, offsetY). It first makes strokes and Paths match one to one by
        /// strokeNum, then translates strokes, grids and pictures.
        /// </summary>
        public void Move(PathGrid pathGrid, List<ExcelGrid> excel_grids, double offsetX, double offsetY)
        {
            // Texture prints and stock figures move with the page.
            GardeFenInkCanvas.TransformBoardItems(pathGrid, new System.Windows.Media.Matrix(1, 0, 0, 1, offsetX, offsetY));
            // Runs on the page's dispatcher. The loops after it look up pathGrid.paths by
            // strokeNum and would throw KeyNotFoundException for a stroke left without a Path.
            pathGrid.Dispatcher.Invoke(() =>
            {
                // 清除多余的
                int cnt = pathGrid.strokes.Count;
                // Walks backwards so that RemoveAt does not shift strokes that have not been
                // visited yet.
                for (int i = cnt - 1; i >= 0; i--)
                {
                    string strokenum = string.Empty;
                    if (pathGrid.strokes[i] is MyStroke)
                    {
                        strokenum = ((MyStroke)pathGrid.strokes[i]).strokeNum;
                    }
                    else if (pathGrid.strokes[i] is FigureStroke)
                    {
                        strokenum = ((FigureStroke)pathGrid.strokes[i]).strokeNum;
                    }
                    if (!pathGrid.paths.ContainsKey(strokenum))
                    {
                        pathGrid.strokes.RemoveAt(i);
                    }
                }
                // 如erase出本来没有的
                for (int i = 0; i < pathGrid.paths.Values.Count; i++)
                {
                    // ElementAt walks the values again on each pass. After a removal, i-- makes
                    // the next pass read the value that moved up into the same position.
                    var d = pathGrid.paths.Values.ElementAt(i);
                    int strokeCnt = pathGrid.strokes.Count;
                    var b = false;
                    for (int j = 0; j < strokeCnt; j++)
                    {
                        string strokenum = string.Empty;
                        if (pathGrid.strokes[j] is MyStroke)
                        {
                            strokenum = ((MyStroke)pathGrid.strokes[j]).strokeNum;
                        }
                        else if (pathGrid.strokes[j] is FigureStroke)
                        {
                            strokenum = ((FigureStroke)pathGrid.strokes[j]).strokeNum;
                        }
                        if (d.Name == strokenum)
                        {
                            b = true;
                            break;
                        }
                    }
                    // A Path whose name matches no stroke is removed from both the visual children
                    // and the dictionary.
                    if (!b)
                    {
                        pathGrid.Children.Remove(pathGrid.paths[d.Name]);
                        pathGrid.paths.Remove(d.Name);
                        i--;
                    }
                }
            });
            // 处理笔划
            foreach (Stroke stroke_ in pathGrid.strokes)
            {
                if (stroke_ is MyStroke)
                {
                    MyStroke myStroke_ = stroke_ as MyStroke;
                    string num = myStroke_.strokeNum;
                    Path path = pathGrid.paths[num];
                    // In WPF default(Matrix) is the identity, so after Translate it is a pure
                    // shift. For example, an offset of (10, -5) moves the point (100, 100) to
                    // (110, 95).
                    Matrix matrix4 = default(Matrix);
                    matrix4.Translate(offsetX, offsetY);
                    // With applyToStylusTip false only the stylus points move; getPathGeometry
                    // then rebuilds the drawn outline from them.
                    myStroke_.Transform(matrix4, false);
                    path.Data = myStroke_.getPathGeometry();
                }
                else if (stroke_ is FigureStroke)
                {
                    FigureStroke fStroke_ = stroke_ as FigureStroke;
                    string num = fStroke_.strokeNum;
                    Path path = pathGrid.paths[num];
                    Matrix matrix4 = default(Matrix);
                    matrix4.Translate(offsetX, offsetY);
                    fStroke_.Transform(matrix4, false);
                    // Without rotation a circle's CenterPoint is shifted here by hand, by the same
                    // offset as its points.
                    if (fStroke_.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)
                    {
                        if(!GardeFenInkCanvas.isCanRotate){
                            fStroke_.CenterPoint = new Point(fStroke_.CenterPoint.X + offsetX, fStroke_.CenterPoint.Y + offsetY);
                        }
                    }
                    // With rotation the geometry is built through the translation matrix; without
                    // it, through a fresh identity matrix from the points already moved.
                    if (GardeFenInkCanvas.isCanRotate)
                    {
                        path.Data = fStroke_.getGeometry(matrix4);
                    }
                    else
                    {
                        path.Data = fStroke_.getGeometry(new Matrix());
                    }
                }
                else
                {
                    LogHelper.Info("unknown stroke type");
                }
            }
            // 处理EXCEL格子
            foreach (ExcelGrid grid in excel_grids)
            {
                // A grid is placed by its left/top margin with Left/Top alignment, so adding the
                // offset to the margin moves it. LeftTop is kept in step because ZoomOutZoomIn
                // rebuilds the margin from it.
                grid.Margin = new Thickness(grid.Margin.Left + offsetX, grid.Margin.Top + offsetY, 0, 0);
                grid.HorizontalAlignment = HorizontalAlignment.Left;
                grid.VerticalAlignment = VerticalAlignment.Top;
                grid.LeftTop = new Point(grid.LeftTop.X + offsetX, grid.LeftTop.Y + offsetY);

                // Each stroke inside the grid gets the same translation.
                foreach (MyStroke gridStroke in grid.strokes)
                {
                    string name = gridStroke.strokeNum;
                    Path path = grid.paths[name];
                    Matrix matrix = default(Matrix);
                    matrix.Translate(offsetX, offsetY);
                    gridStroke.Transform(matrix, false);
                }
            }
            // 处理图片
            if (GardeFenInkCanvas.isCanRotate)
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    var m = imgClass as ImgClass;
                    var tranform = m.Img.RenderTransform;
                    Matrix matrix = new System.Windows.Media.Matrix(tranform.Value.M11, tranform.Value.M12, tranform.Value.M21, tranform.Value.M22, tranform.Value.OffsetX + offsetX, tranform.Value.OffsetY + offsetY);
                    MatrixTransform newT = new MatrixTransform();
                    newT.Matrix = matrix;
                    m.Img.RenderTransform = newT;
                    m.Center = new Point(m.Center.X + offsetX, m.Center.Y + offsetY);
                }
            }
            else
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    var m = imgClass as ImgClass;
                    
                    m.Img.Margin = new Thickness(m.Img.Margin.Left + offsetX, m.Img.Margin.Top + offsetY, 0, 0);
                    m.Img.HorizontalAlignment = HorizontalAlignment.Left;
                    m.Img.VerticalAlignment = VerticalAlignment.Top;
                    m.Center = new Point(m.Center.X + offsetX, m.Center.Y + offsetY);
                }
            }
        }
        /// <summary>
        /// Zooms about center by scale. The matrix (scale, 0, 0, scale, cx - scale*cx, cy -
        /// scale*cy) keeps center fixed; for example, scale 2 about (100, 100) maps (150, 100) to
        /// (200, 100).
        /// </summary>
        public void ZoomOutZoomIn(PathGrid pathGrid, List<ExcelGrid> excel_grids, double scale, Point center)
        {
            GardeFenInkCanvas.TransformBoardItems(pathGrid, new System.Windows.Media.Matrix(scale, 0, 0, scale, center.X - scale * center.X, center.Y - scale * center.Y));
            foreach (Stroke stroke_ in pathGrid.strokes)
            {
                if (stroke_ is MyStroke)
                {
                    MyStroke myStroke_ = stroke_ as MyStroke;
                    string num = myStroke_.strokeNum;
                    Path path = pathGrid.paths[num];
                    Matrix matrix = default(Matrix);
                    // ScaleAt on the identity matrix gives that same matrix, with M11 and M22 both
                    // equal to scale.
                    matrix.ScaleAt(scale, scale, center.X, center.Y);
                    myStroke_.Transform(matrix, false);
                    // Per-point touch sizes are scaled along with the points before the outline is
                    // rebuilt.
                    if (myStroke_.tpSizeList != null)
                    {
                        foreach (TouchPonitSize tPointSize in myStroke_.tpSizeList)
                        {
                            tPointSize.Width *= scale;
                            tPointSize.Height *= scale;
                        }
                    }
                    path.Data = myStroke_.getPathGeometry();
                }
                else if (stroke_ is FigureStroke)
                {
                    FigureStroke fStroke_ = stroke_ as FigureStroke;
                    string num = fStroke_.strokeNum;
                    Path path = pathGrid.paths[num];
                    Matrix matrix = default(Matrix);
                    matrix.ScaleAt(scale, scale, center.X, center.Y);
                    fStroke_.Transform(matrix, false);
                    // The figure's pen size is scaled and then clamped to the DrawingAttributes
                    // limits, because setting a value outside them throws. For example, a width of
                    // 4 at scale 0.5 becomes 2.
                    double w = fStroke_.DrawingAttributes.Width * scale;
                    double h = fStroke_.DrawingAttributes.Height * scale;
                    w = w > DrawingAttributes.MaxWidth ? DrawingAttributes.MaxWidth : w;
                    w = w < DrawingAttributes.MinWidth ? DrawingAttributes.MinWidth : w;
                    h = h > DrawingAttributes.MaxHeight ? DrawingAttributes.MaxHeight : h;
                    h = h < DrawingAttributes.MinHeight ? DrawingAttributes.MinHeight : h;
                    fStroke_.DrawingAttributes.Width = w;
                    fStroke_.DrawingAttributes.Height = h;
                    // A circle without rotation keeps its own CenterPoint and radii, so they are
                    // scaled by the same matrix.
                    if (fStroke_.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)
                    {
                        if (!GardeFenInkCanvas.isCanRotate)
                        {
                            fStroke_.CenterPoint = matrix.Transform(fStroke_.CenterPoint);
                            fStroke_.XRadius *= matrix.M11;
                            fStroke_.YRadius *= matrix.M22;
                        }
                    }
                    if (GardeFenInkCanvas.isCanRotate)
                    {
                        path.Data = fStroke_.getGeometry(matrix);
                    }
                    else
                    {
                        path.Data = fStroke_.getGeometry(new Matrix());
                    }
                }
            }
            // 放大缩小EXCEL格子
            foreach (ExcelGrid grid in excel_grids)
            {
                // Grid width and height are multiplied by M11 and M22, which both equal scale.
                Matrix matrix = default(Matrix);
                matrix.ScaleAt(scale, scale, center.X, center.Y);
                grid.Width *= matrix.M11;
                grid.Height *= matrix.M22;

                grid.MWidth *= scale;
                grid.MHeight *= scale;

                int rowCount = grid.RowDefinitions.Count;
                int colCount = grid.ColumnDefinitions.Count;
                // Row heights and column widths are rebuilt as absolute GridLengths from their
                // numeric Value. For example, a 40-pixel row at scale 1.5 becomes 60.
                for (int i = 0; i < rowCount; i++)
                {
                    double rowHeight = grid.RowDefinitions[i].Height.Value;
                    rowHeight *= matrix.M22;
                    grid.RowDefinitions[i].Height = new GridLength(rowHeight);
                }
                for (int j = 0; j < colCount; j++)
                {
                    double colWidth = grid.ColumnDefinitions[j].Width.Value;
                    colWidth *= matrix.M11;
                    grid.ColumnDefinitions[j].Width = new GridLength(colWidth);
                }
                // LeftTop is mapped through the zoom and the margin is rebuilt from it, so the
                // grid's corner moves relative to the zoom centre.
                grid.LeftTop = matrix.Transform(grid.LeftTop);
                grid.Margin = new Thickness(grid.LeftTop.X, grid.LeftTop.Y, 0, 0);
                grid.HorizontalAlignment = HorizontalAlignment.Left;
                grid.VerticalAlignment = VerticalAlignment.Top;

                grid.GRID_BOARD_WIDTH *= scale;

                // The strokes are cloned and the grid cleared first. Then each scaled clone has
                // its old Path removed and is passed to drawPath with its row and column. An
                // exception is logged and ends the loop for that grid only.
                try
                {
                    StrokeCollection strokeCollection = grid.strokes.Clone();
                    grid.strokes.Clear();
                    foreach (MyStroke stroke_ in strokeCollection)
                    {
                        string num = stroke_.strokeNum;

                        matrix = default(Matrix);
                        matrix.ScaleAt(scale, scale, center.X, center.Y);
                        stroke_.Transform(matrix, false);

                        grid.Children.Remove(grid.paths[num]);

                        grid.paths.Remove(num);
                        grid.drawPath(stroke_, GardeFenInkCanvas.penStat, stroke_.RowIndex, stroke_.ColIndex);
                    }
                }
                catch (Exception ex)
                {

                    GlobalConst.SAGER_REC_LOG("ZoomOutZoomIn error : " + ex.Message);
                }
            }
            if (GardeFenInkCanvas.isCanRotate)
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    var m = imgClass as ImgClass;
                    Matrix matrix = default(Matrix);
                    matrix.ScaleAt(scale, scale, center.X, center.Y);
                    var tranform = m.Img.RenderTransform;

                    // This is the product of the old render transform and the zoom matrix, old
                    // first. The picture keeps its rotation and scale and is then scaled about
                    // center.
                    Matrix matrix2 = new System.Windows.Media.Matrix(tranform.Value.M11 * matrix.M11 + tranform.Value.M12 * matrix.M21, tranform.Value.M11 * matrix.M12 + tranform.Value.M12 * matrix.M22, tranform.Value.M21 * matrix.M11 + tranform.Value.M22 * matrix.M21, tranform.Value.M21 * matrix.M12 + tranform.Value.M22 * matrix.M22, tranform.Value.OffsetX * matrix.M11 + tranform.Value.OffsetY * matrix.M21 + matrix.OffsetX, tranform.Value.OffsetX * matrix.M12 + tranform.Value.OffsetY * matrix.M22 + matrix.OffsetY);
                    MatrixTransform newT = new MatrixTransform();
                    newT.Matrix = matrix2;
                    
                    m.Img.RenderTransform = newT;
                    // The centre is mapped through the new scale only, as it already holds the current position.
                    m.Center = matrix.Transform(m.Center);
                }
            }
            else
            {
                // Without rotation the picture's size is scaled and its margin recomputed to
                // centre it on the mapped Center. For example, a 100-wide image centred at x=300,
                // zoomed by 2 about x=100, becomes 200 wide, centred at 500, with a left margin of
                // 400.
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    var m = imgClass as ImgClass;
                    Matrix matrix = default(Matrix);
                    matrix.ScaleAt(scale, scale, center.X, center.Y);

                    m.Img.Width *= matrix.M11;
                    m.Img.Height *= matrix.M22;
                    m.Center = matrix.Transform(m.Center);
                    m.Img.Margin = new Thickness(m.Center.X - m.Img.Width / 2, m.Center.Y - m.Img.Height / 2, 0, 0);
                    m.Img.HorizontalAlignment = HorizontalAlignment.Left;
                    m.Img.VerticalAlignment = VerticalAlignment.Top;
                }
            }
        }

        /// <summary>
        /// True only when the page has an undo list with at least one record.
        /// </summary>
        public bool CanUndo(int pageIndex)
        {
            if (!(undoList.Count > 0))
            {
                return false;
            }
            if (!undoList.ContainsKey(pageIndex))
            {
                return false;
            }
            if (undoList[pageIndex].Count == 0) { return false; } else { return true; }
        }

        /// <summary>
        /// True only when the page has a redo list with at least one record.
        /// </summary>
        public bool CanRedo(int pageIndex)
        {
            if (!(redoList.Count > 0))
            {
                return false;
            }
            if (!redoList.ContainsKey(pageIndex))
            {
                return false;
            }
            if (redoList[pageIndex].Count == 0) { return false; } else { return true; }
        }

        /// <summary>
        /// Creates the page's list on first use, then adds the record to both the page list and the
        /// board history, so the same object sits in both.
        /// </summary>
        public void AddUndoCollection(int pageIndex, OperationColletion oc)
        {
            if (undoList.Count == 0 || !undoList.ContainsKey(pageIndex)) undoList.Add(pageIndex, new List<OperationColletion>());
            undoList[pageIndex].Add(oc);
            history.Add(oc);
        }

        /// <summary>
        /// Page-level records go only into the board history. No page list holds them, so MoveLast
        /// finds nothing to move for them.
        /// </summary>
        public void AddUndoPage(PathGrid pathGrid, string type, int gridNum)
        {
            history.Add(new OperationColletion { pathGrid = pathGrid, type = type, gridNum = gridNum });
        }

        /// <summary>
        /// Scans from the newest record back for one on this page whose type is neither "ADD" nor
        /// "DELETE". Returns null when there is none.
        /// </summary>
        public OperationColletion getLastPage(PathGrid pathGrid)
        {
            for (int i = history.Count - 1; i >= 0; i--)
            {
                OperationColletion oc = history[i];
                if (oc.pathGrid == pathGrid && oc.type != "ADD" && oc.type != "DELETE")
                {
                    return oc;
                }
            }
            return null;
        }

        /// <summary>
        /// Board-wide check that does not depend on any page.
        /// </summary>
        public bool CanUndo()
        {
            return history.Count > 0;
        }

        public bool CanRedo()
        {
            return redoHistory.Count > 0;
        }

        /// <summary>
        /// Empties the board redo stack and every page's redo list.
        /// </summary>
        public void CleanRedo()
        {
            redoHistory.Clear();
            redoList.Clear();
        }

        /// <summary>
        /// Empties the board history and every page's undo list.
        /// </summary>
        public void CleanUndo()
        {
            history.Clear();
            undoList.Clear();
        }

        /// <summary>
        /// Moves the newest record of the board onto the redo stack, and a content record also
        /// from its page's undo list to the page's redo list.
        /// </summary>
        public bool Undo()
        {
            if (history.Count == 0)
            {
                return false;
            }
            OperationColletion oc = history.Last();
            history.RemoveAt(history.Count - 1);
            redoHistory.Add(oc);
            MoveLast(undoList, redoList, oc);
            return true;
        }

        /// <summary>
        /// The reverse of Undo: it pops the newest redo record back onto history and moves it back
        /// into its page's undo list.
        /// </summary>
        public bool Redo()
        {
            if (redoHistory.Count == 0)
            {
                return false;
            }
            OperationColletion oc = redoHistory.Last();
            redoHistory.RemoveAt(redoHistory.Count - 1);
            history.Add(oc);
            MoveLast(redoList, undoList, oc);
            return true;
        }

        /// <summary>
        /// Moves oc from its page's list in from to the same page's list in to. It returns without
        /// any change when oc has no pathGrid, its page has no list, or Remove does not find it
        /// there, as happens for page records.
        /// </summary>
        private static void MoveLast(Dictionary<int, List<OperationColletion>> from, Dictionary<int, List<OperationColletion>> to, OperationColletion oc)
        {
            if (oc.pathGrid == null || !from.ContainsKey(oc.pathGrid.pageIndex) || !from[oc.pathGrid.pageIndex].Remove(oc))
            {
                return;
            }
            if (!to.ContainsKey(oc.pathGrid.pageIndex))
            {
                to.Add(oc.pathGrid.pageIndex, new List<OperationColletion>());
            }
            to[oc.pathGrid.pageIndex].Add(oc);
        }

        /// <summary>
        /// Builds a snapshot record. Strokes are cloned into a fresh collection. The grid, texture
        /// and figure lists are new lists over the same objects. Each picture gets a new ImgClass
        /// over the same Img, with its current render transform stored. The record is then filed
        /// under the page and in history.
        /// </summary>
        public void AddUndo(StrokeCollection strokeCollection, List<ImgClass> imgList, List<ExcelGrid> excel_grids, PathGrid pathGrid)
        {
            StrokeCollection newStrokeCollection = strokeCollection.Clone();
            StrokeCollection os = new StrokeCollection();
            OperationColletion oc = new OperationColletion();
            oc.strokeCollection = os;
            oc.pathGrid = pathGrid;
            List<ExcelGrid> egl = new List<ExcelGrid>();
            foreach (var eg in excel_grids) egl.Add(eg);
            oc.excel_grids = egl;
            List<ImgClass> il = new List<ImgClass>();
            // Each picture is recorded with its transform of now, which drawing the record puts back.
            foreach (var e in imgList) il.Add(new ImgClass(e.Center, e.Img, e.Bi) { imgMatrix = e.Img.RenderTransform.Value });
            oc.imageList = il;
            oc.wenLiList = new List<List<WenLiImage>>(pathGrid.wenLiList);
            oc.figureList = new List<RecFigureLib.ControlFigure>(pathGrid.figureList);
            foreach (Stroke s in newStrokeCollection) oc.strokeCollection.Add(s);
            AddUndoCollection(pathGrid.pageIndex, oc);
        }

        /// <summary>
        /// Clears the page's redo list and removes this page's records from the board redo stack,
        /// except "ADD" and "DELETE" records. Returns early when the page has no redo list.
        /// </summary>
        public void CleanRedo(int pageIndex)
        {
            if (redoList.Count == 0)
            {
                return;
            }
            if (!redoList.ContainsKey(pageIndex))
            {
                return;
            }
            if (redoList[pageIndex].Count != 0) redoList[pageIndex].Clear();
            redoHistory.RemoveAll(oc => oc.pathGrid != null && oc.pathGrid.pageIndex == pageIndex && oc.type != "ADD" && oc.type != "DELETE");
        }
        /// <summary>
        /// Clears only the page's undo list; the board history keeps the same records.
        /// </summary>
        public void CleanUndo(int pageIndex)
        {
            if (undoList.Count == 0)
            {
                return;
            }
            if (!undoList.ContainsKey(pageIndex))
            {
                return;
            }
            if (undoList[pageIndex].Count != 0) undoList[pageIndex].Clear();
        }
        /// <summary>
        /// Moves the page's newest undo record to its redo list without touching the board stacks.
        /// It expects a non-empty undo list for the page, which is what CanUndo(pageIndex) checks.
        /// </summary>
        public bool Undo(int pageIndex)
        {
            if(!redoList.ContainsKey(pageIndex))
            {
                redoList.Add(pageIndex, new List<OperationColletion>());
            }
            redoList[pageIndex].Add(undoList[pageIndex].Last());
            undoList[pageIndex].RemoveAt(undoList[pageIndex].Count - 1);
            return true;
        }

        /// <summary>
        /// Moves the page's newest redo record back to its undo list. It expects a non-empty redo
        /// list for the page, which is what CanRedo(pageIndex) checks.
        /// </summary>
        public bool Redo(int pageIndex)
        {
            if (!undoList.ContainsKey(pageIndex))
            {
                undoList.Add(pageIndex, new List<OperationColletion>());
            }
            undoList[pageIndex].Add(redoList[pageIndex].Last());
            redoList[pageIndex].RemoveAt(redoList[pageIndex].Count - 1);
            return true;
        }
    }
}
