/*
 * Shows a single picker window where the user scrolls two wheels of labels 1 to 20 to choose a
 * table's row and column counts, then reports them through the InsertExcel event. On load, each
 * wheel's grid is filled with cyclic labels and scrolled far from its start, so it can be turned
 * both ways. Each scroll appends a label when near the end and enlarges the label under the
 * selection. Confirming reads both counts back from the scroll offsets, raises the event, logs and
 * closes. Closing clears the shared instance, so the next GetInstance call builds a fresh window.
 */
using JalteLor.CustomControl;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// InsertExcelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InsertExcelWindow : Window
    {
        /// <summary>
        /// Set by GetInstance and cleared by WindowClosed; a closed WPF window cannot be shown
        /// again, so the next request must build a new one.
        /// </summary>
        private static InsertExcelWindow instance = null;
        private static readonly object locker = new object();
        /// <summary>
        /// Carries the chosen row count, then the column count, each from 1 to MAX_ROWCOL_COUNT.
        /// </summary>
        public delegate void InsertExcelEventHandler(int row, int col);
        public event InsertExcelEventHandler InsertExcel;

        public static InsertExcelWindow GetInstance()
        {
            // The outer check skips the lock once a window exists; the inner check stops two
            // threads that both saw null from each building one.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new InsertExcelWindow();
                    }
                }
            }
            return instance;
        }

        private InsertExcelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both wheels cycle their labels from 1 to this value, and the counts read back use the
        /// same modulus.
        /// </summary>
        private const int MAX_ROWCOL_COUNT = 20;

        private void InsertExcelWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitScrollViewer(grdColCount);
            InitScrollViewer(grdRowCount);
        }

        /// <summary>
        /// 初始化滚动条内容
        /// </summary>
        /// <param name="grid"></param>
        private void InitScrollViewer(Grid grid)
        {
            // Adds 999 items at grid rows 0 to 998.
            for (int i = 4; i <= (1002); i++)
            {
                // The labels cycle through 1..20. For example, i = 4 gives 20 and i = 5 gives 1.
                int num = (i + 15) % MAX_ROWCOL_COUNT + 1;
                AddScrollViewerItem(grid, num, i - 4);
            }
            // This starts 1001 items of 72 units down and leaves room to scroll both ways. At
            // offset 72072 the reported value is 1001 % 20 + 1 = 2.
            sclvRowCount.ScrollToVerticalOffset(SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT * 1001);
            sclvColCount.ScrollToVerticalOffset(SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT * 1001);
            // Only the wheel just filled is highlighted, since on the first call the row grid has
            // no children yet.
            if (grid == grdRowCount) SetSelectedTextRowSize();
            if (grid == grdColCount) SetSelectedTextColSize();
        }

        private void ScrollFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking boundary feedback handled stops WPF from shifting the whole window when a
            // touch pan reaches the scroll limit.
            e.Handled = true;
        }

        private void WindowClosed()
        {
            // Cleared before closing so GetInstance never hands out the closed window.
            instance = null;
            this.Close();
        }

        private void BtnCancle_Click(object sender, RoutedEventArgs e)
        {
            WindowClosed();
        }

        private void BtnSure_Click(object sender, RoutedEventArgs e)
        {
            // The offset in whole items, mod 20 plus 1, is the label under the selection: at 5
            // items down, 5 % 20 + 1 = 6, the same label the highlighting marks at child 6.
            int row = (int)(sclvRowCount.VerticalOffset / SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT) % MAX_ROWCOL_COUNT + 1;
            int col = (int)(sclvColCount.VerticalOffset / SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT) % MAX_ROWCOL_COUNT + 1;
            InsertExcel.Invoke(row, col);
            Common.GlobalConst.SAGER_REC_LOG(String.Format("点击确定，插入({0}*{1})表格", row, col), Common.GlobalConst.DebugLevelType.Info);
            WindowClosed();
        }

        /// <summary>
        /// Does the same as the confirm click, for touch input.
        /// </summary>
        private void Button_TouchDown(object sender, RoutedEventArgs e)
        {
            int row = (int)(sclvRowCount.VerticalOffset / SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT) % MAX_ROWCOL_COUNT + 1;
            int col = (int)(sclvColCount.VerticalOffset / SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT) % MAX_ROWCOL_COUNT + 1;
            InsertExcel.Invoke(row, col);
            Common.GlobalConst.SAGER_REC_LOG(String.Format("点击确定，插入({0}*{1})表格", row, col), Common.GlobalConst.DebugLevelType.Info);
            WindowClosed();
        }

        //行数工作面板
        private void sclvRowCount_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Near the end (within four items of the last child), one item is appended so the
            // wheel never runs out. Its label continues the cycle, so after 20 comes 20 % 20 + 1 =
            // 1. Its grid row is the current child count, since each row holds one TextBlock.
            if (sclvRowCount.VerticalOffset >= (grdRowCount.Children.Count - 4) * SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT)
            {
                int lastContent = int.Parse(((TextBlock)grdRowCount.Children[grdRowCount.Children.Count - 1]).Text);
                AddScrollViewerItem(grdRowCount, lastContent % MAX_ROWCOL_COUNT + 1, grdRowCount.Children.Count);
            }
            SetSelectedTextRowSize();
        }
        /// <summary>
        /// 标记选中的行数
        /// </summary>
        private void SetSelectedTextRowSize()
        {
            //设置选中的行的FontSize=30，字体加粗
            int selectedRowNum = (int)(sclvRowCount.VerticalOffset / SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT) + 1;

            // All labels are reset first, then child offset/height + 1 is enlarged. Child k shows
            // (k + 19) % 20 + 1, so at 5 items down, child 6 shows 6.
            foreach (TextBlock txt in grdRowCount.Children)
            {
                txt.FontSize = 20;
                txt.FontWeight = FontWeights.Normal;
            }
            ((TextBlock)grdRowCount.Children[selectedRowNum]).FontSize = 30;
            ((TextBlock)grdRowCount.Children[selectedRowNum]).FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// 填充滚动条的内容
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="content"></param>
        /// <param name="rowNum"></param>
        private void AddScrollViewerItem(Grid grid, int content, int rowNum)
        {
            //添加行
            RowDefinition row = new RowDefinition();
            // The row height is the scroll viewer's item height, which its snapping and the
            // value read back from the offset rest on.
            row.Height = new GridLength(SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT);
            // Rows and children are added in step, so a child's index equals its row, which the
            // scroll handlers and highlighting rely on.
            grid.RowDefinitions.Add(row);
            TextBlock txt = new TextBlock();
            txt.Text = System.Convert.ToString(content);
            txt.FontSize = 20;
            txt.Foreground = new SolidColorBrush(Colors.Black);
            txt.Opacity = 0.6;
            txt.VerticalAlignment = VerticalAlignment.Center;
            txt.HorizontalAlignment = HorizontalAlignment.Center;
            txt.SetValue(Grid.RowProperty, rowNum);
            grid.Children.Add(txt);
        }

        //列数工作面板
        private void sclvColCount_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Extends the column wheel by the same rule as the row wheel.
            if (sclvColCount.VerticalOffset >= (grdColCount.Children.Count - 4) * SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT)
            {
                int lastContent = int.Parse(((TextBlock)grdColCount.Children[grdColCount.Children.Count - 1]).Text);
                AddScrollViewerItem(grdColCount, lastContent % MAX_ROWCOL_COUNT + 1, grdColCount.Children.Count);
            }
            SetSelectedTextColSize();
        }
        /// <summary>
        /// 标记选中的列数
        /// </summary>
        private void SetSelectedTextColSize()
        {
            //设置选中的列的FontSize=30，字体加粗
            int selectedRowNum = (int)(sclvColCount.VerticalOffset / SelectScrollViewer.SCROLLVIEWER_ITEM_HEIGHT) + 1;

            // Mirrors the row highlighting, resetting every column label before enlarging the
            // selected one.
            foreach (TextBlock txt in grdColCount.Children)
            {
                txt.FontSize = 20;
                txt.FontWeight = FontWeights.Normal;
            }
            ((TextBlock)grdColCount.Children[selectedRowNum]).FontSize = 30;
            ((TextBlock)grdColCount.Children[selectedRowNum]).FontWeight = FontWeights.Bold;
        }
    }
}
