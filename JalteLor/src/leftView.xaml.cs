/*
 * Shows pages as a vertical strip of thumbnails and reports page selection, removal and insertion
 * to its host through callbacks. AddView wraps a PathGrid in a ViewInkCanvas, wires its handlers,
 * numbers it and stacks it in leftCanvas at 171-unit steps. Tapping a thumbnail hides the add
 * controls on all thumbnails, shows them on the tapped one and passes its PathGrid and PageIndex
 * to ChangeInkCanvas. The close image passes its PathGrid to Remove, and the top and bottom
 * buttons raise Add. Touch handlers set flags so that the mouse event that follows a touch is not
 * handled a second time.
 */
using ZalvaLor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace JalteLor
{
    /// <summary>
    /// 页码左面栏
    /// </summary>
    public partial class leftView : UserControl
    {
        #region 页码左面栏

        /// <summary>
        /// Set by inkCanvasGrid_TouchDown and cleared by the next inkCanvasGrid_MouseDown, which
        /// returns early if that event came from a stylus device.
        /// </summary>
        bool IsClickForInkCanvasGrid = false;//标识：是否是在 inkCanvasGrid_TouchDown事件中
        bool IsClickForCloseImg = false;//标识：是否是在closeImg_TouchDown事件中

        public leftView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 添加视图方法
        /// </summary>
        /// <param name="inkCanvas"></param>
        public ViewInkCanvas AddView(ZalvaLor.PathGrid inkCanvas)
        {
            ViewInkCanvas view = new ViewInkCanvas();

            // The view's Tag holds the PathGrid that OnChangeInkCanvas reads. The grid's Tag
            // points back to the view so the shared handlers can find it. The close image's Tag
            // holds the PathGrid for OnRemove.
            view.Tag = inkCanvas;
            view.inkCanvasGrid.TouchDown += new EventHandler<TouchEventArgs>(inkCanvasGrid_TouchDown);
            view.inkCanvasGrid.MouseDown += new MouseButtonEventHandler(inkCanvasGrid_MouseDown);
            view.inkCanvasGrid.Tag = view;
            view.closeImg.TouchDown += new EventHandler<TouchEventArgs>(closeImg_TouchDown);
            view.closeImg.MouseDown += new MouseButtonEventHandler(closeImg_MouseDown);
            view.closeImg.Tag = inkCanvas;
            // The count is read before the view is added, so the first view is numbered 1.
            view.numLabel.Content = leftCanvas.Children.Count + 1;
            view.SetInkPic("", PathGrid.SelectedBackgroundManage.Left);
            
            //刷新布局座标
            Point point = new Point(0, 171 * leftCanvas.Children.Count);
            view.SetValue(Canvas.LeftProperty, point.X);
            view.SetValue(Canvas.TopProperty, point.Y);
            leftCanvas.Children.Add(view);

            //重新布局画布的大小
            leftCanvas.Height = 171 * leftCanvas.Children.Count;

            return view;
        }

        /// <summary>
        /// 添加的委托
        /// </summary>
        /// <param name="num"></param>
        /// <param name="isOpenHmf"></param>
        public delegate void AddHandler(Common.GlobalConst.AddInkCanvasEnum num, bool isOpenHmf);
        public event AddHandler Add;
        public System.Action<PathGrid, int> ChangeInkCanvas; //委托处理
        public System.Action<PathGrid> Remove { get; set; } //委托

        private void inkCanvasGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsClickForInkCanvasGrid)
            {
                IsClickForInkCanvasGrid = false;
                // A set flag with a stylus device means this is the mouse event raised after a
                // touch that was already handled. A plain mouse click still runs after the flag is
                // cleared.
                if (e.StylusDevice != null) return;
            }

            // The loop casts every child to ViewInkCanvas, so adding any other element type to
            // leftCanvas would throw here.
            foreach (ViewInkCanvas inkCanvas in leftCanvas.Children)
            {
                inkCanvas.HiddenAdd();
            }

            ViewInkCanvas view = ((Grid)sender).Tag as ViewInkCanvas;
            view.ShowAdd();
            
            OnChangeInkCanvas(view);
            e.Handled = true;
        }

        private void inkCanvasGrid_TouchDown(object sender, TouchEventArgs e)
        {
            foreach (ViewInkCanvas inkCanvas in leftCanvas.Children)
            {
                inkCanvas.HiddenAdd();
            }

            ViewInkCanvas view = ((Grid)sender).Tag as ViewInkCanvas;
            view.ShowAdd();

           
            OnChangeInkCanvas(view);
            e.Handled = true;
            // The flag is set only after the selection has run, so it affects only the mouse event
            // that follows.
            IsClickForInkCanvasGrid = true;
        }

        private void closeImg_TouchDown(object sender, TouchEventArgs e)
        {
            PathGrid inkCanvas = ((Grid)sender).Tag as PathGrid;
            OnRemove(inkCanvas);
            e.Handled = true;
            // Same guard as for the page grid: while set, closeImg_MouseDown skips the promoted
            // mouse event so a touch does not remove twice.
            IsClickForCloseImg = true;
        }

        private void closeImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsClickForCloseImg)
            {
                IsClickForCloseImg = false;
                if (e.StylusDevice != null) return;
            }
            PathGrid inkCanvas = ((Grid)sender).Tag as PathGrid;
            OnRemove(inkCanvas);
            e.Handled = true;
        }

        /// <summary>
        /// 菜单点击增加画布,在当前选中画布下创建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BottomAddBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers, the click does nothing. Both add buttons pass false for
            // isOpenHmf.
            if (Add != null)
            {
                Add(Common.GlobalConst.AddInkCanvasEnum.AddBottom, false);
            }
        }

        /// <summary>
        /// 菜单点击增加画布，上面一样
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TopAddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Add != null)
            {
                Add(Common.GlobalConst.AddInkCanvasEnum.AddTop, false);
            }
        }

        /// <summary>
        /// 选择画布的事件
        /// </summary>
        /// <param name="view"></param>
        private void OnChangeInkCanvas(ViewInkCanvas view)
        {
            if (ChangeInkCanvas == null || null == view) return;
            // A negative PageIndex suppresses the callback, but the add controls have already been
            // switched by the caller.
            if (view.PageIndex < 0) return;
          
            ChangeInkCanvas(view.Tag as PathGrid, view.PageIndex);
        }

        /// <summary>
        /// 删除时候调用的事件
        /// </summary>
        /// <param name="pathGrid"></param>
        private void OnRemove(PathGrid pathGrid)
        {
            // This only forwards the PathGrid. The thumbnail is not taken out of leftCanvas here.
            if (Remove == null || null == pathGrid) return;
            
            Remove(pathGrid);
        }
        #endregion
    }
}
