namespace ZalvaLor
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using Microsoft.Expression.Interactivity.Input;
    using RecFigureLib;
    using ZalvaLor.CustomStorke;
    using ZalvaLor.CustomStrokes;
    using Path = System.Windows.Shapes.Path;

    /// <summary>
    /// The whiteboard's pens (soft, hard, highlighter, texture), the ruler and compass drawing,
    /// tables and stock figures, and panning and zooming the page from the board's buttons.
    /// </summary>
    public partial class GardeFenInkCanvas
    {
        /// <summary>The canvas is pressed (mouse or touch).</summary>
        public event Action mouseDownEvent;
        /// <summary>The canvas is released.</summary>
        public event Action mouseUpEvent;
        /// <summary>The page was panned by (dx, dy).</summary>
        public event Action<double, double> moveEvent;
        /// <summary>Something the canvas was asked to do failed; the text says what.</summary>
        public event Action<string> errorBack;

        /// <summary>
        /// Whether touching the board with a broad contact erases while a pen is in use. The
        /// emphasis pen turns it off.
        /// </summary>
        public static bool EraserAndWriteMode = true;

        /// <summary>The pen new strokes are drawn with.</summary>
        public StrokeType strokeType = StrokeType.Soft;

        public Color inkDrawingColor
        {
            get { return InkDrawingAttribute.Color; }
            set { InkDrawingAttribute.Color = value; }
        }

        public double inkDrawingThickness
        {
            get { return InkDrawingAttribute.Width; }
            set
            {
                InkDrawingAttribute.Width = value;
                InkDrawingAttribute.Height = value;
            }
        }

        /// <summary>Colour and width of the hard pen and of the desktop notes' line pen.</summary>
        public Color HardColor = Colors.Black;
        public double HardWidth = 10;
        /// <summary>Colour (drawn half see-through) and width of the highlighter.</summary>
        public Color HighlighterColor = Colors.Yellow;
        public double HighlighterWidth = 20;
        /// <summary>Picture of the texture brush and its pack URI.</summary>
        public string WenLiUrl;
        public BitmapImage WenLiBitmap;

        private StylusPointCollection toolPoints;
        private Path toolPreview;

        /// <summary>
        /// Finishes a stroke written on the page with the current pen: the hard pen, the
        /// highlighter and the line pen give their own stroke kinds, the texture brush prints its
        /// picture along the line, every other pen draws the stroke as it is.
        /// </summary>
        private void DrawByStrokeType(MyStroke stroke, int deviceID)
        {
            switch (strokeType)
            {
                case StrokeType.Hard:
                case StrokeType.EmphasisHard:
                case StrokeType.CustomPolyLine:
                    {
                        DrawingAttributes da = InkDrawingAttribute.Clone();
                        if (strokeType != StrokeType.EmphasisHard)
                        {
                            da.Color = HardColor;
                        }
                        if (strokeType == StrokeType.CustomPolyLine)
                        {
                            da.Width = HardWidth;
                        }
                        DrawHardPath(new HardStroke(stroke.StylusPoints.Clone(), da), false);
                        break;
                    }
                case StrokeType.Highlighter:
                    {
                        DrawingAttributes da = InkDrawingAttribute.Clone();
                        da.Color = Color.FromArgb(0x80, HighlighterColor.R, HighlighterColor.G, HighlighterColor.B);
                        da.Width = HighlighterWidth;
                        DrawHighlighterPath(new HighlighterStroke(stroke.StylusPoints.Clone(), da));
                        break;
                    }
                case StrokeType.Texture:
                    if (WenLiBitmap != null || !string.IsNullOrEmpty(WenLiUrl))
                    {
                        DrawTexture(stroke);
                        break;
                    }
                    drawPath(stroke, deviceID);
                    break;
                default:
                    drawPath(stroke, deviceID);
                    break;
            }
        }

        /// <summary>
        /// Puts a hard-pen stroke on the page. raiseUndo tells the board that a change to record
        /// was made; a stroke redrawn from a record passes false.
        /// </summary>
        public void DrawHardPath(HardStroke stroke, bool raiseUndo)
        {
            drawPath(stroke);
            if (raiseUndo)
            {
                enableUndo?.Invoke();
            }
        }

        /// <summary>Puts a highlighter stroke on the page, with square ends.</summary>
        public void DrawHighlighterPath(HighlighterStroke stroke)
        {
            drawPath(stroke);
            Path path;
            if (currPathGrid.paths.TryGetValue(stroke.strokeNum, out path))
            {
                path.StrokeStartLineCap = PenLineCap.Square;
                path.StrokeEndLineCap = PenLineCap.Square;
                path.StrokeLineJoin = PenLineJoin.Round;
            }
        }

        /// <summary>
        /// Prints the texture picture along the stroke, one print each picture size apart; the
        /// prints of one stroke form one entry of the page's wenLiList.
        /// </summary>
        private void DrawTexture(MyStroke stroke)
        {
            double size = Math.Max(inkDrawingThickness * 2, 4);
            List<WenLiImage> prints = new List<WenLiImage>();
            Point? last = null;
            foreach (StylusPoint sp in stroke.StylusPoints)
            {
                Point p = sp.ToPoint();
                if (last.HasValue && (p - last.Value).Length < size)
                {
                    continue;
                }
                WenLiImage print = new WenLiImage(WenLiUrl, WenLiBitmap, p, size);
                prints.Add(print);
                currPathGrid.Children.Add(print);
                last = p;
            }
            currPathGrid.wenLiList.Add(prints);
        }

        /// <summary>
        /// Adds a table of row x col cells of the given size with its top left corner at topLeft,
        /// lined in the pen's colour.
        /// </summary>
        public void AddExcel(double cellWidth, double cellHeight, int row, int col, Point topLeft)
        {
            if (row <= 0 || col <= 0 || cellWidth <= 0 || cellHeight <= 0)
            {
                errorBack?.Invoke("AddExcel: empty table");
                return;
            }
            ExcelGrid grid = new ExcelGrid(topLeft, cellWidth, cellHeight, InkDrawingAttribute, GetPenWidth(penStat));
            for (int r = 1; r < row; r++)
            {
                grid.insert_rows(r, cellHeight);
            }
            for (int c = 1; c < col; c++)
            {
                grid.insert_cols(c, cellWidth);
            }
            currPathGrid.Children.Add(grid);
            currPathGrid.excel_grids.Add(grid);
            enableUndo?.Invoke();
        }

        /// <summary>Zooms the page (strokes, tables, pictures, prints, figures) by scale about center.</summary>
        public void ScaleInkCanvas(double scale, Point center)
        {
            OperationClass.toolDef.ZoomOutZoomIn(currPathGrid, currPathGrid.excel_grids, scale, center);
        }

        /// <summary>Pans the page by (dx, dy) and tells the listeners of moveEvent.</summary>
        public void MoveInkCanvas(double dx, double dy)
        {
            OperationClass.toolDef.Move(currPathGrid, currPathGrid.excel_grids, dx, dy);
            moveEvent?.Invoke(dx, dy);
        }

        /// <summary>
        /// Moves the page's texture prints and stock figures with the page; the stroke, table and
        /// picture parts of a pan or zoom are done by ToolDef.Move and ZoomOutZoomIn.
        /// </summary>
        internal static void TransformBoardItems(PathGrid pathGrid, Matrix matrix)
        {
            foreach (List<WenLiImage> prints in pathGrid.wenLiList)
            {
                foreach (WenLiImage print in prints)
                {
                    print.Center = matrix.Transform(print.Center);
                    print.Width *= matrix.M11;
                    print.Height *= matrix.M22;
                    print.Margin = new Thickness(print.Center.X - print.Width / 2, print.Center.Y - print.Height / 2, 0, 0);
                }
            }
            foreach (ControlFigure figure in pathGrid.figureList)
            {
                Matrix m = figure.RenderTransform.Value;
                m.Append(matrix);
                figure.RenderTransform = new MatrixTransform(m);
                figure.Center = matrix.Transform(figure.Center);
            }
        }

        /// <summary>Starts a line drawn along a ruler, triangle or protractor edge.</summary>
        public void toolPointDown(Point point)
        {
            toolPoints = new StylusPointCollection { new StylusPoint(point.X, point.Y) };
            toolPreview = new Path
            {
                Stroke = CreateBrush(InkDrawingAttribute.Color),
                StrokeThickness = InkDrawingAttribute.Width,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round,
            };
            currPathGrid.Children.Add(toolPreview);
        }

        public void toolPointMove(Point point)
        {
            if (toolPoints == null)
            {
                return;
            }
            toolPoints.Add(new StylusPoint(point.X, point.Y));
            toolPreview.Data = PolylineGeometry(toolPoints);
        }

        /// <summary>Ends the ruler line and puts it on the page as a stroke.</summary>
        public void toolPointUp(Point point)
        {
            if (toolPoints == null)
            {
                return;
            }
            toolPoints.Add(new StylusPoint(point.X, point.Y));
            StylusPointCollection points = toolPoints;
            EndToolPreview();
            AddToolStroke(points);
        }

        /// <summary>Starts an arc drawn with the compass.</summary>
        public void toolCompassDown()
        {
            EndToolPreview();
            toolPreview = new Path
            {
                Stroke = CreateBrush(InkDrawingAttribute.Color),
                StrokeThickness = InkDrawingAttribute.Width,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            };
            currPathGrid.Children.Add(toolPreview);
        }

        /// <summary>Shows the arc drawn so far (in page coordinates).</summary>
        public void toolCompassMove(Geometry geometry)
        {
            if (toolPreview != null)
            {
                toolPreview.Data = geometry;
            }
        }

        /// <summary>
        /// Ends the compass arc and puts it on the page as a stroke. The arc is given in the
        /// compass's own coordinates; the compass's box on the page is left, top, width, height,
        /// and the arc's bounds are fitted into that box.
        /// </summary>
        public void toolCompassUp(Geometry geometry, double left, double top, double width, double height)
        {
            EndToolPreview();
            if (geometry == null || geometry.IsEmpty())
            {
                return;
            }
            PathGeometry flat = geometry.GetFlattenedPathGeometry();
            Rect bounds = flat.Bounds;
            Matrix m = Matrix.Identity;
            if (width > 0 && height > 0 && bounds.Width > 0 && bounds.Height > 0 && (bounds.Right > width + 1 || bounds.Bottom > height + 1))
            {
                m.ScaleAt(width / bounds.Right, height / bounds.Bottom, 0, 0);
            }
            m.Translate(left, top);
            foreach (PathFigure figure in flat.Figures)
            {
                StylusPointCollection points = new StylusPointCollection();
                Point start = m.Transform(figure.StartPoint);
                points.Add(new StylusPoint(start.X, start.Y));
                foreach (PathSegment segment in figure.Segments)
                {
                    IEnumerable<Point> segmentPoints = segment is PolyLineSegment ? ((PolyLineSegment)segment).Points
                        : segment is LineSegment ? new[] { ((LineSegment)segment).Point } : new Point[0];
                    foreach (Point p in segmentPoints)
                    {
                        Point q = m.Transform(p);
                        points.Add(new StylusPoint(q.X, q.Y));
                    }
                }
                if (points.Count > 1)
                {
                    AddToolStroke(points);
                }
            }
        }

        private void EndToolPreview()
        {
            if (toolPreview != null)
            {
                currPathGrid.Children.Remove(toolPreview);
            }
            toolPreview = null;
            toolPoints = null;
        }

        private void AddToolStroke(StylusPointCollection points)
        {
            MyStroke stroke = new MyStroke(points);
            InitMyStroke(stroke);
            stroke.isSoftWriteMode = false;
            drawPath(stroke);
            enableUndo?.Invoke();
        }

        private static Geometry PolylineGeometry(StylusPointCollection points)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(points[0].ToPoint(), false, false);
                for (int i = 1; i < points.Count; i++)
                {
                    ctx.LineTo(points[i].ToPoint(), true, true);
                }
            }
            return geometry;
        }

        /// <summary>
        /// Releases the selection, unless (x, y) lies in a selected area and force is false.
        /// </summary>
        public bool releaseSelect(double x, double y, bool force)
        {
            if (!force && !double.IsNaN(x) && !double.IsNaN(y))
            {
                foreach (UIElement item in MoveGrid.Children)
                {
                    FrameworkElement fe = item as FrameworkElement;
                    if (fe != null && fe.TransformToAncestor(MoveGrid).TransformBounds(new Rect(fe.RenderSize)).Contains(new Point(x, y)))
                    {
                        return false;
                    }
                }
            }
            return releaseSelect();
        }

        /// <summary>
        /// Puts a stock figure from the shape tool on the page; a finger moves, turns and sizes it.
        /// </summary>
        public void AddSpecialFigure(ControlFigure figure)
        {
            PlaceFigure(figure);
            enableUndo?.Invoke();
        }

        /// <summary>Adds a figure to the current page (its list and children) and makes it movable.</summary>
        internal void PlaceFigure(ControlFigure figure)
        {
            if (!currPathGrid.Children.Contains(figure))
            {
                currPathGrid.Children.Add(figure);
            }
            if (!currPathGrid.figureList.Contains(figure))
            {
                currPathGrid.figureList.Add(figure);
            }
            TranslateZoomRotateBehavior behavior = new TranslateZoomRotateBehavior();
            behavior.ConstrainToParentBounds = false;
            behavior.TranslateFriction = 1.0d;
            behavior.RotationalFriction = 1.0d;
            behavior.SupportedGestures = isCanRotate ? ManipulationModes.All : ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
            behavior.Attach(figure);
            figure.ManipulationCompleted += (s, e) => figure.Center = figure.RenderTransform.Transform(new Point(figure.Width / 2, figure.Height / 2));
        }

        /// <summary>
        /// The page lies under the ink, so a finger on one of its stock figures is handed to that
        /// figure: the figure takes the touch and it is added to the figure's manipulation (the
        /// behaviour attached in PlaceFigure), which moves, turns and sizes the figure, until the
        /// finger lifts. Returns whether a figure took the touch.
        /// </summary>
        private bool TouchFigure(TouchEventArgs e)
        {
            HitTestResult hit = VisualTreeHelper.HitTest(currPathGrid, e.GetTouchPoint(currPathGrid).Position);
            DependencyObject element = hit?.VisualHit;
            while (element != null && element != currPathGrid && !(element is ControlFigure))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            ControlFigure figure = element as ControlFigure;
            if (figure == null || !currPathGrid.figureList.Contains(figure))
            {
                return false;
            }
            TouchDevice device = e.TouchDevice;
            figure.CaptureTouch(device);
            Manipulation.AddManipulator(figure, device);
            EventHandler lifted = null;
            lifted = (s, a) =>
            {
                device.Deactivated -= lifted;
                Manipulation.RemoveManipulator(figure, device);
            };
            device.Deactivated += lifted;
            e.Handled = true;
            return true;
        }
    }
}
