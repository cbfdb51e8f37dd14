/*
 * Applies page-wide move and zoom transforms to the strokes, figures, table grids and images of a
 * PathGrid, and carries undo and redo members that keep no history. Move first translates the
 * board items. It then uses the dispatcher to drop strokes that have no matching path and paths
 * that have no matching stroke. After that it shifts each stroke and rebuilds its path geometry.
 * ZoomOutZoomIn scales the same objects about a centre point and also resizes pen widths, table
 * rows and columns and images. Circle and image handling branch on GardeFenInkCanvas.isCanRotate:
 * in that mode offsets go into geometry matrices and render transforms, otherwise into centres,
 * radii and margins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using Common;

namespace ZalvaLor
{
    public class ToolDefNoUnDoReDo :ToolDef
    {
        private List<OperationColletion> undoList = new List<OperationColletion>();
        private List<OperationColletion> redoList = new List<OperationColletion>();
        /// <summary>
        /// Static, so the UndoStrokeCollection and GetRedoLast of every instance return this one
        /// shared object.
        /// </summary>
        private static OperationColletion redoUndoLast = new OperationColletion();

        /// <summary>
        /// Always returns the shared redoUndoLast.
        /// </summary>
        public OperationColletion UndoStrokeCollection
        {
            get { return redoUndoLast; }
        }
        public OperationColletion GetRedoLast
        {
            get { return redoUndoLast; }
        }

        /// <summary>
        /// Translates the whole page by (offsetX, offsetY). Stroke and figure coordinates change in
        /// place and each matching Path gets fresh geometry, so the ink and its visuals stay
        /// aligned.
        /// </summary>
        public void Move(PathGrid pathGrid, List<ExcelGrid> excel_grids, double offsetX, double offsetY)
        {
            // Texture prints and stock figures move with the page.
            GardeFenInkCanvas.TransformBoardItems(pathGrid, new System.Windows.Media.Matrix(1, 0, 0, 1, offsetX, offsetY));
            // The pruning runs through the grid's dispatcher so the strokes, the paths dictionary
            // and Children are edited on its thread; the transform loop below runs on the calling
            // thread after Invoke returns.
            pathGrid.Dispatcher.Invoke(() =>
            {
                int count = pathGrid.strokes.Count;
                // Walking backwards lets RemoveAt drop an entry without shifting the indexes that
                // are still to be visited.
                for (int i = count - 1; i >= 0; i--)
                {
                    string num = string.Empty;
                    if (pathGrid.strokes[i] is MyStroke)
                    {
                        num = (pathGrid.strokes[i] as MyStroke).strokeNum;
                    }
                    else if (pathGrid.strokes[i] is FigureStroke)
                    {
                        num = (pathGrid.strokes[i] as FigureStroke).strokeNum;
                    }
                    // Removes any stroke whose number has no entry in paths, so the later
                    // pathGrid.paths[num] lookups for MyStroke and FigureStroke find a key.
                    if (!pathGrid.paths.ContainsKey(num))
                    {
                        pathGrid.strokes.RemoveAt(i);
                    }
                }
                // Second pass: any path whose name matches no remaining stroke number is removed
                // from both the visual children and the dictionary.
                for (int i = 0; i < pathGrid.paths.Values.Count; i++)
                {
                    Path path = pathGrid.paths.Values.ElementAt(i);
                    int count2 = pathGrid.strokes.Count;
                    bool flag = false;
                    for (int j = 0; j < count2; j++)
                    {
                        string num = string.Empty;
                        if (pathGrid.strokes[j] is MyStroke)
                        {
                            num = ((pathGrid.strokes[j] as MyStroke).strokeNum);
                        }
                        else if (pathGrid.strokes[j] is FigureStroke)
                        {
                            num = ((pathGrid.strokes[j] as FigureStroke).strokeNum);
                        }
                        if (path.Name == num)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        pathGrid.Children.Remove(pathGrid.paths[path.Name]);
                        pathGrid.paths.Remove(path.Name);
                    }
                }
            });
            foreach (Stroke stroke in pathGrid.strokes)
            {
                if (stroke is MyStroke)
                {
                    MyStroke myStroke = stroke as MyStroke;
                    string num = myStroke.strokeNum;
                    Path path = pathGrid.paths[num];
                    // A new Matrix is the identity, so Translate makes a pure offset; with offset
                    // (5, -3) the point (10, 10) moves to (15, 7).
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.Translate(offsetX, offsetY);
                    myStroke.Transform(affinetransorm, false);
                    path.Data = (Geometry)myStroke.getPathGeometry();
                }
                else if (stroke is FigureStroke)
                {
                    FigureStroke figure = stroke as FigureStroke;
                    string num = figure.strokeNum;
                    Path path = pathGrid.paths[num];
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.Translate(offsetX, offsetY);
                    figure.Transform(affinetransorm, false);
                    // Without rotation, the circle's stored centre is shifted by hand to follow
                    // the translated stroke, and the geometry below is requested with an identity
                    // matrix.
                    if (figure.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)
                    {
                        if (!GardeFenInkCanvas.isCanRotate)
                        {
                            figure.CenterPoint = new System.Windows.Point(figure.CenterPoint.X + offsetX, figure.CenterPoint.Y + offsetY);
                        }
                    }
                    // In rotate mode the translation matrix is passed to getGeometry; otherwise an
                    // identity matrix is passed.
                    if (GardeFenInkCanvas.isCanRotate)
                    {
                        path.Data = figure.getGeometry(affinetransorm);
                    }
                    else
                    {
                        path.Data = figure.getGeometry(new Matrix());
                    }
                }
                else
                {
                    LogHelper.Info("unknown stroke type");
                }
            }

            // Moves each table by its margin and its LeftTop record together; alignment is forced
            // to Left/Top so the margin acts as an absolute offset.
            foreach (ExcelGrid excel_grid in excel_grids)
            {
                excel_grid.Margin = new System.Windows.Thickness(excel_grid.Margin.Left + offsetX, excel_grid.Margin.Top + offsetY, 0, 0);
                excel_grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                excel_grid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                excel_grid.LeftTop = new System.Windows.Point(excel_grid.LeftTop.X + offsetX, excel_grid.LeftTop.Y + offsetY);
                foreach (MyStroke myStroke in excel_grid.strokes)
                {
                    string num = myStroke.strokeNum;
                    Path path = excel_grid.paths[num];
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.Translate(offsetX, offsetY);
                    myStroke.Transform(affinetransorm, false);
                }
            }
            // In rotate mode each image keeps the rotation and scale terms of its render transform
            // and only the translation part gets the offset; otherwise its margin moves. Both
            // branches shift the recorded centre by the same amount.
            if (GardeFenInkCanvas.isCanRotate)
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    ImgClass img = imgClass as ImgClass;
                    System.Windows.Media.Transform renderTransform = img.Img.RenderTransform;
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.M11 = renderTransform.Value.M11;
                    affinetransorm.M12 = renderTransform.Value.M12;
                    affinetransorm.M21 = renderTransform.Value.M21;
                    affinetransorm.M22 = renderTransform.Value.M22;
                    affinetransorm.OffsetX = renderTransform.Value.OffsetX + offsetX;
                    affinetransorm.OffsetY = renderTransform.Value.OffsetY + offsetY;
                    MatrixTransform matrix = new MatrixTransform();
                    matrix.Matrix = affinetransorm;
                    img.Img.RenderTransform = matrix;
                    img.Center = new System.Windows.Point(img.Center.X + offsetX, img.Center.Y + offsetY);
                }
            }
            else
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    ImgClass img = imgClass as ImgClass;
                    img.Img.Margin = new System.Windows.Thickness(img.Img.Margin.Left + offsetX, img.Img.Margin.Top + offsetY, 0, 0);
                    img.Img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    img.Img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    img.Center = new System.Windows.Point(img.Center.X + offsetX, img.Center.Y + offsetY);
                }
            }
        }



        /// <summary>
        /// Scales the page by scale about center. The board-item matrix (scale, 0, 0, scale, cx -
        /// scale·cx, cy - scale·cy) equals ScaleAt. With scale 2 and centre (100, 50) the offsets
        /// are -100 and -50, so (100, 50) stays put and (150, 50) goes to (200, 50).
        /// </summary>
        public void ZoomOutZoomIn(PathGrid pathGrid, List<ExcelGrid> excel_grids, double scale, System.Windows.Point center)
        {
            GardeFenInkCanvas.TransformBoardItems(pathGrid, new System.Windows.Media.Matrix(scale, 0, 0, scale, center.X - scale * center.X, center.Y - scale * center.Y));
            foreach (Stroke stroke in pathGrid.strokes)
            {
                if (stroke is MyStroke)
                {
                    MyStroke myStroke = stroke as MyStroke;
                    string num = myStroke.strokeNum;
                    Path path = pathGrid.paths[num];
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.ScaleAt(scale, scale, center.X, center.Y);
                    myStroke.Transform(affinetransorm, false);

                    // Scales the per-point size entries as well so that widths follow the zoom;
                    // strokes without a list skip this step.
                    if (myStroke.tpSizeList != null)
                    {
                        foreach (var item in myStroke.tpSizeList)
                        {
                            item.Width *= scale;
                            item.Height *= scale;
                        }

                    }
                    path.Data = (Geometry)myStroke.getPathGeometry();
                }
                else if (stroke is FigureStroke)
                {
                    FigureStroke figure = stroke as FigureStroke;

                    string num = figure.strokeNum;
                    Path path = pathGrid.paths[num];
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.ScaleAt(scale, scale, center.X, center.Y);
                    figure.Transform(affinetransorm, false);
                    // Scales pen width and height by the zoom and clamps them into the
                    // DrawingAttributes MinWidth/MaxWidth and MinHeight/MaxHeight bounds; for
                    // example, a width of 4 at scale 0.5 becomes 2 if that lies within the bounds.
                    double width = figure.DrawingAttributes.Width * scale;
                    double height = figure.DrawingAttributes.Height * scale;
                    width = width > DrawingAttributes.MaxWidth ? DrawingAttributes.MaxWidth : width;
                    width = width < DrawingAttributes.MinWidth ? DrawingAttributes.MinWidth : width;
                    height = height > DrawingAttributes.MaxHeight ? DrawingAttributes.MaxHeight : height;
                    height = height < DrawingAttributes.MinHeight ? DrawingAttributes.MinHeight : height;
                    figure.DrawingAttributes.Width = width;
                    figure.DrawingAttributes.Height = height;

                    
                    // Without rotation, the circle's centre is mapped through the scale and its
                    // radii are multiplied by M11 and M22, which both equal scale here.
                    if (figure.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)
                    {
                        if (!GardeFenInkCanvas.isCanRotate)
                        {
                            figure.CenterPoint = affinetransorm.Transform(figure.CenterPoint);
                            figure.XRadius *= affinetransorm.M11;
                            figure.YRadius *= affinetransorm.M22;
                        }
                    }
                    if (GardeFenInkCanvas.isCanRotate)
                    {
                        path.Data = figure.getGeometry(affinetransorm);
                    }
                    else
                    {
                        path.Data = figure.getGeometry(new Matrix());
                    }
                }
            }

            foreach (ExcelGrid excel_grid in excel_grids)
            {
                Matrix affinetransorm = new Matrix();
                affinetransorm.ScaleAt(scale, scale, center.X, center.Y);
                // Width and height use M11 and M22, which equal scale for a ScaleAt matrix;
                // MWidth, MHeight and GRID_BOARD_WIDTH use scale directly, so all of them get the
                // same factor.
                excel_grid.Width = excel_grid.Width * affinetransorm.M11;
                excel_grid.Height = excel_grid.Height * affinetransorm.M22;
                excel_grid.MWidth = excel_grid.MWidth * scale;
                excel_grid.MHeight = excel_grid.MHeight * scale;

                int rowCount = excel_grid.RowDefinitions.Count;
                int colCount = excel_grid.ColumnDefinitions.Count;

                // Rebuilds each row and column length as a pixel GridLength of the scaled value; a
                // row 30 high at scale 1.5 becomes 45.
                for (int row = 0; row < rowCount; row++)
                {
                    double value = excel_grid.RowDefinitions[row].Height.Value;
                    value *= affinetransorm.M22;
                    excel_grid.RowDefinitions[row].Height = new System.Windows.GridLength(value);
                }
                for (int col = 0; col < colCount; col++)
                {
                    double value = excel_grid.ColumnDefinitions[col].Width.Value;
                    value *= affinetransorm.M11;
                    excel_grid.ColumnDefinitions[col].Width = new System.Windows.GridLength(value);
                }
                // Maps LeftTop about the zoom centre and sets the margin from it, so the table's
                // position scales with the page as well as its size.
                excel_grid.LeftTop = affinetransorm.Transform(excel_grid.LeftTop);
                excel_grid.Margin = new System.Windows.Thickness(excel_grid.LeftTop.X, excel_grid.LeftTop.Y, 0, 0);
                excel_grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                excel_grid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                excel_grid.GRID_BOARD_WIDTH = excel_grid.GRID_BOARD_WIDTH * scale;
                try
                {
                    // Iterates over a clone because the live collection is cleared. Each stroke is
                    // scaled, its old path is dropped from Children and the dictionary, and
                    // drawPath is called with its row and column.
                    StrokeCollection strokes = excel_grid.strokes.Clone();
                    excel_grid.strokes.Clear();
                    foreach (MyStroke s in strokes)
                    {
                        string num = s.strokeNum;
                        affinetransorm = new Matrix();
                        affinetransorm.ScaleAt(scale, scale, center.X, center.Y);
                        s.Transform(affinetransorm, false);
                        excel_grid.Children.Remove(excel_grid.paths[num]);
                        excel_grid.paths.Remove(num);
                        excel_grid.drawPath(s, GardeFenInkCanvas.penStat, s.RowIndex, s.ColIndex);
                    }
                }
                catch (Exception exception)
                {
                    // A failure stops the redraw of the current table and is logged as a warning;
                    // the remaining tables and the images are still processed.
                    GlobalConst.SAGER_REC_LOG("ZoomOutZoomIn error : " + exception.Message, GlobalConst.DebugLevelType.WARN);
                }


            }
            if (GardeFenInkCanvas.isCanRotate)
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    ImgClass img = imgClass as ImgClass;
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.ScaleAt(scale, scale, center.X, center.Y);

                    System.Windows.Media.Transform renderTransform = img.Img.RenderTransform;

                    Matrix renderMatrix = new Matrix();

                    // Computes renderTransform × affinetransorm term by term, so the existing
                    // rotation or scale applies first and the zoom about the centre after it.
                    // Offsets are mapped by the zoom's linear part and then shifted by the zoom
                    // offsets.
                    renderMatrix.M11 = renderTransform.Value.M11 * affinetransorm.M11 + renderTransform.Value.M12 * affinetransorm.M21;
                    renderMatrix.M12 = renderTransform.Value.M11 * affinetransorm.M12 + renderTransform.Value.M12 * affinetransorm.M22;
                    renderMatrix.M21 = renderTransform.Value.M21 * affinetransorm.M11 + renderTransform.Value.M22 * affinetransorm.M21;
                    renderMatrix.M22 = renderTransform.Value.M21 * affinetransorm.M12 + renderTransform.Value.M22 * affinetransorm.M22;
                    renderMatrix.OffsetX = renderTransform.Value.OffsetX * affinetransorm.M11 + renderTransform.Value.OffsetY * affinetransorm.M21 + affinetransorm.OffsetX;
                    renderMatrix.OffsetY = renderTransform.Value.OffsetX * affinetransorm.M12 + renderTransform.Value.OffsetY * affinetransorm.M22 + affinetransorm.OffsetY;


                    MatrixTransform matrix = new MatrixTransform();
                    matrix.Matrix = renderMatrix;
                    img.Img.RenderTransform = matrix;
                    img.Center = affinetransorm.Transform(img.Center);
                }
            }
            else
            {
                foreach (ImgClass imgClass in pathGrid.imgList)
                {
                    ImgClass img = imgClass as ImgClass;
                    Matrix affinetransorm = new Matrix();
                    affinetransorm.ScaleAt(scale, scale, center.X, center.Y);
                    // Without rotation, the image is resized, its centre is mapped about the zoom
                    // centre and its margin is set to the centre minus half the new size. Width 40
                    // and centre (60, 60) at scale 2 about (0, 0) give width 80, centre (120, 120)
                    // and a left margin of 80.
                    img.Img.Width *= affinetransorm.M11;
                    img.Img.Height *= affinetransorm.M22;
                    img.Center = affinetransorm.Transform(img.Center);
                    img.Img.Margin = new System.Windows.Thickness(img.Center.X - img.Img.Width / 2, img.Center.Y - img.Img.Height / 2, 0, 0);
                    img.Img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    img.Img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                }
            }
        }


        /// <summary>
        /// No history is kept: both Can methods report false for any page, and the Add and Clean
        /// methods do nothing.
        /// </summary>
        public bool CanUndo(int pageIndex)
        {
            return false;
        }

        public bool CanRedo(int pageIndex)
        {
            return false;
        }

        public void AddUndo(StrokeCollection strokeCollection, List<ImgClass> imgList, List<ExcelGrid> excel_grids, PathGrid pathGrid)
        {
        }

        public void CleanRedo(int pageIndex)
        {
        }

        public void CleanUndo(int pageIndex)
        {
        }

        /// <summary>
        /// The page-indexed Undo and Redo report true without doing anything, whereas the
        /// parameterless forms below report false.
        /// </summary>
        public bool Undo(int pageIndex)
        { return true; }
        public bool Redo(int pageIndex)
        { return true; }

        public bool CanUndo()
        {
            return false;
        }

        public bool CanRedo()
        {
            return false;
        }

        public void CleanRedo()
        {
        }

        public void CleanUndo()
        {
        }

        public bool Undo()
        { return false; }
        public bool Redo()
        { return false; }

        /// <summary>
        /// Does nothing, and getLastPage below always returns null.
        /// </summary>
        public void AddUndoPage(PathGrid pathGrid, string type, int gridNum)
        {
        }

        public OperationColletion getLastPage(PathGrid pathGrid)
        {
            return null;
        }
    }
}
