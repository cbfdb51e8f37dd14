/*
 * A WPF Grid drawn as a table, placed on its parent through a Margin taken from left_top and
 * starting as one cell. Border children draw the lines. A near-straight stroke spanning the whole
 * grid appends a row or column through is_add_colrow, and ink near a cell edge widens that row or
 * column through add_point_grid, which moves the origin when growing left or up and shifts the
 * strokes in neighbouring rows or columns. drawPath turns a stroke into a Path child of its cell,
 * while rowHeightList and colWidthList track the row and column definitions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Media;
using System.Collections.Generic;
using ZalvaLor.Util;
using RecFigureLib;

namespace ZalvaLor
{
    public class ExcelGrid : Grid
    {
        private double mWidth;
        private double mHeight;
        private System.Windows.Media.Color mColor;
        private double mBoardWidth;
        /// <summary>
        /// Line color for borders; a change affects only borders added by later add_grid_board
        /// calls.
        /// </summary>
        public System.Windows.Media.Color MColor
        {
            get { return mColor; }
            set { mColor = value; }
        }
        /// <summary>
        /// Border thickness; init_grid also adds it once to the first row and column.
        /// </summary>
        public double MBoardWidth
        {
            get { return mBoardWidth; }
            set { mBoardWidth = value; }
        }
        
        #region 数据

        /// <summary>
        /// Canvas position of the grid's top-left corner; hit tests and extensions measure from it,
        /// and init_grid and add_point_grid copy it into Margin.
        /// </summary>
        private Point left_top = new Point();

        private const int MIN_VALUE_GRID = 40;//最小值定义框
        /// <summary>
        /// A stroke's start and end may differ by at most this much along one axis for
        /// is_add_colrow to treat it as a straight line.
        /// </summary>
        private const int MAX_THRED_GRID_LINE = 30;//线条超出grid变化
        /// <summary>
        /// Largest allowed gap between a stroke's path length and its start-to-end distance in
        /// is_add_colrow.
        /// </summary>
        private const int MAX_RANGE_LENGTH_LINE = 50;//h和直线长度差值范围
        private const int DISTANCE_STROKE_TO_BOARD = 10;//笔迹和边框距离   
        private const int DIS_TO_GRID_BOARD_TO_EXTEND = 30;  //grid中笔画末尾点离边界的距离，扩充单元格时用到
        public double GRID_BOARD_WIDTH = 5;

       
        #endregion

        #region 属性

        /// <summary>
        /// grid的左上点
        /// </summary>
        public Point Left_top
        {
            get { return left_top; }
            set { left_top = value; }
        }
        
        #endregion

        #region strokes、path
        /// <summary>
        /// Strokes drawn through drawPath, each tagged with its row and column; transformStrokes
        /// walks them as MyStroke.
        /// </summary>
        public StrokeCollection strokes = new StrokeCollection();
        /// <summary>
        /// Path children keyed by generated stroke name; Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<string, Path> paths = new Dictionary<string, Path>();
        public int gridIndex = 0;
        /// <summary>
        /// Kept in step with the definitions by the extend and insert methods, except that
        /// init_grid sets the first entries back to the plain cell size.
        /// </summary>
        public List<double> rowHeightList = new List<double>();
        public List<double> colWidthList = new List<double>();
        #endregion

        #region 结构体
        /// <summary>
        /// Only the four side values select strokes in transformStrokes; MAX matches none.
        /// </summary>
        public enum ExtendDirection
        {
            LEFT,
            RIGHT,
            UP, 
            DOWN,
            MAX
        }

        /// <summary>
        /// Value holders for a column's x coordinate, width and index, and a row's y coordinate,
        /// height and index.
        /// </summary>
        public struct ExcelCol
        {
            private double xCoord;   //该列x坐标
            private double width;    //该列中cell的宽度
            private int index;      //该列的行数

            public ExcelCol(double x, double w, int i)
            {
                xCoord = x;
                width = w;
                index = i;
            }
        }

        public struct ExcelRow
        {
            private double yCoord;  //该行y坐标
            private double height;  //该行中cell的高度
            private int index;      //该行的行数

            public ExcelRow(double y, double h, int i)
            {
                yCoord = y;
                height = h;
                index = i;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Only the five-argument constructor calls init_grid; this one and the Point-only one
        /// leave no row or column definitions and empty size lists, so extend_grid_width or
        /// extend_grid_height would fail on index 0.
        /// </summary>
        public ExcelGrid()
        {

        }

        /// <summary>
        /// grid构造函数
        /// </summary>
        /// <param name="lefttop">grid的左上点</param>
        public ExcelGrid(Point lefttop)
        {
            this.left_top.X = lefttop.X;
            this.left_top.Y = lefttop.Y; 
        }

        /// <summary>
        /// grid构造函数
        /// </summary>
        /// <param name="lefttop">grid的左上点</param>
        /// <param name="w">grid的单个cell宽度</param>
        /// <param name="h">grid的单个cell高度</param>
        /// <param name="da">grid的线条颜色</param>
        public ExcelGrid(Point lefttop, double w, double h, DrawingAttributes da, double penWidth)
        {
            left_top.X = lefttop.X;
            left_top.Y = lefttop.Y;
            mWidth = w;
            mHeight = h;
            mColor = da.Color;
            mBoardWidth = penWidth;
            this.init_grid();            
        }

        /// <summary>
        /// 所有参数初始化
        /// </summary>
        private void init_grid()
        {
            const int rows = 1, cols = 1;//grid有l行，c列
            // The Margin places the grid, and left/top alignment keeps that Margin measured from
            // the parent's top-left corner.
            this.Margin = new Thickness(left_top.X, left_top.Y, 0.0, 0.0);
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            //增加行
            for (int i = 0; i < rows; i++)
            {
                RowDefinition row = new RowDefinition();
                row.Height = new GridLength(mHeight);
                // Assigned inside the loop, so the total is the last row's height, which with one
                // row is the full height.
                this.Height = row.Height.Value;
                this.RowDefinitions.Add(row);

                rowHeightList.Add(mHeight);
            }

            //增加列
            for (int i = 0; i < cols; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                column.Width = new GridLength(mWidth);
                this.Width = column.Width.Value;
                this.ColumnDefinitions.Add(column);

                colWidthList.Add(mWidth);
            }

            // The single cell is widened by the pen width and the lists then get the plain size
            // back: for w 100 and pen width 2, the column and Width are 102 while colWidthList[0]
            // is 100.
            this.extend_grid_height(0, mBoardWidth);
            this.extend_grid_width(0, mBoardWidth);

            this.rowHeightList[0] = mHeight;
            this.colWidthList[0] = mWidth;

            this.add_grid_board();
        }
        #endregion

        #region grid属性
        /// <summary>
        /// grid的左上点
        /// </summary>
        public Point LeftTop
        {
            get { return left_top; }
            // Setting either corner property changes only left_top; Margin keeps its old value
            // until init_grid or add_point_grid rewrites it.
            set
            {
                left_top.X = value.X;
                left_top.Y = value.Y;
            }
        }

        /// <summary>
        /// grid中的单个cell宽度
        /// </summary>
        public double MWidth
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        /// <summary>
        /// grid中的单个cell高度
        /// </summary>
        public double MHeight
        {
            get { return mHeight; }
            set { mHeight = value; }
        }
        #endregion

        #region grid扩充
        /// <summary>
        /// grid的某一列宽度增加
        /// </summary>
        /// <param name="index">grid的列索引</param>
        public void extend_grid_width(int index, double width)
        {
            // index must name an existing column; the definition, colWidthList and the grid's
            // total Width all grow by the same amount.
            this.ColumnDefinitions[index].Width = new GridLength(this.ColumnDefinitions[index].Width.Value + width);
            colWidthList[index] += width;
            this.Width += width;
        }

        /// <summary>
        /// grid的某一行高度增加
        /// </summary>
        /// <param name="index">grid的行索引</param>
        public void extend_grid_height(int index, double height)
        {
            // Same rule for rows: RowDefinitions, rowHeightList and Height grow together, and
            // index must exist.
            this.RowDefinitions[index].Height = new GridLength(this.RowDefinitions[index].Height.Value + height);
            rowHeightList[index] += height;
            this.Height += height;
        }
        #endregion

        #region grid插入行列

        /// <summary>
        /// 插入行，插入到最后
        /// </summary>
        /// <param name="index">插入位置索引</param>
        public void insert_rows(int index, double height)
        {
            // The row is always appended at the end and index is not read; the total Height grows
            // by the new row.
            rowHeightList.Add(height);
            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(height);
            Height = Height + row.Height.Value;
            RowDefinitions.Add(row);
            // add_grid_board adds a full new set of borders for every row and column, alongside
            // those already in Children.
            add_grid_board();
        }

        /// <summary>
        /// 插入列，插入到最后
        /// </summary>
        /// <param name="index">插入位置索引</param>
        public void insert_cols(int index, double width)
        {
            colWidthList.Add(width);
            ColumnDefinition column = new ColumnDefinition();
            column.Width = new GridLength(width);
            Width = Width + column.Width.Value;
            ColumnDefinitions.Add(column);
            add_grid_board();
        }

        #endregion

        #region grid显示
        /// <summary>
        /// 在grid中增加线条
        /// </summary>
        public void add_grid_board()
        {
            // Each row gets a border spanning all columns and each column one spanning all rows;
            // only the first row and column draw both edges, and the rest draw just their bottom
            // or right edge, so each inner line is drawn once.
            int rownums = this.RowDefinitions.Count;
            int colnums = this.ColumnDefinitions.Count;
            //行线条增加
            for (int i = 0; i < rownums; i++)
            {
                Border border;
                if (i == 0)
                {
                    border = new Border()
                    {
                        BorderBrush = ColorUtil.Brush.GetBrush(mColor),
                        BorderThickness = new Thickness(0, mBoardWidth, 0, mBoardWidth)
                    };
                }
                else
                {
                    border = new Border()
                    {
                        BorderBrush = ColorUtil.Brush.GetBrush(mColor),
                        BorderThickness = new Thickness(0, 0, 0, mBoardWidth)
                    };
                }

                Grid.SetRow(border, i);
                Grid.SetColumnSpan(border, colnums);
                this.Children.Add(border);
                // Row borders sit behind the grid's other children.
                Panel.SetZIndex(border, -1);
                // With more than one row, the first row gets a gray background.
                if (i == 0 && rownums > 1)
                {
                    border.Background = System.Windows.Media.Brushes.Gray;
                }
            }

            //列线条增加
            for (int i = 0; i < colnums; i++)
            {
                Border border;
                if (i == 0)
                {
                    border = new Border()
                    {
                        BorderBrush = ColorUtil.Brush.GetBrush(mColor),
                        BorderThickness = new Thickness(mBoardWidth, 0, mBoardWidth, 0)
                    };
                }
                else
                {
                    border = new Border()
                    {
                        BorderBrush = ColorUtil.Brush.GetBrush(mColor),
                        BorderThickness = new Thickness(0, 0, mBoardWidth, 0)
                    };
                }

                Grid.SetColumn(border, i);
                Grid.SetRowSpan(border, rownums);
                this.Children.Add(border);
            }
        }

        /// <summary>
        /// 判断笔画是否需要增加row或col
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool is_add_colrow(Stroke s)
        {
            // Needs at least one stylus point; only the first and last points matter until the
            // straightness check.
            int numStrokeX = s.StylusPoints.Count;
            LINE_TYPE line_type;
            double p0_x = s.StylusPoints[0].X;
            double p0_y = s.StylusPoints[0].Y;
            double pend_x = s.StylusPoints[numStrokeX - 1].X;
            double pend_y = s.StylusPoints[numStrokeX - 1].Y;
            // First gate: the endpoints differ by at most 30 in x or in y, so the stroke runs
            // close to one axis.
            if (Math.Abs(pend_x - p0_x) <= MAX_THRED_GRID_LINE || Math.Abs(pend_y - p0_y) <= MAX_THRED_GRID_LINE)
            {
                bool colstat;
                // The stroke is read as vertical when it moves at least as much in y as in x and
                // its x midpoint lies within the grid's horizontal span; otherwise it is tried as
                // horizontal.
                if (Math.Abs(pend_x - p0_x) <= Math.Abs(pend_y - p0_y) && ((p0_x + pend_x) / 2 >= left_top.X && (p0_x + pend_x) / 2 <= left_top.X + Width))
                {
                    colstat = false;
                }
                else
                {
                    colstat = true;
                }

                // A vertical line must span the full height, with its upper end at most 15 below
                // the top and its lower end at most 15 above the bottom. Example: grid at
                // (100,50), 240 high, stroke (105,40) to (110,300) gives 40-50 = -10 and
                // 240+50-300 = -10, so VER_BOTTOM.
                if (!colstat)
                {
                    //在列方向
                    if (p0_y < pend_y)
                    {
                        //竖线，距离超出范围时不增加行或列
                        if (p0_y - left_top.Y > 15)
                        {
                            return false;
                        }

                        if (Height + left_top.Y - pend_y > 15)
                        {
                            return false;
                        }

                        line_type = LINE_TYPE.VER_BOTTOM;
                    }
                    else
                    {
                        //竖线，距离超出范围时不增加行或列
                        if (pend_y - left_top.Y > 15)
                        {
                            return false;
                        }

                        if (Height + left_top.Y - p0_y > 15)
                        {
                            return false;
                        }

                        line_type = LINE_TYPE.VER_TOP;
                    }
                }
                else
                {
                    bool rowstat;
                    // A horizontal reading needs more x than y movement and a y midpoint inside
                    // the grid's vertical span; a stroke fitting neither reading returns false.
                    if (Math.Abs(pend_x - p0_x) > Math.Abs(pend_y - p0_y) && ((p0_y + pend_y) / 2 >= left_top.Y && (p0_y + pend_y) / 2 <= left_top.Y + Height))
                    {
                        rowstat = false;
                    }
                    else
                    {
                        rowstat = true;
                    }
                    // A horizontal line must likewise reach within 15 of both the left and right
                    // edges, in either drawing direction.
                    if (!rowstat)
                    {
                        //在行方向
                        if (p0_x < pend_x)
                        {
                            //横线，距离超出范围时不增加行或列
                            if (p0_x - left_top.X > 15)
                            {
                                return false;
                            }
                            if (Width + left_top.X - pend_x > 15)
                            {
                                return false;
                            }

                            line_type = LINE_TYPE.HOR_RIGHT;
                        }
                        else
                        {
                            //横线，距离超出范围时不增加行或列
                            if (pend_x - left_top.X > 15)
                            {
                                return false;
                            }
                            if (Width + left_top.X - p0_x > 15)
                            {
                                return false;
                            }

                            line_type = LINE_TYPE.HOR_LEFT;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                //判断直线是否完美
                //计算首尾点的长度
                double dirextlong = Math.Sqrt((pend_x - p0_x) * (pend_x - p0_x) + (pend_y - p0_y) * (pend_y - p0_y));
                // The loop sums the segment lengths, which may exceed the chord by at most 50: a
                // chord of 200 passes with a 240 path and fails with 260.
                double long_temp = 0;
                //判断所有点到首尾点的距离和长度是否接近
                for (int i = 1; i < numStrokeX; i++)
                {
                    p0_x = s.StylusPoints[i - 1].X;
                    p0_y = s.StylusPoints[i - 1].Y;
                    pend_x = s.StylusPoints[i].X;
                    pend_y = s.StylusPoints[i].Y;
                    long_temp = long_temp + Math.Sqrt((pend_x - p0_x) * (pend_x - p0_x) + (pend_y - p0_y) * (pend_y - p0_y));
                }

                if (Math.Abs(long_temp - dirextlong) > MAX_RANGE_LENGTH_LINE)
                {
                    return false;
                }

                // A horizontal line appends a row of the default cell height and a vertical one a
                // column of the default cell width, whichever way it was drawn.
                if (line_type == LINE_TYPE.HOR_LEFT || line_type == LINE_TYPE.HOR_RIGHT)
                {
                    insert_rows(this.RowDefinitions.Count, this.MHeight);
                }
                else if (line_type == LINE_TYPE.VER_TOP || line_type == LINE_TYPE.VER_BOTTOM)
                {
                    insert_cols(this.ColumnDefinitions.Count, this.MWidth);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 落笔点所在的行列索引
        /// </summary>
        /// <returns></returns>
        public bool stroke_in_grid(Stroke stroke, out int rowindex, out int colindex)
        {
            rowindex = -1;
            colindex = -1;
            // Only the first stylus point is tested; an empty stroke returns false with both
            // indexes -1.
            if (stroke.StylusPoints.Count <= 0)
            {
                return false;
            }
            else
            {
                Point pointPos = new Point(stroke.StylusPoints[0].X, stroke.StylusPoints[0].Y);
                // The bounds check is inclusive but the cell search uses half-open ranges, so a
                // point exactly on the right or bottom edge matches no cell and the method returns
                // false.
                if(pointPos.X < left_top.X || pointPos.X > (left_top.X+this.Width) || pointPos.Y < left_top.Y || pointPos.Y > (left_top.Y + this.Height))
                {
                    return false;
                }
                int rows = this.RowDefinitions.Count;
                int cols = this.ColumnDefinitions.Count;
               
                double ColWidthSum = 0;
                double RowHeightSum = 0;
                for (int i = 0; i < cols; i++)
                {
                    // Cumulative widths locate the column: with left 100 and columns 102 and 100
                    // wide, X 250 misses 100 to 202 and falls in 202 to 302, giving index 1.
                    if (pointPos.X >= left_top.X + ColWidthSum && pointPos.X < left_top.X + ColWidthSum + this.ColumnDefinitions[i].Width.Value)
                    {
                        colindex = i;
                        break;
                    }
                    ColWidthSum += this.ColumnDefinitions[i].Width.Value;
                }
                for (int i = 0; i < rows; i++)
                {
                    if (pointPos.Y >= left_top.Y + RowHeightSum && pointPos.Y < left_top.Y + RowHeightSum + this.RowDefinitions[i].Height.Value)
                    {
                        rowindex = i;
                        break;
                    }
                    RowHeightSum += this.RowDefinitions[i].Height.Value;
                }
                if (rowindex == -1 || colindex == -1)
                {
                    rowindex = -1;
                    colindex = -1;
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region grid修改后的变换

        /// <summary>
        /// 变换grid中的笔画和xlsgrid
        /// </summary>
        /// <param name="offsetX">横向偏移量</param>
        /// <param name="offsetY">纵向偏移量</param>
        private void transformStrokes(double offsetX, double offsetY, int rindex, int cindex, ExtendDirection extendDirection)
        {
            bool b = false;
            // Each entry is cast to MyStroke, the type drawPath stores.
            foreach (MyStroke myStroke in strokes)
            {
                b = false;
                // Growing left or up moves the origin, so strokes in earlier columns or rows slide
                // with it; growing right or down pushes later columns or rows. Strokes in the
                // grown row or column stay put, and up/down compare only the row index while
                // left/right compare only the column index.
                switch (extendDirection)
                {
                    case ExtendDirection.UP:
                        if (myStroke.RowIndex < rindex)
                        {
                            b = true;
                        }
                        break;
                    case ExtendDirection.DOWN:
                        if (myStroke.RowIndex > rindex)
                        {
                            b = true;
                        }
                        break;
                    case ExtendDirection.LEFT:
                        if (myStroke.ColIndex < cindex)
                        {
                            b = true;
                        }
                        break;
                    case ExtendDirection.RIGHT:
                        if (myStroke.ColIndex > cindex)
                        {
                            b = true;
                        }
                        break;
                }
                if (b)
                {
                    // A plain translation; false keeps Stroke.Transform from applying the matrix
                    // to the stylus tip.
                    Matrix m = new Matrix();
                    m.Translate(offsetX, offsetY);
                    myStroke.Transform(m, false);
                }
            }
        }

        /// <summary>
        /// grid增加落笔点
        /// </summary>
        /// <param name="p">落笔点的坐标</param>
        public void add_point_grid(Point p, int rindex, int cindex)
        {
            // ww and hh sum the columns before cindex and the rows before rindex, so left_top plus
            // them is the cell's top-left corner; both indexes must be valid.
            double ww = 0.0, hh = 0.0;//笔画之前的总宽度
            for (int i = 0; i < cindex; i++)
            {
                ww += ColumnDefinitions[i].Width.Value;
            }
            for (int i = 0; i < rindex; i++)
            {
                hh += RowDefinitions[i].Height.Value;
            }
            // A point within 30 of the cell's left edge widens the column so the point ends 40
            // inside it. Example: with the edge at 200 and X at 210, the offset is 200+30-210+10 =
            // 30, so the column grows by 30, left_top.X drops by 30, and the new edge at 170 lies
            // 40 from the point.
            if (p.X < left_top.X + ww + DIS_TO_GRID_BOARD_TO_EXTEND)
            {
                double offsetX = left_top.X + ww + DIS_TO_GRID_BOARD_TO_EXTEND - p.X + 10;
                extend_grid_width(cindex, offsetX);
                left_top.X -= offsetX;
                // Margin follows the moved origin, so the grid grows leftward on screen.
                Margin = new Thickness(left_top.X, left_top.Y, 0.0, 0.0);
                HorizontalAlignment = HorizontalAlignment.Left;
                transformStrokes(-offsetX, 0, rindex, cindex, ExtendDirection.LEFT);
            }
            else if (p.X > left_top.X + ww + ColumnDefinitions[cindex].Width.Value - DIS_TO_GRID_BOARD_TO_EXTEND)
            {
                // The right side mirrors this, but the origin stays and later columns are shifted
                // instead.
                double offsetX = p.X - (left_top.X + ww + ColumnDefinitions[cindex].Width.Value - DIS_TO_GRID_BOARD_TO_EXTEND) + 10;
                extend_grid_width(cindex, offsetX);
                transformStrokes(offsetX, 0, rindex, cindex, ExtendDirection.RIGHT);
            }

            // Vertical growth is checked separately, so one call can extend both a column and a
            // row, though at most one side per axis.
            if (p.Y < left_top.Y + hh + DIS_TO_GRID_BOARD_TO_EXTEND)
            {
                double offsetY = left_top.Y + hh + DIS_TO_GRID_BOARD_TO_EXTEND - p.Y + 10;
                extend_grid_height(rindex, offsetY);
                left_top.Y -= offsetY;
                Margin = new Thickness(left_top.X, left_top.Y, 0.0, 0.0);
                VerticalAlignment = VerticalAlignment.Top;
                transformStrokes(0, -offsetY, rindex, cindex, ExtendDirection.UP);
            }
            else if (p.Y > left_top.Y + hh + RowDefinitions[rindex].Height.Value - DIS_TO_GRID_BOARD_TO_EXTEND)
            {
                double offsetY = p.Y - (left_top.Y + hh + RowDefinitions[rindex].Height.Value - DIS_TO_GRID_BOARD_TO_EXTEND) + 10;
                extend_grid_height(rindex, offsetY);
                transformStrokes(0, offsetY, rindex, cindex, ExtendDirection.DOWN);
            }
        }
        #endregion

        #region path
        public void drawPath(MyStroke stroke, GardeFenInkCanvas.PENWIDTH penStat, int rindex, int cindex)
        {
            Path p = new Path();
            // gridIndex grows with each call, so names within this grid stay distinct and
            // paths.Add meets no repeated key.
            stroke.strokeNum = "excelGrid" + gridIndex.ToString();
            stroke.RowIndex = rindex;
            stroke.ColIndex = cindex;
            strokes.Add(stroke);
            gridIndex++;//累加器，每个path有唯一的index与之对应

            p.Name = stroke.strokeNum;
            // The Path sits inside its cell, so its margin subtracts the grid's margin and the
            // sizes of the preceding columns and rows, letting canvas-coordinate geometry draw in
            // place. Example: a grid margin left of 100 and one preceding column 102 wide give
            // offleft -202, so canvas X 250 lands 48 into the cell.
            double offleft = -this.Margin.Left;
            double offtop = -this.Margin.Top;
            for (int i = 0; i < cindex; i++)
            {
                offleft -= ColumnDefinitions[i].Width.Value;
            }

            for (int i = 0; i < rindex; i++)
            {
                offtop -= RowDefinitions[i].Height.Value;
            }
            p.Margin = new Thickness(offleft, offtop, this.Margin.Right, this.Margin.Bottom);
            p.Data = stroke.getPathGeometry();
            p.StrokeLineJoin = PenLineJoin.Round;
            p.StrokeStartLineCap = PenLineCap.Round;
            p.StrokeEndLineCap = PenLineCap.Round;
            p.StrokeThickness = GardeFenInkCanvas.GetPenWidth(penStat);
            p.Stroke = ZalvaLor.Util.ColorUtil.Brush.GetBrush(stroke.DrawingAttributes.Color);
            paths.Add(p.Name, p);
            // Strokes with a non-empty tpSizeList are also filled with their color.
            if (stroke.tpSizeList != null && stroke.tpSizeList.Count > 0)
            {
                p.Fill = ZalvaLor.Util.ColorUtil.Brush.GetBrush(stroke.DrawingAttributes.Color);
            }

            Grid.SetColumn(p, cindex);
            Grid.SetRow(p, rindex);
            this.Children.Add(p);
        }
        #endregion
    }
}
