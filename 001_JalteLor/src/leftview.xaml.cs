/*
 * Runs a vertical strip of page thumbnails. AddView creates a ViewInkCanvas for each PathGrid,
 * stacks it in leftCanvas and wires its controls through Tag links: the thumbnail's Tag is its
 * PathGrid, and its focus button and ink grid point back to the thumbnail. Selecting a thumbnail
 * shows its add buttons, hides those on all other thumbnails and raises ChangeInkCanvas with its
 * PathGrid and page index. Close controls raise Remove with the PathGrid, and the add buttons
 * raise Add with TOP or BOTTOM.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using ZalvaLor;
using WhiteBoardHelper;
using Microsoft.Surface.Presentation.Controls;
using Common.Language;

namespace JalteLor
{
    /// <summary>
    /// leftview.xaml 的交互逻辑
    /// </summary>
    public partial class leftView : UserControl
    {
        /// <summary>
        /// Signature of the Add event; this control always passes false for isOpenHmf.
        /// </summary>
        public delegate void AddHandler(GlobalConst.AddInkCanvasEnum num, bool isOpenHmf);
        #region 属性
        public Action<PathGrid> Remove { get; set; }
        #endregion
        /// <summary>
        /// Ignores the request when no handler is attached or the sender's Tag was not a PathGrid.
        /// </summary>
        private void OnRemove(PathGrid pathGrid)
        {
            if (null == Remove || null == pathGrid) return;
            Remove(pathGrid);
        }
        public Action<PathGrid, int> ChangeInkCanvas;
        public event AddHandler Add;
        #region 方法
        /// <summary>
        /// A negative PageIndex stops the switch, so only thumbnails with a valid page index are
        /// reported.
        /// </summary>
        private void OnChangeInkCanvas(ViewInkCanvas view)
        {
            if (null == ChangeInkCanvas || null == view) return;
            if (view.PageIndex < 0) return;
            ChangeInkCanvas(view.Tag as PathGrid, view.PageIndex);
        }
        #endregion
        public leftView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Label and position come from the child count before the add. With 2 children, the new
        /// thumbnail is labelled 3, placed at Top 342, and the canvas grows to 513.
        /// </summary>
        public ViewInkCanvas AddView(PathGrid inkCanvas)
        {
            ViewInkCanvas tempView = new ViewInkCanvas();
            tempView.topAddBtn.Click += TopAddBtn_Click;
            tempView.bottomAddBtn.Click += BottomAddBtn_Click;
            tempView.focusBtn.Tag = tempView;
            tempView.Tag = inkCanvas;
            tempView.focusBtn.Click += FocusBtn_Click;
            tempView.clostBtn.Click += CloseBtn_Click;
            tempView.clostBtn.Tag = inkCanvas;            
            // These Tags let the shared handlers find the thumbnail or PathGrid from the sender
            // alone.
            tempView.inkCanvasGrid.MouseDown += inkCanvasGrid_MouseDown;
            tempView.inkCanvasGrid.Tag = tempView;
            tempView.closeImg.MouseDown += closeImg_MouseDown;
            tempView.closeImg.Tag = inkCanvas;
            tempView.numLabel.Content = leftCanvas.Children.Count + 1;
            tempView.SetInkPic(string.Empty, PathGrid.SelectedBackgroundManage.NONE_BACKGROUND);
            Point point = new Point(0, 171 * leftCanvas.Children.Count);
            tempView.SetValue(Canvas.LeftProperty, point.X);
            tempView.SetValue(Canvas.TopProperty, point.Y);
            leftCanvas.Children.Add(tempView);
            leftCanvas.Height = 171 * leftCanvas.Children.Count;
            return tempView;
        }

        private void inkCanvasGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The loop casts every child of leftCanvas to ViewInkCanvas, so the canvas must hold
            // only thumbnails.
            foreach (ViewInkCanvas item in leftCanvas.Children)
            {
                item.HiddenAdd();
            }
            var tag = (sender as Grid).Tag as ViewInkCanvas;
            tag.ShowAdd();
            OnChangeInkCanvas(tag);
        }

        private void closeImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PathGrid pathGrid = (sender as Grid).Tag as PathGrid;          
            OnRemove(pathGrid);
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            PathGrid pathGrid = (sender as SurfaceButton).Tag as PathGrid;
            OnRemove(pathGrid);
        }
        private void FocusBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (ViewInkCanvas item in leftCanvas.Children)
            {
                item.HiddenAdd();
            }
            // The same selection steps as a click on the ink grid, reached through the focus
            // button's Tag.
            var tag = (sender as SurfaceButton).Tag as ViewInkCanvas;         
            tag.ShowAdd();
            OnChangeInkCanvas(tag);
        }

        /// <summary>
        /// The Add handler decides where BOTTOM and TOP insert, because this control does not pass
        /// which thumbnail was clicked.
        /// </summary>
        private void BottomAddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (null != Add)
            {
                Add(GlobalConst.AddInkCanvasEnum.BOTTOM, false);
            }
        }

        private void TopAddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (null != Add)
            {
                Add(GlobalConst.AddInkCanvasEnum.TOP, false);
            }
        }
    }
}
