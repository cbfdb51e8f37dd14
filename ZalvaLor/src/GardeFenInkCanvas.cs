/*
 * Turns mouse and touch input, and PointItems replayed from other ends, into ink, erasing and
 * lasso selection on the page held in currPathGrid. Each event becomes a PointItem that goes out
 * through drawAction and into touchDownPoint, touchMovePoint or touchUpPoint, which write unless
 * an eraser exists. Writing keeps per-device points and sizes plus overlay segments on tempInkC;
 * at lift the stroke is recognised as a figure or stored as a named Path, and an undo snapshot is
 * taken. A background thread serves erasers every 5 ms through the UI thread, and selections live
 * in MoveGrid until released back into page coordinates.
 */
namespace ZalvaLor
{
    using ZalvaLor.Area;
    using ZalvaLor.Touch;
    using ZalvaLor.Util;
    using JalteLor.Util;
    using Microsoft.Expression.Interactivity.Input;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    public partial class GardeFenInkCanvas : Grid, IDrawHandle
    {
        // The whiteboard's names for the same modes are aliases at the end (MOVE: pictures and selections move in SELECT).
        public enum CurrentSettingMode { WRITE_ERASE, SELECT, SELECT_DELETE, ERASE, Normal, BgSelected,
            /// <summary>
            /// Each alias has the value of the member it names, so PENCIL == WRITE_ERASE and ERASER
            /// == ERASE. A comparison against currSettingMode cannot tell an alias from its target,
            /// and every check in this class is written against the first six members only.
            /// </summary>
            MOVE = SELECT, PAINT = WRITE_ERASE, MULTIPLE = WRITE_ERASE, SINGLE = WRITE_ERASE, SINGLEWRITE = WRITE_ERASE, SINGLETOUCH = WRITE_ERASE, PENCIL = WRITE_ERASE, ERASER = ERASE };

        /// <summary>
        /// Kind of input handed to select_down; the mouse handlers are the only callers and always
        /// pass MOUSE.
        /// </summary>
        private enum OperMode { TOUCH, MOUSE };

        /// <summary>
        /// Chosen from currSettingMode only by a touch down that finds no other contact tracked,
        /// and put back to UNINITIALIZED by resetMoveZoomParas. Touch move and up, and the mouse
        /// down and up handlers, branch on this value rather than on the setting mode.
        /// </summary>
        public enum CurrentOperationMode { UNINITIALIZED, SINGLE_WRITE_ERASE, MULTI_WRITE_ERASE, ZOOM_MOVE, SELECT, SELECT_DELETE };

        /// <summary>
        /// Turned into a width by GetPenWidth: FINE is the default width times inkSmallWidthRatio,
        /// MEDIUM the default, THICK the default times inkBigWidthRatio. With the initial 3.0, 0.2
        /// and 2.0 that gives 0.6, 3.0 and 6.0.
        /// </summary>
        public enum PENWIDTH { FINE, MEDIUM, THICK };

        /// <summary>
        /// Event counter used by ZoomMoveModeProcess to space out zoom and move samples; being
        /// static it is shared by every canvas, and resetMoveZoomParas sets it back to 0.
        /// </summary>
        public static int currZoomMovePointCnt = 0;

        /// <summary>
        /// 橡皮宽高比默认值
        /// </summary>
        private static readonly Size DEFAULT_ERASER_SIZE = new Size(133, 195);
        /// <summary>
        /// 设置墨迹工具属性值DrawingAttribute.Width参数值
        /// </summary>
        public static readonly double inkDrawingAttrWidth = 0.5;
        /// <summary>
        /// 画笔宽度，比墨迹属性Width默认值大
        /// </summary>
        public static double inkDrawingAttributeDefaultWidth = 3.0;
        /// <summary>
        /// 画笔宽度，缩小倍数
        /// </summary>
        public static double inkSmallWidthRatio = 0.2;
        /// <summary>
        /// 画笔宽度，放大倍数
        /// </summary>
        public static double inkBigWidthRatio = 2.0;
        /// <summary>
        /// 画笔宽倍数
        /// </summary>
        public static double WidthRatio = 1.0;
        /// <summary>
        /// 画笔宽倍数 默认值
        /// </summary>
        public static double DefaultWidthRatio = 1.0;
        /// <summary>
        /// 橡皮宽倍数 默认值 绘制宽度
        /// </summary>
        public static double DefaultEraseWidthRatio = 0.8;
        /// <summary>
        /// 橡皮宽倍数 默认值 图片横向比例值
        /// </summary>
        public static double DefaultEraseImgWidthRatio = 0.6;
        private static object LOCK = new object();
        /// <summary>
        /// Set by select_down when a press in SELECT mode lands on at least one image. While it is
        /// set, mouse moves draw no lasso and select_up turns the hit image into the selection
        /// instead of applying a lasso, then clears the flag.
        /// </summary>
        public static bool IsSingleClickSelectImg = false;
        /// <summary>
        /// Device id given to every mouse point, so the per-device dictionaries treat the mouse as
        /// one more contact beside the touch ids; SetEraser also stores it in the Tag of a freshly
        /// created eraser image.
        /// </summary>
        private const int MOUSE_ID = 100880;
        /// <summary>
        /// True between a mouse down that starts writing or erasing and the matching up. Mouse
        /// moves are ignored while it is false, and in ERASE mode the eraser loop re-activates
        /// every eraser on each pass while it is true.
        /// </summary>
        private bool MouseDownInCanvas = false;
        /// <summary>
        /// Read by a touch down that finds no other contact: true selects SINGLE_WRITE_ERASE, false
        /// MULTI_WRITE_ERASE.
        /// </summary>
        public static bool SingleWriteModeFlag = true;  //单笔写：只能一个人书写
        /// <summary>
        /// Copied into every MyStroke by InitMyStroke. Together with IsUsingTouchErase and a touch
        /// point it also makes the stroke width follow the contact size times WidthRatio instead of
        /// the pen width.
        /// </summary>
        public static bool SoftWriteModeFlag = true;    //笔尖朝下
        /// <summary>
        /// When releaseSelectImpl finishes while this is set, it switches currSettingMode back to
        /// WRITE_ERASE and clears the flag, so a figure selection ends in writing mode.
        /// </summary>
        public bool IsSelectFigure = false;
        /// <summary>
        /// Picks one of two placement schemes everywhere: true keeps images and circles positioned
        /// by RenderTransform matrices and lets selections rotate; false positions images by Margin
        /// and Center, rescales circle radii directly and limits selection gestures to translate
        /// and scale.
        /// </summary>
        public static bool isCanRotate = true;  //是否可以旋转
        /// <summary>
        /// When set, every point's contact size is the fixed testWidth by testHeight times
        /// WidthRatio, 100 by 60 at ratio 1, instead of the measured contact, both for the overlay
        /// segments and for the final stroke.
        /// </summary>
        public static bool testTpFlag = false;
        public static double testWidth = 100;
        public static double testHeight = 60;
        /// <summary>
        /// Static pen width step shared by all canvases; it sets the outline thickness of figures
        /// and is passed along when strokes are drawn into table cells.
        /// </summary>
        public static PENWIDTH penStat = PENWIDTH.MEDIUM;
        /// <summary>
        /// Holds the SelectionControl of the current selection. Its child count is the test
        /// select_down, delSelectedPath and releaseSelect use to decide whether a selection is
        /// open, so it must be emptied whenever a selection ends.
        /// </summary>
        private Canvas MoveGrid = new Canvas();
        /// <summary>
        /// The page being drawn on: strokes, Paths keyed by stroke name, images and tables. Almost
        /// every input and drawing method dereferences it, so it has to be assigned before any
        /// input arrives.
        /// </summary>
        public PathGrid currPathGrid;
        /// <summary>
        /// Started in the constructor; runs eraserPoint for the life of the process.
        /// </summary>
        private Thread EraserThread;

        /// <summary>
        /// Added to the time count in CreateFigureName and bumped after each name, so figures named
        /// within the same time unit still get different hex suffixes; it wraps to 0 at
        /// MAX_OF_INDEX.
        /// </summary>
        private static int nameIndex = 0;
        private static object nameIndex_mutex = new object();
        /// <summary>
        /// Filled once from MAC by the first CreateFigureName call; being static, it is shared by
        /// all canvases and does not follow later changes to MAC.
        /// </summary>
        private static string shortMac = null;

        // 点处理相关参数
        #region TOUCH
        private Action<PointItem> drawAction = null;

        /// <summary>
        /// Receives drawAction from whichever of SetOnCommand or the PageHelper setter runs second.
        /// OnRemoteCommand offers it remote items only after the erase, base and figure handlers
        /// have declined them.
        /// </summary>
        private IPageHandle pageHelper = null;
        #endregion

        /// <summary>
        /// When true, touchMoveWrite never starts a new overlay segment, however long the stroke
        /// gets; the final stroke is unaffected either way.
        /// </summary>
        public static bool IgnoreLongStroke { get; set; }
        /// <summary>
        /// Mouse down, move and up write or erase only while this is true; every touch down sets it
        /// to false, so touch input switches mouse writing off until something sets it again.
        /// </summary>
        public static bool UsingMouseWrite { get; set; }
        /// <summary>
        /// Chooses the eraser store: true uses the HiThreadSafeList currEraserDevDictCopyEx, false
        /// the plain list currEraserDevDictCopy. Each helper reads only one store, so switching
        /// while an eraser is alive leaves that eraser in the store no longer read.
        /// </summary>
        public static bool OptimizeErase { get; set; }
        public static bool UsingRedoUndo
        {
            get
            {
                // Kept on ToolDefFactory as a static, so the setting is shared; OnRemoteRedoUndo
                // records replayed remote actions into undo only while it is true.
                return ToolDefFactory.UsingRedoUndo;
            }
            set
            {
                ToolDefFactory.UsingRedoUndo = value;
            }
        }
        //立刻写入检测回调
        public Func<bool> WriteAble { get; set; }
        /// <summary>
        /// 框选功能是否打开
        /// </summary>
        public bool UsingAreaSelect
        {
            get
            {
                // Backed by a static of AreaSelectUtil, so setting it on one canvas changes it for
                // every canvas.
                return AreaSelectUtil.UsingAreaSelect;
            }
            set
            {
                AreaSelectUtil.UsingAreaSelect = value;
            }
        }
        /// <summary>
        /// 设置远程操作回调事件处理
        /// </summary>
        /// <param name="action"></param>
        public void SetOnCommand(Action<PointItem> action)
        {
            // Stored so that a PageHelper assigned later also receives it; the same action gets
            // every outgoing PointItem from OnDrawHandle and the Send...ToRemote methods.
            drawAction = action;
            if (PageHelper != null)
            {
                PageHelper.SetOnCommand(action);
            }
        }
        /// <summary>
        /// Read only by the first CreateFigureName call, which reduces it to shortMac.
        /// </summary>
        public string MAC { get; set; }
        /// <summary>
        /// 回调是否允许写入
        /// </summary>
        private bool IsWriteAble
        {
            get
            {
                // Without a callback writing is always allowed; otherwise each mouse and touch
                // handler calls it on every event and returns early when it gives false.
                if (null == WriteAble)
                {
                    return true;
                }
                return WriteAble();
            }
        }

        /// <summary>
        /// When true, a contact big enough to pass IsEraseModeByTouch can start an eraser on touch
        /// down, and touch strokes take their width from the measured contact size.
        /// </summary>
        public static bool IsUsingTouchErase { get; set; }
        /// <summary>
        /// Invoked without a null check by every touch down, so it must be set before touch input
        /// starts.
        /// </summary>
        public static Action SetCursorStatusAction { get; set; }
        /// <summary>
        /// Input queue filled by both CreateAndAdd methods under a lock on the list itself;
        /// getPoint drains it under the same lock.
        /// </summary>
        private List<PointItem> pointList = new List<PointItem>();
        /// <summary>
        /// Builds a PointItem carrying the current colour, width, ratio and setting mode, marks it
        /// as mouse input with device MOUSE_ID at the position relative to this canvas, queues it
        /// and sends it out. The caller still passes the item to touchDownPoint, touchMovePoint or
        /// touchUpPoint itself.
        /// </summary>
        private PointItem CreateAndAddMousePoint(MouseEventArgs e, PointItem.CommandAction action)
        {
            //创建消息对象
            var item = CreateRemotePointItem(action);
            // A null Tpoint is how later code tells a mouse point from a touch: widths then come
            // from the pen instead of a contact size, and erasers follow lastPoint instead of
            // LastPoint.
            item.Tpoint = null;
            InitPointItem(item, PointItem.InputDevice.Mouse, MOUSE_ID, e.GetPosition(this));

            //添加到输入数据队列
            lock (pointList)
            {
                pointList.Add(item);
            }

            //输出到句柄
            OnDrawHandle(item);

            //返回
            return item;
        }
        /// <summary>
        /// Same as CreateAndAddMousePoint, but keeps a HiTouchPoint with the contact's position and
        /// size and uses the touch device's id; coordinates are rounded and eraser size data may be
        /// attached before the item is queued and sent.
        /// </summary>
        private PointItem CreateAndAddHiTouchPoint(TouchEventArgs e, PointItem.CommandAction action)
        {
            //创建对象
            var item = CreateRemotePointItem(action);
            //获取触碰面积
            var tp = new HiTouchPoint(e, this);
            item.Tpoint = tp;
            InitPointItem(item, PointItem.InputDevice.Touch, e.TouchDevice.Id, tp.Position);

            //保留小数点
            item.point.X = DoubleUtil.ChangeDoubleValue(item.point.X);
            item.point.Y = DoubleUtil.ChangeDoubleValue(item.point.Y);

            //添加到输入数据队列
            lock (pointList)
            {
                pointList.Add(item);
            }

            //输出点相关操作
            if (OptimizeErase)
            {
                OnCreateAndAddHiTouchPointEx(item);
            }
            else
            {
                OnCreateAndAddHiTouchPoint(item);
            }

            //输出到事件句柄
            OnDrawHandle(item);

            return item;
        }

        private static void InitPointItem(PointItem item, PointItem.InputDevice device, int deviceId, Point point)
        {
            item.Device = device;
            item.DeviceId = deviceId;
            item.point.X = point.X;
            item.point.Y = point.Y;
        }

        /// <summary>
        /// Empties the overlay's strokes, lasso included; overlay children such as the debug dots
        /// and eraser images are left in place.
        /// </summary>
        public void clearTempInkC()
        {
            tempInkC.Strokes.Clear();
            tempInkC.Strokes.RemoveIfExist(SelectPathStroke);
        }
        /// <summary>
        /// Lasso or rectangle stroke of the selection gesture in progress, null when none.
        /// select_up consumes it and nulls it; the idle timer and ManualUpWhileChangeMode apply it
        /// when the gesture is abandoned without an up.
        /// </summary>
        SelectPathStroke SelectPathStroke = null;
        /// <summary>
        /// Anchor of a rectangle selection; in SELECT mode every mouse move rebuilds the rectangle
        /// from this point to the pointer.
        /// </summary>
        Point SelectPathDownPoint = new Point();

        /// <summary>
        /// Starts a selection gesture at (x, y) when no selection is open. In SELECT mode images
        /// under the point win over strokes: if any is hit, one image is kept for select_up and no
        /// lasso starts. Otherwise a one-point select stroke is put on the overlay for the move
        /// handlers to extend.
        /// </summary>
        private void select_down(OperMode oper, double x, double y)
        {
            tempInkC.Strokes.RemoveIfExist(this.SelectPathStroke);
            if (MoveGrid.Children.Count == 0)
            {
                //查看图片是否被满足0级选中，图片的选中相较于墨迹具有优先权
                if (currSettingMode == GardeFenInkCanvas.CurrentSettingMode.SELECT)
                {
                    // Cleared on each press so only images under this press are candidates.
                    SingleClickSelectImglist.Clear();
                    List<Image> innImagesList = new List<Image>();
                    for (int i = 0; i < currPathGrid.imgList.Count; i++)
                    {
                        bool SingleClickSelectImg = false;
                        // Rotatable images need the hit test that takes their RenderTransform into
                        // account; the other test goes by their layout position.
                        if (isCanRotate)
                        {
                            SingleClickSelectImg = SelectedClass.IsImgSelectedBySingleClickCanRotate(currPathGrid.imgList[i].Img, x, y);
                        }
                        else
                        {
                            SingleClickSelectImg = SelectedClass.IsImgSelectedBySingleClick(currPathGrid.imgList[i].Img, x, y);
                        }
                        if (SingleClickSelectImg)
                        {
                            SingleClickSelectImglist.Add(currPathGrid.imgList[i]);
                            innImagesList.Add(currPathGrid.imgList[i].Img);
                            IsSingleClickSelectImg = true;
                        }
                    }
                    if (IsSingleClickSelectImg)
                    {
                        //调整QpathGrid的children顺序，如果在上层选中，就调整到最后
                        if (SingleClickSelectImglist.Count() > 1)
                        {
                            int selectIndex = 0;
                            foreach (UIElement element in currPathGrid.Children)
                            {
                                if (element is Image)
                                {
                                    Image item = element as Image;
                                    if (innImagesList.Contains(item))
                                    {
                                        selectIndex = innImagesList.IndexOf(item);
                                    }
                                }
                            }
                            ImgClass inrImg = SingleClickSelectImglist[selectIndex];
                            SingleClickSelectImglist.Clear();
                            SingleClickSelectImglist.Add(inrImg);
                        }
                        // Returns with IsSingleClickSelectImg still set, so the matching select_up
                        // moves the kept image instead of applying a lasso.
                        return;
                    }
                }
                // A one-point stroke; mouse moves either rebuild it as a rectangle or append to it
                // as a freehand lasso.
                StylusPointCollection STL = new StylusPointCollection();
                STL.Add(new StylusPoint(x, y));

                this.SelectPathStroke = new SelectPathStroke(STL);
                // Thickness 15 in gray is the look of the lasso while it is drawn on the overlay.
                SelectPathStroke.DrawingAttributes.Width = SelectPathStroke.DrawingAttributes.Height = 15;
                SelectPathStroke.DrawingAttributes.Color = Colors.Gray;
                // Configured by AreaSelectUtil for the current operation mode; the mouse handlers
                // reach this method when that mode, or the setting mode with area select on, is a
                // select mode.
                AreaSelectUtil.OnSelectPathStroke(this.SelectPathStroke, currOperMode);

                tempInkC.Strokes.Add(SelectPathStroke);
                SelectPathDownPoint = new Point(x, y);
            }
            else
            {
                // A press on the selection (its delete icon) keeps it; a press elsewhere drops it.
                releaseSelect(x, y, false);
            }
        }

        /// <summary>
        /// 生成表格的边界笔迹
        /// </summary>
        private void GetExcelGridBoardStrokes(ExcelGrid excel_grid, ref StrokeCollection boarderSC)
        {
            // Builds four 50-point strokes along the table's edges so a lasso hit test on them can
            // pick the table up; the edges are inset by 5 when both sides exceed 5. Example:
            // LeftTop (100,100), size 205 by 105: inset 5, corner (105,105), stepX 4, stepY 2, top
            // edge (109,105) to (305,105), bottom edge at y 205.
            double offset = 0;
            if (excel_grid.Width > 5 && excel_grid.Height > 5)
            {
                offset = 5;
            }
            Point leftTop = new Point(excel_grid.LeftTop.X + offset, excel_grid.LeftTop.Y + offset);
            double stepX = (excel_grid.Width - offset) / 50;
            double stepY = (excel_grid.Height - offset) / 50;
            StylusPointCollection topPoints = new StylusPointCollection();
            StylusPointCollection leftPoints = new StylusPointCollection();
            StylusPointCollection rightPoints = new StylusPointCollection();
            StylusPointCollection bottomPoints = new StylusPointCollection();
            StylusPoint topPoint = new StylusPoint();
            StylusPoint leftPoint = new StylusPoint();
            StylusPoint rightPoint = new StylusPoint();
            StylusPoint bottomPoint = new StylusPoint();
            topPoint.Y = leftTop.Y;
            topPoint.X = leftTop.X;
            rightPoint.X = leftTop.X + excel_grid.Width - offset;
            rightPoint.Y = leftTop.Y;
            leftPoint.X = leftTop.X;
            leftPoint.Y = leftTop.Y;
            bottomPoint.X = leftTop.X;
            bottomPoint.Y = leftTop.Y + excel_grid.Height - offset;
            // Each point is stepped before it is added, so every edge starts one step away from
            // its starting corner and ends exactly on the far corner after 50 steps.
            for (int i = 0; i < 50; i++)
            {
                topPoint.X += stepX;
                rightPoint.Y += stepY;
                leftPoint.Y += stepY;
                bottomPoint.X += stepX;
                topPoints.Add(topPoint);
                rightPoints.Add(rightPoint);
                leftPoints.Add(leftPoint);
                bottomPoints.Add(bottomPoint);
            }
            // Plain Strokes rather than MyStroke or FigureStroke, so once they are in a selection
            // the release code skips them and rebuilds no Path for them.
            boarderSC.Add(new Stroke(topPoints));
            boarderSC.Add(new Stroke(rightPoints));
            boarderSC.Add(new Stroke(leftPoints));
            boarderSC.Add(new Stroke(bottomPoints));
        }

        /// <summary>
        /// 计算选中笔迹的外接矩形，并适当扩大
        /// </summary>
        private void getSelectedRect(StrokeCollection selectSc, ref Rect rect)
        {
            // Bounds of the selected strokes, padded: a side under 35 is widened to 35 around its
            // centre, a longer side grows by 10 at each end. Example: width 20 at left 100 becomes
            // 35 at left 92.5; width 100 at left 100 becomes 120 at left 90.
            double left = selectSc.GetBounds().Left;
            double top = selectSc.GetBounds().Top;
            double width = selectSc.GetBounds().Width;
            double height = selectSc.GetBounds().Height;
            if (width < 35)
            {
                width = 35;
                left -= (35 - selectSc.GetBounds().Width) / 2;
            }
            else
            {
                width += 20;
                left -= 10;
            }
            if (height < 35)
            {
                height = 35;
                top -= (35 - selectSc.GetBounds().Height) / 2;
            }
            else
            {
                height += 20;
                top -= 10;
            }
            rect = new Rect(left, top, width, height);
        }

        /// <summary>
        /// Per-device time of the touch down, on the same millisecond clock as LastMoveTimeDevDict;
        /// it is removed together with that entry on up or on idle timeout.
        /// </summary>
        Dictionary<int, long> DownTimeDevDict = new Dictionary<int, long>();
        /// <summary>
        /// Per-device time of the latest move; ResetParaAfterOverTimer_Tick treats any device
        /// silent for 500 ms or more as lifted and finishes its stroke.
        /// </summary>
        Dictionary<int, long> LastMoveTimeDevDict = new Dictionary<int, long>();
        /// <summary>
        /// Raised without a null check by OnRedoUndo and AddImg, so a handler has to be attached
        /// before the first undo snapshot or image add.
        /// </summary>
        public event EnableUndoEvent enableUndo;
        /// <summary>
        /// Line segments of recent strokes that is_polygon keeps so a polygon can be closed across
        /// several strokes; drawfigure clears it after drawing a non-table figure, so used lines
        /// cannot close a second one.
        /// </summary>
        public List<RecFigureLib.Line> LastestLineList = new List<RecFigureLib.Line>();
        /// <summary>
        /// Ticks every 100 ms on the UI thread; each tick forces an up for idle devices and stops
        /// the timer once nothing is left to track.
        /// </summary>
        System.Windows.Threading.DispatcherTimer ResetParaAfterOverTimer;
        private List<ImgClass> SingleClickSelectImglist = new List<ImgClass>();
        public delegate void EnableUndoEvent();
        /// <summary>
        /// Either graphicMode or gridMode makes after_up try figure recognition; gridMode also
        /// turns recognised rectangles into tables and lets strokes started inside a table cell be
        /// drawn into that cell.
        /// </summary>
        public bool graphicMode = false;
        public bool gridMode = false;
        /// <summary>
        /// Overlay for strokes still being drawn, the lasso and debug dots. Its EditingMode is
        /// None, so it shows only strokes the code adds and collects no ink of its own.
        /// </summary>
        private InkCanvas tempInkC = new InkCanvas();
        #region 书写相关
        /// <summary>
        /// Colour and width used for new strokes and for outgoing PointItems; ReceiveCommand swaps
        /// in the sender's values while it replays an item and restores them afterwards.
        /// </summary>
        private DrawingAttributes inkDrawingAttribute = new DrawingAttributes();
        public DrawingAttributes InkDrawingAttribute
        {
            get
            {
                return inkDrawingAttribute;
            }
            set
            {
                inkDrawingAttribute = value;
            }
        }

        /// <summary>
        /// Setting this does not touch currOperMode, which is re-derived only by a touch down that
        /// finds no contact tracked; the mouse move handler and area-select branches read the
        /// setting mode directly.
        /// </summary>
        public CurrentSettingMode CurrSettingMode
        {
            get
            {
                return currSettingMode;
            }
            set
            {
                currSettingMode = value;
            }
        }

        #region 参数定义

        /// <summary>
        /// Only UNINITIALIZED, SINGLE_WRITE_ERASE, MULTI_WRITE_ERASE, SELECT and SELECT_DELETE are
        /// assigned by the touch down in this class.
        /// </summary>
        private CurrentOperationMode currOperMode = CurrentOperationMode.UNINITIALIZED; // 当前操作模式

        /// <summary>
        /// OnRemoteBaseAction and OnArea replace it while replaying a remote item and restore it in
        /// a finally block, so a throwing replay cannot leave the sender's mode behind.
        /// </summary>
        private CurrentSettingMode currSettingMode = CurrentSettingMode.WRITE_ERASE;

        /// <summary>
        /// Latest PointItem per writing device; touchMoveWrite compares each new point with it to
        /// drop repeats, and the idle timer forces touchUpWrite for devices still listed here.
        /// </summary>
        private Dictionary<int, PointItem> currDevDict = new Dictionary<int, PointItem>(); //最近的设备点

        /// <summary>
        /// These are the points the final stroke is built from at lift; the overlay segments are
        /// display copies that may be split.
        /// </summary>
        public Dictionary<int, StylusPointCollection> currPointDict = new Dictionary<int, StylusPointCollection>(); //在DOWN-MOVE过程中，存储 设备id:一笔路径 的字典
        /// <summary>
        /// Parallel to currPointDict: one contact size per stored point, in the same order,
        /// becoming the final stroke's tpSizeList.
        /// </summary>
        public Dictionary<int, List<TouchPonitSize>> currTPSizeDict = new Dictionary<int, List<TouchPonitSize>>(); //在DOWN-MOVE过程中，存储一笔路径上的每一个点的设备接触面积字典

        /// <summary>
        /// All overlay segments of a device's current stroke, kept so touchUpWrite can take every
        /// one of them off the overlay at lift.
        /// </summary>
        public Dictionary<int, StrokeCollection> tempStrokeCollectionDict = new Dictionary<int, StrokeCollection>(); //在DOWN-MOVE过程中，存储正在DOWN-MOVE的所有设备id 的字典

        /// <summary>
        /// The one overlay segment a device's moves are currently extending; replaced by a fresh
        /// segment when a long stroke is split.
        /// </summary>
        private Dictionary<int, MyStroke> tempStrokeDict = new Dictionary<int, MyStroke>(); //在DOWN-MOVE过程中，存储正在画的设备id

        /// <summary>
        /// Passed by reference into ZoomMoveClass; while true the move part of a zoom step is
        /// skipped.
        /// </summary>
        public bool LostRefPoint = true;
        /// <summary>
        /// Contacts recorded for the current zoom and move sample in ZoomMoveModeProcess.
        /// </summary>
        private Dictionary<int, HiTouchPoint> currZoomMoveDevDict = new Dictionary<int, HiTouchPoint>(); //默认mode，存储正在按下设备id:接触点

        /// <summary>
        /// Contacts seen at the previous zoom and move sample, and also the set of touches the
        /// touch handlers are tracking: a first down adds to it, up removes, and once it is empty
        /// the next down counts as a first contact again.
        /// </summary>
        private Dictionary<int, HiTouchPoint> lastZoomMoveDevDict = new Dictionary<int, HiTouchPoint>(); //默认mode，缩放相关

        /// <summary>
        /// Reference contacts that ZoomMoveClass reads and rewrites by reference between samples.
        /// </summary>
        private KeyValuePair<int, HiTouchPoint> zoomRefPoint1 = new KeyValuePair<int, HiTouchPoint>();
        private KeyValuePair<int, HiTouchPoint> zoomRefPoint2 = new KeyValuePair<int, HiTouchPoint>();
        private KeyValuePair<int, HiTouchPoint> moveRefPoint = new KeyValuePair<int, HiTouchPoint>();
        #endregion
        #endregion
        /// <summary>
        /// Gate between zoom steps. It starts at 10 so the first eligible sample acts; after a step
        /// it is set to 0 and counted up once per eligible sample, so the next step needs it above
        /// 3 again: after 0 comes 1, skipped at 1, 2 and 3, acting at 4.
        /// </summary>
        private int moveNum = 10;
        /// <summary>
        /// Counter owned by ZoomMoveClass.GetZoomMoveModeWithCoExist, passed by reference.
        /// </summary>
        private int timeNum = 0;

        #region 缩放平移相关
        private ZoomMoveClass.CurrentZoomMoveMode currZoomMoveMode = ZoomMoveClass.CurrentZoomMoveMode.UNKNOWN; // 触控平移和缩放时的状态  
        /// <summary>
        /// Zoom percentage shown at the bottom centre while zooming; collapsed again on touch up.
        /// </summary>
        Label scaleLabel = new Label();
        /// <summary>
        /// Current zoom in percent, written by ZoomMoveClass.ZoomProcess by reference;
        /// clearAllContentImpl puts it back to 100.
        /// </summary>
        double zoomScale = 100.0;
        /// <summary>
        /// Per-device TouchPathImg children of this canvas; removed one by one on a ZOOM_MOVE touch
        /// up and all together by resetMoveZoomParas.
        /// </summary>
        Dictionary<int, TouchPathImg> touchPathDevDict = new Dictionary<int, TouchPathImg>();
        ZoomMoveClass.NowControlModel nowControlModel = ZoomMoveClass.NowControlModel.JudgeZoomOrMove;

        bool MoveZoomCoExist = false;
        #endregion

        #region 橡皮擦
        /// <summary>
        /// Device id to stroke number for strokes drawn while downTimer runs. Exactly five entries
        /// when the timer fires are read as a five-finger press, and those five strokes are taken
        /// off the page.
        /// </summary>
        private Dictionary<int, int> downStrokeNum = new Dictionary<int, int>();
        /// <summary>
        /// Non-null only between InitDownTimer and its first tick; drawPath records stroke numbers
        /// into downStrokeNum only while it is set.
        /// </summary>
        DispatcherTimer downTimer = null;
        /// <summary>
        /// Eraser store used when OptimizeErase is true; its count is read on the eraser thread
        /// while its items are changed through the UI thread.
        /// </summary>
        HiThreadSafeList<EraseTouchClass> currEraserDevDictCopyEx = new HiThreadSafeList<EraseTouchClass>();

        /// <summary>
        /// Eraser store used when OptimizeErase is false; additions and removals are made through
        /// UIUtil.OnDispatcher, and resetAllTempInfo empties it.
        /// </summary>
        List<EraseTouchClass> currEraserDevDictCopy = new List<EraseTouchClass>();
        /// <summary>
        /// Threshold size handed to IsEraseModeByTouch to decide whether a contact is an eraser;
        /// replaceable through SetEraserActiveSize.
        /// </summary>
        Size EraserActiveSize = new Size(50, 8);
        #endregion

        private const long ZOOMMOVE_MAX_DELTA_TIME = 0;

        private const int STROKE_NAME_LEN = 22;
        /// <summary>
        /// Bound at which nameIndex wraps back to 0.
        /// </summary>
        private const long MAX_OF_INDEX = 1000000000;
        /// <summary>
        /// An overlay segment must hold more than this many points before touchMoveWrite may split
        /// it.
        /// </summary>
        private const int SPLIT_LINE_POINTS = 13;

        /// <summary>
        /// 设置书写墨迹笔画宽度
        /// </summary>
        public static double SetInkDrawingAttributeDefaultWidth_Small()
        {
            // With the initial values 3.0 × 0.2 = 0.6; it only computes, nothing is stored despite
            // the name.
            return inkDrawingAttributeDefaultWidth * inkSmallWidthRatio;
        }
        /// <summary>
        /// 设置书写墨迹笔画宽度
        /// </summary>
        public static double SetInkDrawingAttributeDefaultWidth_Big()
        {
            // With the initial values 3.0 × 2.0 = 6.0; it only computes.
            return inkDrawingAttributeDefaultWidth * inkBigWidthRatio;
        }


        /// <summary>
        /// Gives a stroke the current pen colour, a tip whose width and height both equal the pen
        /// width, and the soft-write flag; called for overlay segments and for the final stroke so
        /// both look alike.
        /// </summary>
        private void InitMyStroke(MyStroke stroke)
        {
            stroke.DrawingAttributes.Width = InkDrawingAttribute.Width;
            stroke.DrawingAttributes.Height = InkDrawingAttribute.Width;
            stroke.DrawingAttributes.Color = InkDrawingAttribute.Color;

            stroke.isSoftWriteMode = GardeFenInkCanvas.SoftWriteModeFlag;
        }
        #region 更新笔迹粗细
        /// <summary>
        /// 笔迹宽度设置
        /// </summary>
        /// <param name="penStat">
        /// <para>
        /// FINE=0
        /// </para>
        /// <para>
        /// MEDIUM=1
        /// </para>
        /// <para>
        /// THICK=2
        /// </para>
        /// </param>
        public static double GetPenWidth(PENWIDTH penStat)
        {
            // Reads the static defaults at call time, so changing inkDrawingAttributeDefaultWidth
            // or either ratio changes every later result, including figures drawn afterwards.
            switch (penStat)
            {
                case PENWIDTH.FINE:
                    return SetInkDrawingAttributeDefaultWidth_Small();
                case PENWIDTH.MEDIUM:
                    return GardeFenInkCanvas.inkDrawingAttributeDefaultWidth;
                case PENWIDTH.THICK:
                    return SetInkDrawingAttributeDefaultWidth_Big();
            }
            // Reached only by a value outside the enum, such as (PENWIDTH)5, which gets the MEDIUM
            // width.
            return GardeFenInkCanvas.inkDrawingAttributeDefaultWidth;
        }
        /// <summary>
        /// 笔迹宽度设置
        /// </summary>
        public double GetPenWidth()
        {
            // Uses the static penStat, shared by all canvases.
            return GetPenWidth(penStat);
        }
        #endregion
        //设置远端消息日志开关
        public void LogToGUI(string format, params object[] args)
        {
            // Nothing is written until LogGUIOutPut is set.
            if (null == LogGUIOutPut)
            {
                return;
            }
            // Without arguments the format string is passed through unformatted, so braces in a
            // plain message cannot make string.Format throw.
            if (null == args || args.Length < 1)
            {
                LogGUIOutPut(format);
                return;
            }
            LogGUIOutPut(string.Format(format, args));
        }
        public Action<string> LogGUIOutPut { get; set; }

        public bool IsWriteRemoteMessageLog { get; set; }

        /// <summary>
        /// Sets up a whitesmoke pen at the default width, stacks tempInkC, MoveGrid and scaleLabel
        /// as children in that order, starts the eraser thread and prepares the idle timer; the
        /// timer is not started here.
        /// </summary>
        public GardeFenInkCanvas()
        {
            inkDrawingAttribute.Color = Colors.WhiteSmoke;
            inkDrawingAttribute.Width = inkDrawingAttributeDefaultWidth;
            inkDrawingAttribute.Height = inkDrawingAttributeDefaultWidth;
            // Grid draws later children on top: the selection in MoveGrid sits above the overlay
            // ink, and the zoom label, added last, above both.
            this.Children.Add(tempInkC);
            this.Children.Add(MoveGrid);
            // 设置自定义
            tempInkC.UseCustomCursor = true;
            tempInkC.Background = null;
            // With EditingMode None the overlay neither collects nor erases ink by itself; every
            // stroke on it is placed by code.
            tempInkC.EditingMode = InkCanvasEditingMode.None;
            scaleLabel.Content = zoomScale.ToString() + "%";
            scaleLabel.FontSize = 28;
            scaleLabel.Foreground = CreateBrush(Colors.Black);
            scaleLabel.Width = 173; scaleLabel.Opacity = 0.6;
            scaleLabel.Background = System.Windows.Media.Brushes.WhiteSmoke;
            scaleLabel.Height = 60; scaleLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            scaleLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            scaleLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            scaleLabel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            scaleLabel.Margin = new Thickness() { Bottom = 90 };
            scaleLabel.Visibility = System.Windows.Visibility.Collapsed;
            this.Children.Add(scaleLabel);
            // A background thread, so it does not keep the process alive after the last foreground
            // thread ends.
            EraserThread = new Thread(eraserPoint);
            EraserThread.IsBackground = true;
            EraserThread.Start();
            // DispatcherTimer ticks on the UI thread, so ResetParaAfterOverTimer_Tick can touch UI
            // elements directly.
            ResetParaAfterOverTimer = new System.Windows.Threading.DispatcherTimer();
            ResetParaAfterOverTimer.Tick += ResetParaAfterOverTimer_Tick;
            ResetParaAfterOverTimer.Interval = TimeSpan.FromMilliseconds(100);
        }

        /// <summary>
        /// Drops all in-progress writing state, overlay ink, the plain eraser list and the line
        /// history, releases an open selection in SELECT mode and removes eraser images; a
        /// ZOOM_MOVE touch up calls it.
        /// </summary>
        public void resetAllTempInfo()
        {
            tempStrokeCollectionDict.Clear();
            tempStrokeDict.Clear();
            tempInkC.Strokes.Clear();
            currDevDict.Clear();
            currEraserDevDictCopy.Clear();
            currPointDict.Clear();
            LastestLineList.Clear();
            if (currSettingMode == CurrentSettingMode.SELECT)
            {
                releaseSelect();
            }
            SetEraserClear();
        }

        /// <summary>
        /// Consumer loop for pointList that never returns: it takes at most three items per lock,
        /// replays them as down, move or up, and sleeps 2 ms whenever the queue is empty.
        /// </summary>
        private void getPoint()
        {
            List<PointItem> sampList;
            for (; ; )
            {
                // The count read outside the lock serves only as an emptiness test; the locked
                // block below decides what is actually taken.
                if (pointList.Count > 0)
                {
                    lock (pointList)
                    {
                        // More than three queued: the oldest three are taken and the rest wait for
                        // the next pass; three or fewer: all are taken. Example: five queued give
                        // batches of 3 and then 2; exactly three is one batch.
                        if (pointList.Count > 3)
                        {
                            sampList = new List<PointItem>();
                            for (int i = 0; i < 3; i++)
                            {
                                sampList.Add(pointList[0]);
                                pointList.RemoveAt(0);
                            }
                        }
                        else
                        {
                            sampList = new List<PointItem>(pointList.ToArray());
                            pointList.Clear();
                        }
                    }

                    foreach (PointItem item in sampList)
                    {
                        if (item.CmdAction == PointItem.CommandAction.Down)
                        {
                            touchDownPoint(item);
                        }
                        else if (item.CmdAction == PointItem.CommandAction.Move)
                        {
                            touchMovePoint(item);
                        }
                        else
                        {
                            // Any action other than Down or Move is replayed as an up.
                            touchUpPoint(item);
                        }
                    }
                }
                else
                {
                    // The short sleep keeps the idle loop from spinning a core at full load.
                    System.Threading.Thread.Sleep(2);
                }
            }
        }

        // 订阅事件
        public void EventSubscription()
        {

            // 三个点击鼠标事件
            this.MouseDown -= new MouseButtonEventHandler(GardeFenInkCanvas_PreviewMouseDown);
            this.PreviewMouseMove -= new MouseEventHandler(GardeFenInkCanvas_PreviewMouseMove);
            this.PreviewMouseUp -= new MouseButtonEventHandler(GardeFenInkCanvas_PreviewMouseUp);

            // 三点触摸相关事件
            this.PreviewTouchDown -= new EventHandler<TouchEventArgs>(GardeFenInkCanvas_PreviewTouchDown);
            this.PreviewTouchMove -= new EventHandler<TouchEventArgs>(GardeFenInkCanvas_PreviewTouchMove);
            this.PreviewTouchUp -= new EventHandler<TouchEventArgs>(GardeFenInkCanvas_PreviewTouchUp);

            // 三个点击鼠标事件
            this.MouseDown += new MouseButtonEventHandler(GardeFenInkCanvas_PreviewMouseDown);
            // Every handler is removed before being added, so calling EventSubscription repeatedly
            // leaves one subscription per event. Mouse down uses the bubbling MouseDown event
            // while move and up use Preview events, so a child that handles a press keeps it from
            // reaching this canvas.
            this.PreviewMouseMove += new MouseEventHandler(GardeFenInkCanvas_PreviewMouseMove);
            this.PreviewMouseUp += new MouseButtonEventHandler(GardeFenInkCanvas_PreviewMouseUp);

            // 三点触摸相关事件
            this.PreviewTouchDown += new EventHandler<TouchEventArgs>(GardeFenInkCanvas_PreviewTouchDown);
            this.PreviewTouchMove += new EventHandler<TouchEventArgs>(GardeFenInkCanvas_PreviewTouchMove);
            this.PreviewTouchUp += new EventHandler<TouchEventArgs>(GardeFenInkCanvas_PreviewTouchUp);
        }
        #region 删除选中图形
        /// <summary>
        /// 删除选中
        /// </summary>
        private void delSelectedPath()
        {
            //查看最后一步操作
            if (MoveGrid.Children.Count <= 0)
            {
                // Nothing selected: no message, no removal and no undo snapshot.
                return;
            }
            // The delete message is built while the selection still exists, before its content
            // leaves the page and before FinishSelect ends the area select.
            SendAreaSelectDelteToRemote();

            // Content is removed first so the undo snapshot taken next records the page without
            // it.
            delSelectedPathImpl();
            OnRedoUndo();

            // Dropping the SelectionControl takes the removed strokes, images and tables off the
            // screen; then the area select is finished.
            MoveGrid.Children.Clear();
            AreaSelectUtil.FinishSelect();

        }
        /// <summary>
        /// Takes everything held by each open selection out of the page: strokes and their named
        /// Paths, figures through RemoveFigure, images from the list and the visual tree. A failure
        /// on one stroke is logged and the loop goes on with the next.
        /// </summary>
        private void delSelectedPathImpl()
        {
            foreach (SelectionControl item in MoveGrid.Children)
            {
                foreach (Stroke itemc in item.selectSc)
                {
                    //for area select
                    currPathGrid.strokes.RemoveIfExist(itemc);

                    // paths[...] throws KeyNotFoundException for a name not in the dictionary; the
                    // catch logs it and the loop moves on to the next stroke.
                    try
                    {
                        if (itemc is MyStroke)
                        {
                            currPathGrid.Children.Remove(currPathGrid.paths[(itemc as MyStroke).strokeNum]);
                            currPathGrid.paths.Remove((itemc as MyStroke).strokeNum);
                        }
                        else if (itemc is FigureStroke)
                        {
                            FigureStroke fs = itemc as FigureStroke;
                            // Returns whether the figure's name was known; the visual removal
                            // itself runs through UIUtil.OnDispatcher.
                            bool isRemovedFigure = RemoveFigure(fs.strokeNum);

                            //如果是远端消息不发送删除图形消息
                            if (!AreaSelectUtil.IsAreaSelect)
                            {
                                // Outside area select each removed figure is announced by name;
                                // during area select the area message already covers it, and an
                                // undo snapshot is taken after each figure that was found.
                                SendRemoveFigureToRemote(fs);
                            }
                            else
                            {
                                if (isRemovedFigure)
                                {
                                    OnRedoUndo();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Exception(ex);
                    }
                }
                // Images leave the page list and the page's children.
                foreach (ImgClass itemimg in item.img_list)
                {
                    currPathGrid.imgList.Remove(itemimg);
                    currPathGrid.Children.Remove(itemimg.Img);
                }
            }
        }
        /// <summary>
        /// Raised without a null check when a SELECT_DELETE gesture starts by mouse, so a handler
        /// must be attached before that mode is used.
        /// </summary>
        public event SELECT selectDown;

        /// <summary>
        /// Raised without a null check when a SELECT_DELETE gesture is applied by
        /// select_up_OnDelete or EraseByRectImpl.
        /// </summary>
        public event SELECT selectUp;

        public delegate void SELECT();
        #endregion
        /// <summary>
        /// One-shot 500 ms timer for the five-finger gesture: strokes drawn meanwhile get their
        /// numbers recorded by drawPath, and if exactly five devices are recorded at the tick,
        /// their five strokes are taken off the page.
        /// </summary>
        private void InitDownTimer()
        {
            downTimer = new DispatcherTimer();
            downTimer.Interval = TimeSpan.FromMilliseconds(500);
            downTimer.Tick += (object o, EventArgs e) =>
            {
                downTimer.Stop();
                // Setting downTimer to null stops drawPath from recording further numbers; the
                // dictionary is emptied at the end of the tick in any case.
                downTimer = null;
                if (downStrokeNum.Count == 5)
                {
                    LogHelper.Info("五指菜单操作按下");
                    for (int i = 0; i < 5; i++)
                    {
                        // The stored value is the page's num at naming time, so page name plus
                        // number rebuilds the stroke's name; dictionary order does not matter
                        // because all five entries are visited.
                        string strokeName = currPathGrid.Name + downStrokeNum.ElementAt(i).Value;
                        if (!currPathGrid.paths.ContainsKey(strokeName))
                            continue;
                        try
                        {
                            // Searches the page strokes from the newest backwards and stops at the
                            // first MyStroke whose name matches.
                            MyStroke strokeRemove = null;
                            int strokeCount = currPathGrid.strokes.Count;
                            //找到该路径对应的MyStroke
                            for (int j = strokeCount - 1; j >= 0; j--)
                            {
                                if (currPathGrid.strokes[j] is MyStroke)
                                {
                                    strokeRemove = currPathGrid.strokes[j] as MyStroke;
                                    if (strokeRemove.strokeNum == strokeName)
                                    {
                                        break;
                                    }
                                }
                            }
                            //删除该笔迹
                            Path pathRemove = currPathGrid.paths[strokeName];
                            // The Path, the stroke and the name entry are all removed, keeping the
                            // page's three collections in step.
                            currPathGrid.Children.RemoveIfExist(pathRemove);
                            currPathGrid.strokes.RemoveIfExist(strokeRemove);
                            currPathGrid.paths.Remove(strokeName);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Info("downTimer.Tick Error: " + ex.ToString());
                        }
                        LogHelper.Info("找到五指菜单留下的点并清除");
                    }
                }
                // Emptied whatever the count, so a four- or six-finger press removes nothing and
                // leaves no stale numbers behind.
                downStrokeNum.Clear();
            };
            downTimer.Start();
        }
        /// <summary>
        /// 重置缩放平移相关参数
        /// </summary>
        private void resetMoveZoomParas()
        {
            //恢复原始模式
            lastZoomMoveDevDict.Clear();
            // Clearing the contact sets makes the next touch down a first contact, which chooses
            // currOperMode from the setting mode again.
            currZoomMoveDevDict.Clear();
            nowControlModel = ZoomMoveClass.NowControlModel.JudgeZoomOrMove;
            currZoomMovePointCnt = 0;
            moveNum = 10;
            LostRefPoint = true;

            currZoomMoveMode = ZoomMoveClass.CurrentZoomMoveMode.UNKNOWN;

            // UNINITIALIZED is what tells the next touch down to derive the operation mode afresh.
            currOperMode = CurrentOperationMode.UNINITIALIZED; // 恢复原始状态

            //几个触摸铺平图层重置
            foreach (var item in touchPathDevDict)
            {
                // Each TouchPathImg is a child of this canvas, so it is taken out of Children
                // before the dictionary is cleared.
                this.Children.RemoveIfExist(item.Value);
            }
            touchPathDevDict.Clear();
        }

        #region ZoomMove 缩放平移
        /// <summary>
        /// 处理缩放平移函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomMoveModeProcess(object sender, TouchEventArgs e)
        {
            // Events are counted before any work and the first nine do nothing. From 10 on, when
            // the previous and current contact counts match, each event adds one here and one at
            // the end, so the counter runs 10, 12, 14 … and the mode is decided on multiples of
            // 10: at the tenth event, then every fifth. When the counts differ it grows by one per
            // event.
            currZoomMovePointCnt++;//每10个个点执行一次缩放/平移操作

            //执行缩放/平移相关操作
            if (currZoomMovePointCnt >= 10)
            {
                //创建记录点类型
                HiTouchPoint znht = new HiTouchPoint(e, sender as IInputElement);
                //记录当前点
                lock (currZoomMoveDevDict)
                {
                    // The contact is recorded under a lock on the dictionary itself.
                    currZoomMoveDevDict.RemoveAndAdd(e.TouchDevice.Id, znht);
                }
                #region 缩放平移
                if (lastZoomMoveDevDict.Count == currZoomMoveDevDict.Count)
                {
                    if (currZoomMovePointCnt % 10 == 0)//每10个点再执行平移相关操作
                    {
                        // Two or more contacts: ZoomMoveClass decides between zoom, move or both
                        // and updates the reference points; a single contact is always a plain
                        // move.
                        if (currZoomMoveDevDict.Count >= 2)
                        {
                            ZoomMoveClass.GetZoomMoveModeWithCoExist(
                                lastZoomMoveDevDict, currZoomMoveDevDict, //输入数据
                                ref moveRefPoint, ref zoomRefPoint1, ref zoomRefPoint2, //输入数据，既作输出
                                ref currZoomMoveMode, ref nowControlModel, ref timeNum, ref LostRefPoint); // 输出数据
                        }
                        else//单点触控时的平移状态
                        {
                            currZoomMoveMode = ZoomMoveClass.CurrentZoomMoveMode.MOVE;
                        }

                        // The current sample is emptied as soon as the mode is decided.
                        lock (currZoomMoveDevDict)
                        {
                            currZoomMoveDevDict.Clear();
                        }
                        if (currZoomMoveDevDict.Count >= lastZoomMoveDevDict.Count)
                        {
                            if (moveNum > 3)
                            {
                                // The move part of a zoom runs only while reference points are
                                // held, that is LostRefPoint is false; the offset MoveProcess
                                // returns goes to moveEvent, if set.
                                if ((currZoomMoveMode == ZoomMoveClass.CurrentZoomMoveMode.ZOOM || currZoomMoveMode == ZoomMoveClass.CurrentZoomMoveMode.ZOOM_MOVE) && !LostRefPoint)
                                {
                                    Vector moved = ZoomMoveClass.MoveProcess(lastZoomMoveDevDict, currZoomMoveDevDict, ref moveRefPoint, currPathGrid);
                                    moveEvent?.Invoke(moved.X, moved.Y);
                                }
                                if (currZoomMoveMode == ZoomMoveClass.CurrentZoomMoveMode.ZOOM || currZoomMoveMode == ZoomMoveClass.CurrentZoomMoveMode.ZOOM_MOVE)
                                {
                                    var state = ZoomMoveClass.ZoomProcess(lastZoomMoveDevDict, currZoomMoveDevDict, currPathGrid,
                                    ref zoomRefPoint1, ref zoomRefPoint2, ref zoomScale);
                                    scaleLabel.Visibility = System.Windows.Visibility.Visible;
                                    // Within 30 to 300 the label shows the whole-number percent,
                                    // so 152.7 shows "152%"; exactly 30 and 300 read as the
                                    // minimum and maximum messages.
                                    if (zoomScale >= 30 && zoomScale <= 300)
                                    {
                                        if ((int)zoomScale == 30)
                                        {
                                            scaleLabel.Content = "30%已最小";
                                        }
                                        else if ((int)zoomScale == 300)
                                        {
                                            scaleLabel.Content = "300%已最大";
                                        }
                                        else
                                        {
                                            scaleLabel.Content = ((int)zoomScale).ToString() + "%";
                                        }
                                    }
                                    // States 1 and 2 from ZoomProcess override the text with the
                                    // minimum or maximum message.
                                    if (state == 1)
                                    {
                                        scaleLabel.Content = "30%已最小";
                                    }
                                    else if (state == 2)
                                    {
                                        scaleLabel.Content = "300%已最大";
                                    }

                                    // Reference points are refreshed after each zoom step so the
                                    // next step measures from here.
                                    ZoomMoveClass.GetZoomRefPoints(PointItem.CommandAction.Move, currZoomMoveDevDict, lastZoomMoveDevDict, ref zoomRefPoint1, ref zoomRefPoint2, ref LostRefPoint);
                                }
                                // A copy, so emptying the current sample later does not also empty
                                // the previous one.
                                lastZoomMoveDevDict = new Dictionary<int, HiTouchPoint>(currZoomMoveDevDict);
                                // After a multi-touch or zoom step moveNum restarts at 0; a
                                // single-contact plain move returns here instead of counting on.
                                if (currZoomMoveDevDict.Count >= 2 || currZoomMoveMode == ZoomMoveClass.CurrentZoomMoveMode.ZOOM || currZoomMoveMode == ZoomMoveClass.CurrentZoomMoveMode.ZOOM_MOVE)
                                {
                                    moveNum = 0;
                                }
                                else return;//单笔写结束直接退出，防止多笔写多做平移缩放
                            }
                            moveNum++;
                            lock (currZoomMoveDevDict)
                            {
                                currZoomMoveDevDict.Clear();
                            }
                        }
                    }
                    // Second increment of the event counter, taken only when the contact counts
                    // matched.
                    currZoomMovePointCnt++;
                }
                #endregion
            }
        }
        #endregion
        /// <summary>
        /// 手动抬笔操作
        /// </summary>
        public void ManualUpWhileChangeMode()
        {
            // Forces an up for every device that still has a move time, for use when the mode
            // changes mid-gesture: in select modes an open lasso is applied, writing devices get
            // their stroke finished, and zoom and move state is reset at the end.
            if (LastMoveTimeDevDict.Count > 0)
            {
                // Iterates a copy because the loop removes entries from LastMoveTimeDevDict;
                // changing a Dictionary inside its own foreach throws InvalidOperationException.
                Dictionary<int, long> temp = new Dictionary<int, long>(LastMoveTimeDevDict);
                foreach (KeyValuePair<int, long> item in temp)
                {
                    LastMoveTimeDevDict.RemoveIfExist(item.Key);
                    DownTimeDevDict.RemoveIfExist(item.Key);
                    if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE)
                    {
                        if (SelectPathStroke != null)
                        {
                            if (tempInkC.Strokes.Contains(SelectPathStroke))
                            {
                                // Applied only while the lasso is still on the overlay, so a lasso
                                // already consumed is not applied a second time.
                                select_up();
                                tempInkC.Strokes.Remove(SelectPathStroke);
                            }
                            // Once no writer and no eraser remain, timing and zoom state are
                            // cleared and the idle timer stops.
                            if (currDevDict.Count == 0 && currEraserDevDictCopy.Count == 0)
                            {
                                LastMoveTimeDevDict.Clear();
                                DownTimeDevDict.Clear();
                                resetMoveZoomParas();
                                ResetParaAfterOverTimer.Stop();
                            }
                        }
                    }
                    // Devices still writing get their stroke finished through touchUpWrite,
                    // exactly as a real lift would.
                    if (currDevDict.ContainsKey(item.Key))
                    {
                        // 强制执行抬笔
                        touchUpWrite(currDevDict[item.Key]);
                    }
                }
                resetMoveZoomParas();
            }
        }
        /// <summary>
        /// 时间管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetParaAfterOverTimer_Tick(object sender, EventArgs e)
        {
            // Same clock as the timestamps stored by the touch handlers, so differences below are
            // in milliseconds.
            long LocalTimestamp = Common.DateTimeUtil.CurMillSecondsNotSince1970;

            lock (LastMoveTimeDevDict)
            {
                // No device has moved recently: a lasso left open in a select operation mode is
                // applied and, if nothing else is active, tracking is reset and the timer stops.
                if (LastMoveTimeDevDict.Count == 0)
                {
                    if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE)
                    {
                        if (SelectPathStroke != null)
                        {
                            if (tempInkC.Strokes.Contains(SelectPathStroke))
                            {
                                select_up();
                                tempInkC.Strokes.Remove(SelectPathStroke);
                            }
                            if (currDevDict.Count == 0 && currEraserDevDictCopy.Count == 0)
                            {
                                LastMoveTimeDevDict.Clear();
                                DownTimeDevDict.Clear();
                                resetMoveZoomParas();
                                ResetParaAfterOverTimer.Stop();
                            }
                        }
                    }
                }
                if (LastMoveTimeDevDict.Count > 0)
                {
                    Dictionary<int, long> temp = new Dictionary<int, long>(LastMoveTimeDevDict);
                    foreach (KeyValuePair<int, long> item in temp)
                    {
                        // Idle for 500 ms or more counts as lifted. Example: last move at 10,000,
                        // tick at 10,520 gives 520, so the device is dropped and, if it was
                        // writing, its stroke is finished.
                        if (LocalTimestamp - item.Value >= 500)
                        {
                            LastMoveTimeDevDict.RemoveIfExist(item.Key);
                            DownTimeDevDict.RemoveIfExist(item.Key);
                            if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE)
                            {
                                if (SelectPathStroke != null)
                                {
                                    if (tempInkC.Strokes.Contains(SelectPathStroke))
                                    {
                                        select_up();
                                        tempInkC.Strokes.Remove(SelectPathStroke);
                                    }
                                    if (currDevDict.Count == 0 && currEraserDevDictCopy.Count == 0)
                                    {
                                        LastMoveTimeDevDict.Clear();
                                        DownTimeDevDict.Clear();
                                        resetMoveZoomParas();
                                        ResetParaAfterOverTimer.Stop();
                                    }
                                }
                            }
                            if (currDevDict.ContainsKey(item.Key))
                            {
                                touchUpWrite(currDevDict[item.Key]);
                            }
                        }
                    }
                }
                // In WRITE_ERASE with no writer and no eraser the timer stops itself; in other
                // setting modes it is stopped only by the select branches above.
                if (currDevDict.Count == 0 && currEraserDevDictCopy.Count == 0)
                {
                    if (currSettingMode == CurrentSettingMode.WRITE_ERASE)
                    {
                        LastMoveTimeDevDict.Clear();
                        DownTimeDevDict.Clear();
                        resetMoveZoomParas();
                        ResetParaAfterOverTimer.Stop();
                    }
                }
            }
        }


        #region 获取到两点间的距离
        private double getDistance(Point p1, Point p2)
        {
            // Plain Euclidean distance: (0,0) and (3,4) give 5.
            double x = Math.Abs(p1.X - p2.X);
            double y = Math.Abs(p1.Y - p2.Y);
            return Math.Sqrt(x * x + y * y);
        }
        #endregion

        /// <summary>
        /// 抬笔后识别图形，否则写入路径
        /// </summary>
        private void after_up(MyStroke stroke, int deviceID)
        {
            // In graphic or grid mode the stroke is named and tested, in order, as table cell
            // content, table row or column operation, circle, ellipse, line, arrow and polygon;
            // the first match consumes it. Otherwise DrawByStrokeType stores it. Any exception is
            // logged and the stroke is dropped.
            try
            {
                if (graphicMode || gridMode)
                {
                    // Named before recognition so the polygon's lines carry this stroke's id and
                    // later strokes can find it by LineId; the number is used up even when a
                    // figure is then drawn under a newer number of its own.
                    stroke.strokeNum = currPathGrid.Name + currPathGrid.num;
                    currPathGrid.num++;

                    // Thins the points: a point is kept only when it lies more than 5 from the
                    // last kept one. Example along x: 0, 3, 7, 9, 14 keeps 0, 7 and 14.
                    List<Point> points = new List<Point>();
                    int countPoint = stroke.StylusPoints.Count;
                    points.Add((Point)stroke.StylusPoints[0]);
                    for (int i = 1; i < countPoint; i++)
                    {
                        Point p1 = points.Last(), p2 = (Point)stroke.StylusPoints[i];
                        if (RecFigureLib.RecCommon.get_point2point_dis(p1, p2) <= 5)
                            continue;
                        points.Add(p2);
                    }

                    // The down landed in a table cell, as marked by touchDownWrite, so the whole
                    // stroke is drawn into that cell and the cell markers are reset for the next
                    // stroke.
                    if (this.currPathGrid.isGridContent && this.currPathGrid.excel_grids.Count > this.currPathGrid.whichGridContent)
                    {
                        UIUtil.OnDispatcher(this, () =>
                        {
                            currPathGrid.excel_grids[currPathGrid.whichGridContent].drawPath(stroke,
                                penStat, currPathGrid.rindex, currPathGrid.cindex);
                            currPathGrid.rindex = -1;
                            currPathGrid.cindex = -1;
                            currPathGrid.whichGridContent = -1;
                            currPathGrid.isGridContent = false;
                        });

                        return;
                    }
                    //以下是分开判断
                    if (is_grid_oper(stroke))
                        return;
                    // The order decides ties: a stroke passing both the circle and ellipse tests
                    // becomes a circle, and a line wins over an arrow.
                    if (is_circle(points))
                        return;
                    if (is_ellipse(points))
                        return;
                    if (is_line(points))
                        return;
                    if (is_arrow(points))
                        return;
                    List<RecFigureLib.Line> figures;
                    if (is_polygon(stroke, points, out figures) && figures != null)
                    {
                        LogHelper.Info("enter is_polygon");
                        // The polygon used lines of earlier strokes; each of those strokes and its
                        // Path is removed, since drawfigure has already drawn the closed figure in
                        // their place.
                        for (int j = 0; j < figures.Count; j++)
                        {
                            string LineId = figures[j].StrokeId;
                            for (int i = 0; i < currPathGrid.strokes.Count; i++)
                            {
                                // The current stroke was never added to strokes, so only earlier
                                // strokes can match a LineId.
                                MyStroke temp_s = currPathGrid.strokes[i] as MyStroke;
                                if (temp_s == null)
                                    continue;
                                if (temp_s.strokeNum == LineId)
                                {
                                    int index = i;
                                    // index is captured per match so the dispatched removal uses
                                    // the position found here.
                                    UIUtil.OnDispatcher(this, () =>
                                    {
                                        currPathGrid.strokes.RemoveAt(index);
                                        if (currPathGrid.paths.ContainsKey(temp_s.strokeNum))
                                        {
                                            currPathGrid.Children.Remove(currPathGrid.paths[temp_s.strokeNum]);
                                            currPathGrid.paths.Remove(temp_s.strokeNum);
                                            LogHelper.Info("line 2473，该笔迹为图形，清除原笔迹");
                                        }
                                    });
                                    break;
                                }
                            }
                        }
                        // Recognised as a polygon: the raw stroke itself is not stored.
                        return;
                    }
                }
                //两路径写入字典集合
                DrawByStrokeType(stroke, deviceID);
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
            }
        }

        /// <summary>
        /// Wraps selected strokes, paths, images and tables in a SelectionControl placed at the
        /// selection rectangle: strokes are translated so the rectangle's corner becomes their
        /// origin, and images, paths and tables move out of the page into the control with the same
        /// offset. A TranslateZoomRotateBehavior lets the user move it; releaseSelectImpl later
        /// folds margin and transform back.
        /// </summary>
        private void pathImgSelected(StrokeCollection selectSc1, List<Path> pathList, Rect rectPath, List<ImgClass> imageList, List<ExcelGrid> excelGidList)
        {
            #region 计算矩形
            Rect rect = new Rect();
            // Strokes only: the padded stroke rectangle grows by 6 to the right and bottom.
            // Example: (90,90,120,120) becomes (90,90,126,126).
            if (imageList.Count == 0 && excelGidList.Count == 0)
            {
                rect = rectPath;
                rect.Width += 6;//增加6个单位，使得图形一定比选中的范围大
                rect.Height += 6;
            }
            else
            {
                // With images or tables SelectedClass computes the rectangle, merging in the
                // stroke rectangle only when paths were selected.
                if (pathList.Count == 0)
                {
                    if (isCanRotate)
                    {
                        rect = SelectedClass.GetSelectRectCanRotate(imageList, excelGidList);
                    }
                    else
                    {
                        rect = SelectedClass.GetSelectRect(imageList, excelGidList);
                    }
                }
                else
                {
                    if (isCanRotate)
                    {
                        rect = SelectedClass.GetSelectRectCanRotate(imageList, rectPath, excelGidList);
                    }
                    else
                    {
                        rect = SelectedClass.GetSelectRect(imageList, rectPath, excelGidList);
                    }
                }
            }
            #endregion
            //创建tempgrid
            SelectionControl tempgrid = new SelectionControl();
            tempgrid.SelectRect = rect;
            tempgrid.selectSc = selectSc1;
            tempgrid.Width = tempgrid.selectBorder.Width = rect.Width;
            tempgrid.Height = tempgrid.selectBorder.Height = rect.Height;
            tempgrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            tempgrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            double nh = ActualWidth - rect.Left - rect.Width;
            double th = ActualHeight - rect.Top - rect.Height;
            // The control is placed by its top-left margin; everything inside uses coordinates
            // relative to rect's corner.
            tempgrid.Margin = new Thickness(rect.X, rect.Y, 0, 0);
            // The delete button sits 39 in from the control's right edge and 5 down from its top.
            tempgrid.allDel.Margin = new Thickness(rect.Width - 39, 5, 0, 0);
            // The control's delete button runs delSelectedPath.
            tempgrid.delSelected += delSelectedPath;

            //选中选中区图形内的图形，并转移

            //平移选中区
            int i;
            Matrix matrix = new Matrix();
            matrix.Translate(-rect.Left, -rect.Top);
            // false leaves the stylus tip shape untransformed. Example: with rect at (100,180) a
            // point at (150,200) becomes (50,20).
            selectSc1.Transform(matrix, false);//selectSc1平移到原点，以原点为坐标选中
            if (isCanRotate)
            {
                foreach (var item in selectSc1)
                {
                    if (item is FigureStroke)
                    {
                        FigureStroke fs = item as FigureStroke;
                        if (fs.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)
                        {
                            // Circles keep their own matrix, so it gets the same translation to
                            // stay in step with the moved points.
                            fs.updateMatrix(matrix);
                        }
                    }
                }
            }

            if (isCanRotate)
            {
                foreach (var itemImg in imageList)
                {
                    ImgClass imgClass = itemImg;
                    //在原图上消除
                    currPathGrid.imgList.Remove(imgClass);
                    currPathGrid.Children.Remove(imgClass.Img);
                    //图形复制
                    Transform transform = imgClass.Img.RenderTransform;
                    // Keeps rotation and scale and subtracts the rectangle's corner from the
                    // offset, so the image stays where it was on screen once it sits inside the
                    // control.
                    Matrix newMatrixTransform = new Matrix();
                    newMatrixTransform.M11 = transform.Value.M11;
                    newMatrixTransform.M12 = transform.Value.M12;
                    newMatrixTransform.M21 = transform.Value.M21;
                    newMatrixTransform.M22 = transform.Value.M22;
                    newMatrixTransform.OffsetX = transform.Value.OffsetX - rect.X;
                    newMatrixTransform.OffsetY = transform.Value.OffsetY - rect.Y;
                    MatrixTransform newTransform = new MatrixTransform();
                    newTransform.Matrix = newMatrixTransform;
                    imgClass.Img.RenderTransform = newTransform;
                    //新建图像加入到tempgrid中
                    tempgrid.img_list.Add(imgClass);
                    tempgrid.gridPath.Children.Add(imgClass.Img);
                }

            }
            else
            {
                foreach (var itemImg in imageList)
                {
                    ImgClass imgClass = itemImg;
                    currPathGrid.imgList.Remove(imgClass);
                    currPathGrid.Children.Remove(imgClass.Img);
                    // Margin and stored Center shift by the rectangle's corner; alignment is
                    // forced to top-left so the margin alone positions the image.
                    imgClass.Img.Margin = new Thickness(imgClass.Img.Margin.Left - rect.X, imgClass.Img.Margin.Top - rect.Y, 0, 0);
                    imgClass.Img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    imgClass.Img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    imgClass.Center = new Point(imgClass.Center.X - rect.X, imgClass.Center.Y - rect.Y);
                    tempgrid.img_list.Add(imgClass);
                    tempgrid.gridPath.Children.Add(imgClass.Img);
                }
            }

            for (i = 0; i < pathList.Count; i++)
            {
                // Contains checks stop a Path listed twice from being added twice.
                if (!tempgrid.m_list.Contains(pathList[i]))
                {
                    tempgrid.m_list.Add(pathList[i]);
                }
                // Path geometry stays in page coordinates, so a negative margin equal to the
                // rectangle's corner draws it at the same screen spot inside the control: with
                // rect at (100,180), a path point at (150,200) appears at (50,20).
                pathList[i].Margin = new Thickness(-rect.Left, -rect.Top, 0, 0);
                if (!tempgrid.gridPath.Children.Contains(pathList[i]))
                {
                    tempgrid.gridPath.Children.Add(pathList[i]);
                }
            }
            foreach (var itemExcel in excelGidList)
            {
                // Tables leave the page and are placed relative to the control, with LeftTop
                // shifted the same way.
                currPathGrid.excel_grids.Remove(itemExcel);
                currPathGrid.Children.Remove(itemExcel);
                itemExcel.Margin = new Thickness(itemExcel.Margin.Left - rect.X, itemExcel.Margin.Top - rect.Y, 0, 0);
                itemExcel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                itemExcel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                itemExcel.LeftTop = new Point(itemExcel.LeftTop.X - rect.X, itemExcel.LeftTop.Y - rect.Y);
                tempgrid.excelGridList.Add(itemExcel);
                tempgrid.gridPath.Children.Add(itemExcel);
            }
            MoveGrid.Children.Add(tempgrid);
            // releaseSelectImpl later reads what this behaviour did from the control's
            // RenderTransform, cast to MatrixTransform.
            TranslateZoomRotateBehavior trzrb = new TranslateZoomRotateBehavior();
            // Keeps the control within its parent, MoveGrid.
            trzrb.ConstrainToParentBounds = true;
            trzrb.TranslateFriction = 1.0d;
            trzrb.RotationalFriction = 1.0d;
            // Tables never rotate: on release their rows and columns are scaled by M11 and M22
            // only, with M12 and M21 not applied to them.
            if (excelGidList.Count != 0)
            {
                trzrb.SupportedGestures = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
            }
            else
            {
                if (isCanRotate)
                {
                    trzrb.SupportedGestures = ManipulationModes.All;
                }
                else
                {
                    trzrb.SupportedGestures = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
                }
            }
            trzrb.Attach(tempgrid);
        }

        /// <summary>
        /// 放开笔图框选中区
        /// </summary>
        public bool releaseSelect()
        {
            // Returns false when nothing is selected; otherwise true once the content is back on
            // the page.
            if (MoveGrid.Children.Count <= 0)
            {
                return false;
            }
            try
            {
                return releaseSelectImpl();
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                return false;
            }
            finally
            {
                // Always cleared, so even a failed release drops the selection together with
                // whatever it still held.
                MoveGrid.Children.Clear();
            }
        }
        /// <summary>
        /// For each selection control builds the page matrix from its transform and margin, sends
        /// it out, transforms every stroke back into page coordinates and rebuilds its Path,
        /// returns images and tables to the page, then ends area select and takes one undo
        /// snapshot.
        /// </summary>
        private bool releaseSelectImpl()
        {
            //取大图消除选中的形状，选中部分统一添加到选中部分的集合中
            foreach (SelectionControl item in MoveGrid.Children)
            {
                //变换矩阵，两者相乘，得到变换后的结果
                MatrixTransform matrixT = item.RenderTransform as MatrixTransform;
                Matrix matrix = new Matrix();
                matrix.M11 = matrixT.Matrix.M11;
                matrix.M12 = matrixT.Matrix.M12;
                matrix.M21 = matrixT.Matrix.M21;
                matrix.M22 = matrixT.Matrix.M22;
                // The control's margin plus the transform's offset is the whole translation.
                // Example: margin (100,180), scale 2 with offset (-10,5): M11 = M22 = 2, offset
                // (90,185), so a local point (50,20) maps to (190,225).
                matrix.OffsetX = item.Margin.Left + matrixT.Matrix.OffsetX;
                matrix.OffsetY = item.Margin.Top + matrixT.Matrix.OffsetY;

                // Sent once per control, before any of its content changes.
                SendAreaSelectMoveToRemote(matrix);

                foreach (Stroke itemc in item.selectSc)
                {
                    if (itemc is MyStroke)
                    {
                        MyStroke stroke = itemc as MyStroke;

                        matrixT = item.RenderTransform as MatrixTransform;//平移缩放矩阵
                        //设置变换矩阵，两者相乘，得到变换后的结果
                        matrix = new Matrix();
                        matrix.M11 = matrixT.Matrix.M11;
                        matrix.M12 = matrixT.Matrix.M12;
                        matrix.M21 = matrixT.Matrix.M21;
                        matrix.M22 = matrixT.Matrix.M22;
                        matrix.OffsetX = item.Margin.Left + matrixT.Matrix.OffsetX;
                        matrix.OffsetY = item.Margin.Top + matrixT.Matrix.OffsetY;

                        // Strokes were translated to control-local coordinates at selection time,
                        // so this single transform both restores and moves them.
                        stroke.Transform(matrix, false);

                        //重新计算模拟笔的参数

                        if (stroke.tpSizeList != null)
                        {
                            // Contact sizes scale with the stroke, so filled outlines keep their
                            // proportion.
                            foreach (TouchPonitSize tps in stroke.tpSizeList)
                            {
                                tps.Width *= matrixT.Matrix.M11;
                                tps.Height *= matrixT.Matrix.M22;
                            }
                        }

                        //重新把图形添加到画布上
                        Path path = new Path();
                        path.Data = stroke.getPathGeometry();
                        path.StrokeThickness = stroke.DrawingAttributes.Width;
                        path.Stroke = CreateBrush(stroke.DrawingAttributes.Color);
                        // Strokes with contact sizes are filled as well as outlined; mouse strokes
                        // without sizes get only an outline.
                        if (stroke.tpSizeList != null && stroke.tpSizeList.Count > 0)
                        {
                            path.Fill = CreateBrush(stroke.DrawingAttributes.Color);
                        }
                        path.Name = stroke.strokeNum;

                        // The old Path with this name left the page at selection time; replacing
                        // the entry keeps paths pointing at the new Path.
                        if (currPathGrid.paths.ContainsKey(path.Name))
                        {
                            currPathGrid.paths.Remove(path.Name);
                        }
                        currPathGrid.paths.Add(path.Name, path);
                        currPathGrid.Children.Add(path);
                    }
                    else if (itemc is FigureStroke)
                    {
                        FigureStroke stroke = itemc as FigureStroke;
                        matrixT = item.RenderTransform as MatrixTransform;//平移缩放矩阵
                        //设置变换矩阵，两者相乘，得到变换后的结果
                        matrix = new Matrix();
                        matrix.M11 = matrixT.Matrix.M11;
                        matrix.M12 = matrixT.Matrix.M12;
                        matrix.M21 = matrixT.Matrix.M21;
                        matrix.M22 = matrixT.Matrix.M22;
                        matrix.OffsetX = item.Margin.Left + matrixT.Matrix.OffsetX;
                        matrix.OffsetY = item.Margin.Top + matrixT.Matrix.OffsetY;

                        // The figure move is announced with the matrix before it is applied
                        // locally.
                        SendMoveFigureToRemote(matrix, stroke, matrixT.Matrix.M11, matrixT.Matrix.M22);

                        stroke.Transform(matrix, false);
                        // Ink size scales with the selection and is clamped into the
                        // DrawingAttributes range, whose setters reject values outside it.
                        double w = stroke.DrawingAttributes.Width;
                        double h = stroke.DrawingAttributes.Height;
                        w *= matrixT.Matrix.M11;
                        h *= matrixT.Matrix.M22;
                        if (w >= DrawingAttributes.MinWidth && w <= DrawingAttributes.MaxWidth)
                        {
                            stroke.DrawingAttributes.Width = w;
                        }
                        else if (w < DrawingAttributes.MinWidth)
                        {
                            stroke.DrawingAttributes.Width = DrawingAttributes.MinWidth;

                        }
                        else if (w > DrawingAttributes.MaxWidth)
                        {
                            stroke.DrawingAttributes.Width = DrawingAttributes.MaxWidth;
                        }
                        if (h >= DrawingAttributes.MinHeight && h <= DrawingAttributes.MaxHeight)
                        {
                            stroke.DrawingAttributes.Height = h;
                        }
                        else if (h < DrawingAttributes.MinHeight)
                        {
                            stroke.DrawingAttributes.Height = DrawingAttributes.MinHeight;
                        }
                        else if (h > DrawingAttributes.MaxHeight)
                        {
                            stroke.DrawingAttributes.Height = DrawingAttributes.MaxHeight;
                        }
                        //重新把图形添加到画布上
                        Path path = new Path();
                        path.StrokeLineJoin = PenLineJoin.Round;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        // Non-rotating circles carry radii and a centre: radii scale and the
                        // centre is placed at offset plus radius. Example: radii 30 and 20, scale
                        // 2, offset (90,185) give radii 60 and 40 and centre (150,225).
                        if (stroke.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)//变换圆
                        {
                            if (!isCanRotate)
                            {
                                stroke.XRadius *= matrix.M11;
                                stroke.YRadius *= matrix.M22;
                                stroke.CenterPoint = new Point(matrix.OffsetX + stroke.XRadius, matrix.OffsetY + stroke.YRadius);
                            }
                        }
                        if (isCanRotate)
                        {
                            path.Data = stroke.getGeometry(matrix);
                        }
                        else
                        {
                            path.Data = stroke.getGeometry();
                        }

                        // Figures are outlined with the current pen width, not with their own
                        // scaled width.
                        path.StrokeThickness = GetPenWidth(penStat);

                        path.Stroke = CreateBrush(stroke.DrawingAttributes.Color);
                        path.Name = stroke.strokeNum;

                        if (currPathGrid.paths.ContainsKey(path.Name))
                        {
                            currPathGrid.paths.Remove(path.Name);
                        }
                        currPathGrid.paths.Add(path.Name, path);

                        currPathGrid.Children.Add(path);
                    }
                }

                //需要把MoveGrid中的图片进行复制
                matrixT = item.RenderTransform as MatrixTransform;//平移缩放矩阵
                //设置变换矩阵，两者相乘，得到变换后的结果
                matrix = new Matrix();
                matrix.M11 = matrixT.Matrix.M11;
                matrix.M12 = matrixT.Matrix.M12;
                matrix.M21 = matrixT.Matrix.M21;
                matrix.M22 = matrixT.Matrix.M22;
                matrix.OffsetX = item.Margin.Left + matrixT.Matrix.OffsetX;
                matrix.OffsetY = item.Margin.Top + matrixT.Matrix.OffsetY;

                //对每一个选中的图形和图像进行整理，通过矩阵求得缩放和平移后的图片坐标和属性
                if (isCanRotate)
                {
                    foreach (ImgClass itemimg1 in item.img_list)
                    {
                        ImgClass itemimg = itemimg1;
                        Transform transform = itemimg.Img.RenderTransform;
                        //设置变换矩阵，两者相乘，得到变换后的结果
                        Matrix newMatrixTransform = new Matrix();
                        // Image transform first, then the control transform, as a row-vector
                        // product. Example: image offset (30,40) with no scale, control scale 2,
                        // margin (100,180) and offset (-10,5): new offset (30·2 + 90, 40·2 + 185)
                        // = (150,265).
                        newMatrixTransform.M11 = transform.Value.M11 * matrixT.Matrix.M11 + transform.Value.M12 * matrixT.Matrix.M21;
                        newMatrixTransform.M12 = transform.Value.M11 * matrixT.Matrix.M12 + transform.Value.M12 * matrixT.Matrix.M22;
                        newMatrixTransform.M21 = transform.Value.M21 * matrixT.Matrix.M11 + transform.Value.M22 * matrixT.Matrix.M21;
                        newMatrixTransform.M22 = transform.Value.M21 * matrixT.Matrix.M12 + transform.Value.M22 * matrixT.Matrix.M22;
                        //偏移X=transform.X*M11+transform.Y*M21+item.Margin.Left+matrixT.OffsetX
                        //偏移Y=transform.X*M12+transform.Y*M22+item.Margin.Top+matrixT.OffsetY
                        newMatrixTransform.OffsetX = transform.Value.OffsetX * matrixT.Matrix.M11 + transform.Value.OffsetY * matrixT.Matrix.M21 + (item.Margin.Left + matrixT.Matrix.OffsetX);
                        newMatrixTransform.OffsetY = transform.Value.OffsetX * matrixT.Matrix.M12 + transform.Value.OffsetY * matrixT.Matrix.M22 + (item.Margin.Top + matrixT.Matrix.OffsetY);
                        item.gridPath.Children.Remove(itemimg.Img);
                        MatrixTransform newTransform = new MatrixTransform();
                        newTransform.Matrix = newMatrixTransform;
                        itemimg.Img.RenderTransform = newTransform;
                        currPathGrid.imgList.Add(itemimg);
                        // Inserted at index 0, so returned images sit under strokes and tables.
                        currPathGrid.Children.Insert(0, itemimg.Img);
                    }
                }
                else
                {
                    foreach (ImgClass itemimg1 in item.img_list)
                    {
                        ImgClass itemimg = itemimg1;
                        item.gridPath.Children.Remove(itemimg.Img);
                        // Size and margin scale by the diagonal only, then the matrix offset is
                        // added: margin (50,20) with scale 2 and offset (90,185) becomes
                        // (190,225).
                        double wNew = itemimg.Img.Width * matrix.M11;
                        double hNew = itemimg.Img.Height * matrix.M22;
                        itemimg.Img.Width = wNew;
                        itemimg.Img.Height = hNew;
                        itemimg.Center = matrix.Transform(itemimg.Center);
                        double x = itemimg.Img.Margin.Left * matrix.M11 + matrix.OffsetX;
                        double y = itemimg.Img.Margin.Top * matrix.M22 + matrix.OffsetY;
                        itemimg.Img.Margin = new Thickness(x, y, 0, 0);
                        currPathGrid.imgList.Add(itemimg);
                        currPathGrid.Children.Insert(0, itemimg.Img);
                    }
                }

                //图形矩阵变换
                matrixT = item.RenderTransform as MatrixTransform;//平移缩放矩阵
                //设置变换矩阵，两者相乘，得到变换后的结果
                matrix = new Matrix();
                matrix.M11 = matrixT.Matrix.M11;
                matrix.M12 = matrixT.Matrix.M12;
                matrix.M21 = matrixT.Matrix.M21;
                matrix.M22 = matrixT.Matrix.M22;
                matrix.OffsetX = item.Margin.Left + matrixT.Matrix.OffsetX; //它是相加
                matrix.OffsetY = item.Margin.Top + matrixT.Matrix.OffsetY; //它是相加
                //tempgrid中excel表格的变换问题,一下表格都是完成了坐标变换和属性变换
                foreach (ExcelGrid itemExcel in item.excelGridList)
                {
                    item.gridPath.Children.Remove(itemExcel);
                    // Tables are resized rather than transformed: size, minimum sizes, every row
                    // and every column scale, and LeftTop goes through the matrix.
                    itemExcel.Width *= matrix.M11;
                    itemExcel.Height *= matrix.M22;
                    itemExcel.MWidth *= matrix.M11;
                    itemExcel.MHeight *= matrix.M22;
                    int row = itemExcel.RowDefinitions.Count;
                    int col = itemExcel.ColumnDefinitions.Count;
                    for (int i = 0; i < row; i++)
                    {
                        double height = itemExcel.RowDefinitions[i].Height.Value;
                        height *= matrix.M22;//高度变化
                        // new GridLength(double) is a pixel length, so every row and column ends
                        // up fixed in pixels whatever kind it was before.
                        itemExcel.RowDefinitions[i].Height = new GridLength(height);
                    }
                    for (int i = 0; i < col; i++)
                    {
                        double width = itemExcel.ColumnDefinitions[i].Width.Value;
                        width *= matrix.M11;//宽度变化
                        itemExcel.ColumnDefinitions[i].Width = new GridLength(width);
                    }
                    //设置图表在画布上的位置 
                    itemExcel.LeftTop = matrix.Transform(itemExcel.LeftTop);//左上角的坐标变换
                    // The margin follows the transformed corner.
                    itemExcel.Margin = new Thickness(itemExcel.LeftTop.X, itemExcel.LeftTop.Y, 0, 0);//右边距和上边距相应需要更改
                    //grid线条变化
                    itemExcel.GRID_BOARD_WIDTH *= matrix.M11;
                    // Border strokes get the same matrix as the table.
                    foreach (MyStroke itemCE in itemExcel.strokes)
                    {
                        itemCE.Transform(matrix, false);//边框变换
                    }
                    currPathGrid.excel_grids.Add(itemExcel);
                    currPathGrid.Children.Add(itemExcel);
                }
            }
            // After all controls: area select ends and one undo snapshot covers the whole release.
            AreaSelectUtil.FinishSelect();
            OnRedoUndo();
            // A figure selection made through IsSelectFigure returns to writing mode here.
            if (IsSelectFigure)
            {
                currSettingMode = GardeFenInkCanvas.CurrentSettingMode.WRITE_ERASE;
                IsSelectFigure = false;
            }
            return true;
        }
        //处理发送事件消息，即图像的缩放平移
        private void OnReleaseSelect(SelectionControl selection, Matrix matrixS, bool isRemote = false)
        {
            // Remote counterpart of releaseSelectImpl: strokes, non-rotating images and tables use
            // the matrix received in the area message, while rotatable images use the control's
            // own RenderTransform and margin.
            if (null == selection)
            {
                return;
            }

            MatrixTransform matrixT = selection.RenderTransform as MatrixTransform;
            foreach (Stroke itemc in selection.selectSc)
            {
                if (itemc is MyStroke)
                {
                    MyStroke stroke = itemc as MyStroke;
                    AddPathByReleaseSelect(stroke, matrixT, matrixS);
                }
                else if (itemc is FigureStroke)
                {
                    FigureStroke stroke = itemc as FigureStroke;
                    AddPathByReleaseSelect(stroke, matrixT, matrixS);
                }
            }
            if (isCanRotate)
            {
                OnReleaseSelectOfImageCanRotate(selection);
            }
            else
            {
                OnReleaseSelectOfImageNotCanRotate(selection.img_list, selection.gridPath, matrixS);
            }
            // Every table in the selection returns to the page.
            foreach (var item in selection.excelGridList)
            {
                OnReleaseSelectOfExcel(item, matrixS, selection);
            }
        }

        /// <summary>
        /// Same table resize as in releaseSelectImpl, driven by the received matrix instead of the
        /// control's.
        /// </summary>
        private void OnReleaseSelectOfExcel(ExcelGrid item, Matrix matrixS, SelectionControl selection)
        {
            selection.gridPath.Children.Remove(item);
            item.Width *= matrixS.M11;
            item.Height *= matrixS.M22;
            item.MWidth *= matrixS.M11;
            item.MHeight *= matrixS.M22;
            int row = item.RowDefinitions.Count;
            int col = item.ColumnDefinitions.Count;
            for (int i = 0; i < row; i++)
            {
                double height = item.RowDefinitions[i].Height.Value;
                height *= matrixS.M22;//高度变化
                item.RowDefinitions[i].Height = new GridLength(height);
            }
            for (int i = 0; i < col; i++)
            {
                double width = item.ColumnDefinitions[i].Width.Value;
                width *= matrixS.M11;//宽度变化
                item.ColumnDefinitions[i].Width = new GridLength(width);
            }
            item.LeftTop = matrixS.Transform(item.LeftTop);
            item.Margin = new Thickness(item.LeftTop.X, item.LeftTop.Y, 0, 0);
            item.GRID_BOARD_WIDTH *= matrixS.M11;
            foreach (MyStroke itemCE in item.strokes)
            {
                itemCE.Transform(matrixS, false);
            }
            currPathGrid.excel_grids.Add(item);
            currPathGrid.Children.Add(item);
        }

        private void OnReleaseSelectOfImageCanRotate(SelectionControl selection)
        {
            // Composes each image transform with the control's RenderTransform plus margin, as
            // releaseSelectImpl does, and re-inserts the image under the rest of the page.
            MatrixTransform matrixT = selection.RenderTransform as MatrixTransform;
            foreach (ImgClass itemimg1 in selection.img_list)
            {
                ImgClass itemimg = itemimg1;
                Transform transform = itemimg.Img.RenderTransform;
                Matrix newMatrixTransform = new Matrix();
                newMatrixTransform.M11 = transform.Value.M11 * matrixT.Matrix.M11 + transform.Value.M12 * matrixT.Matrix.M21;
                newMatrixTransform.M12 = transform.Value.M11 * matrixT.Matrix.M12 + transform.Value.M12 * matrixT.Matrix.M22;
                newMatrixTransform.M21 = transform.Value.M21 * matrixT.Matrix.M11 + transform.Value.M22 * matrixT.Matrix.M21;
                newMatrixTransform.M22 = transform.Value.M21 * matrixT.Matrix.M12 + transform.Value.M22 * matrixT.Matrix.M22;
                //偏移X=transform.X*M11+transform.Y*M21+item.Margin.Left+matrixT.OffsetX
                //偏移Y=transform.X*M12+transform.Y*M22+item.Margin.Top+matrixT.OffsetY
                newMatrixTransform.OffsetX = transform.Value.OffsetX * matrixT.Matrix.M11 + transform.Value.OffsetY * matrixT.Matrix.M21 + (selection.Margin.Left + matrixT.Matrix.OffsetX);
                newMatrixTransform.OffsetY = transform.Value.OffsetX * matrixT.Matrix.M12 + transform.Value.OffsetY * matrixT.Matrix.M22 + (selection.Margin.Top + matrixT.Matrix.OffsetY);
                selection.gridPath.Children.Remove(itemimg.Img);
                MatrixTransform newTransform = new MatrixTransform();
                newTransform.Matrix = newMatrixTransform;
                itemimg.Img.RenderTransform = newTransform;
                currPathGrid.imgList.Add(itemimg);
                currPathGrid.Children.Insert(0, itemimg.Img);
            }
        }

        private void OnReleaseSelectOfImageNotCanRotate(List<ImgClass> img_list, Grid gridPath, Matrix matrixS1)
        {
            foreach (ImgClass itemimg1 in img_list)
            {
                ImgClass itemimg = itemimg1;
                gridPath.Children.Remove(itemimg.Img);
                // Example: a 100 by 50 image with margin (10,20), scale 2 and offset (90,185)
                // becomes 200 by 100 at margin (110,225).
                double wNew = itemimg.Img.Width * matrixS1.M11;
                double hNew = itemimg.Img.Height * matrixS1.M22;
                itemimg.Img.Width = wNew;
                itemimg.Img.Height = hNew;
                itemimg.Center = matrixS1.Transform(itemimg.Center);
                double x = itemimg.Img.Margin.Left * matrixS1.M11 + matrixS1.OffsetX;
                double y = itemimg.Img.Margin.Top * matrixS1.M22 + matrixS1.OffsetY;
                itemimg.Img.Margin = new Thickness(x, y, 0, 0);
                currPathGrid.imgList.Add(itemimg);
                currPathGrid.Children.Insert(0, itemimg.Img);//全局队列添加图片
            }
        }

        private Matrix CreateMatrixByMatrixTransform(SelectionControl selection, MatrixTransform value)
        {
            // The page matrix of a selection: the transform's linear part, with margin plus offset
            // as translation; margin (100,180) and offset (-10,5) give a translation of (90,185).
            return new Matrix
            {
                M11 = value.Matrix.M11,
                M12 = value.Matrix.M12,
                M21 = value.Matrix.M21,
                M22 = value.Matrix.M22,
                OffsetX = selection.Margin.Left + value.Matrix.OffsetX,
                OffsetY = selection.Margin.Top + value.Matrix.OffsetY,
            };
        }
        /// <summary>
        /// 从图框中消除的矩阵变换
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        private void AddPathByReleaseSelect(MyStroke item, MatrixTransform value, Matrix matrix)
        {
            // Applies the page matrix, scales contact sizes by the transform's scale, and replaces
            // any Path registered under the stroke's name.
            item.Transform(matrix, false);
            if (item.tpSizeList != null)
            {
                foreach (TouchPonitSize tps in item.tpSizeList)
                {
                    tps.Width *= value.Matrix.M11;
                    tps.Height *= value.Matrix.M22;
                }
            }
            Path path = new Path();
            path.Data = item.getPathGeometry();
            path.StrokeThickness = item.DrawingAttributes.Width;
            path.Stroke = CreateBrush(item.DrawingAttributes.Color);
            if (item.tpSizeList != null && item.tpSizeList.Count > 0)
            {
                path.Fill = CreateBrush(item.DrawingAttributes.Color);
            }
            path.Name = item.strokeNum;
            if (currPathGrid.paths.ContainsKey(path.Name))
            {
                currPathGrid.paths.Remove(path.Name);
            }
            currPathGrid.paths.Add(path.Name, path);
            currPathGrid.Children.Add(path);
        }

        private void AddPathByReleaseSelect(FigureStroke stroke, MatrixTransform value, Matrix matrix)
        {
            // Applied locally first, then announced with the same matrix.
            MoveFigure(matrix, stroke, value.Matrix.M11, value.Matrix.M22);
            SendMoveFigureToRemote(matrix, stroke, value.Matrix.M11, value.Matrix.M22);
        }

        private void MoveFigure(Matrix matrix, FigureStroke stroke, double m11, double m22)
        {
            stroke.Transform(matrix, false);
            // Unlike releaseSelectImpl, the ink size is scaled here without clamping.
            stroke.DrawingAttributes.Width *= m11;
            stroke.DrawingAttributes.Height *= m22;

            Path path = new Path();
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            // Non-rotating circles: radii scale and the centre is placed at offset plus radius.
            if (stroke.ISCircle)
            {
                if (!isCanRotate)
                {
                    stroke.XRadius *= matrix.M11;
                    stroke.YRadius *= matrix.M22;
                    stroke.CenterPoint = new Point(matrix.OffsetX + stroke.XRadius, matrix.OffsetY + stroke.YRadius);
                }
            }
            if (isCanRotate)
            {
                path.Data = stroke.getGeometry(matrix);
            }
            else
            {
                path.Data = stroke.getGeometry();
            }

            path.StrokeThickness = GetPenWidth(penStat);
            path.Stroke = CreateBrush(stroke.DrawingAttributes.Color);
            // Tag is how MoveFigureByRemote later finds the stroke behind the Path.
            path.Tag = stroke;
            path.Name = stroke.strokeNum;

            if (currPathGrid.paths.ContainsKey(path.Name))
            {
                currPathGrid.paths.Remove(path.Name);
            }
            currPathGrid.paths.Add(path.Name, path);

            // Only the visual add is dispatched; the name entry is already in paths.
            UIUtil.OnDispatcher(() =>
            {
                currPathGrid.Children.Add(path);
            });
        }

        private void MoveFigureRemote(Path path, Matrix matrix, FigureStroke stroke)
        {
            // The stroke is first moved so its bounds' corner sits at the origin; the received
            // matrix then carries the whole absolute offset.
            ResetStrokeOnRemote(stroke);
            stroke.Transform(matrix, false);

            if (stroke.ISCircle)
            {
                if (!isCanRotate)
                {
                    stroke.XRadius *= matrix.M11;
                    stroke.YRadius *= matrix.M22;
                    stroke.CenterPoint = new Point(matrix.OffsetX + stroke.XRadius, matrix.OffsetY + stroke.YRadius);
                }
            }
            // Only the geometry of the existing Path is replaced; the Path keeps its name and
            // place in the page.
            UIUtil.OnDispatcher(() =>
            {
                if (isCanRotate)
                {
                    path.Data = stroke.getGeometry(matrix);
                }
                else
                {
                    path.Data = stroke.getGeometry();
                }
            });
        }

        private static void ResetStrokeOnRemote(Stroke stroke)
        {
            Matrix matrix = new Matrix();
            // Example: a bounds corner at (120,80) gives a translation of (-120,-80).
            // Stroke.GetBounds includes the pen's extent, so the corner is the ink's outer edge,
            // not the first point.
            matrix.Translate(0 - stroke.GetBounds().Left, 0 - stroke.GetBounds().Top);
            stroke.Transform(matrix, false);

            FigureStroke fs = stroke as FigureStroke;
            if (null == fs)
            {
                return;
            }
            // Circles keep their own matrix, which gets the same translation.
            if (fs.ISCircle)
            {
                fs.updateMatrix(matrix);
            }
        }
        #region 记录操作信息
        public void OnRedoUndo()
        {
            // Snapshots strokes, images and tables of the page into the undo stack, notifies
            // listeners, then clears redo for this page, in that order.
            OperationClass.toolDef.AddUndo(currPathGrid.strokes, currPathGrid.imgList, currPathGrid.excel_grids, currPathGrid);
            //更新udo redo有效性
            enableUndo();
            OperationClass.toolDef.CleanRedo(currPathGrid.pageIndex);
        }

        private void OnRemoteRedoUndo()
        {
            // Remote actions are recorded only when redo and undo are in use.
            if (!UsingRedoUndo)
            {
                return;
            }
            OnRedoUndo();
        }

        private void OnRedoUndo(PointItem item)
        {
            // Remote input takes no snapshot here; remote handlers call OnRemoteRedoUndo instead.
            if (item.Device == PointItem.InputDevice.Remote)
            {
                return;
            }

            OperationClass.toolDef.AddUndo(currPathGrid.strokes, currPathGrid.imgList, currPathGrid.excel_grids, currPathGrid);
            //更新udo redo有效性
            enableUndo();
            OperationClass.toolDef.CleanRedo(currPathGrid.pageIndex);
        }
        #endregion

        #region 参数设置
        private Brush CreateBrush(Color color)
        {
            // Brushes come from ColorUtil.Brush by colour.
            return ColorUtil.Brush.GetBrush(color);
        }
        #endregion

        #region ImgClass 图片相关操作
        /// <summary>
        /// PageChanged事件订阅：清除引用，有利于gc释放资源
        /// </summary>
        public void clearAllContent()
        {
            // A ClearScreen item goes out first so other ends clear as well, then the page is
            // cleared locally.
            PointItem item = new PointItem();
            item.CmdAction = PointItem.CommandAction.ClearScreen;
            OnDrawHandle(item);
            item = null;

            clearAllContentImpl();
        }
        private void clearAllContentImpl()
        {
            // Open selections go back to the page first so they are cleared along with it.
            releaseSelect();
            currPathGrid.ClearAll();
            clearTempInkC();
            // Zoom back at 100 %.
            zoomScale = 100;//重新设置缩放比例

            currPointDict.Clear();
            LastestLineList.Clear();
            SetEraserClear();
        }

        #endregion


        #region 框选功能相关
        /// <summary>
        /// 远程消息框选移动
        /// </summary>
        /// <param name="matrix"></param>
        private void SendAreaSelectMoveToRemote(Matrix matrix)
        {
            // Sends an area move only with an outgoing action, area select enabled, and when the
            // current area did not come from a remote message; OnArea sets IsRemote while
            // replaying, so replayed moves are not sent back.
            if (null == drawAction)
            {
                return;
            }
            if (!UsingAreaSelect)
            {
                return;
            }
            if (AreaSelectUtil.IsRemote)
            {
                return;
            }
            var item = CreateRemotePointItem(PointItem.CommandAction.Area);
            // No message when AreaSelectUtil gives no area for this matrix.
            item.Area = AreaSelectUtil.GetArea(matrix);
            if (null == item.Area)
            {
                return;
            }
            drawAction(item);
        }
        /// <summary>
        /// 远程消息框选删除
        /// </summary>
        private void SendAreaSelectDelteToRemote()
        {
            if (null == drawAction)
            {
                return;
            }
            if (!UsingAreaSelect)
            {
                return;
            }
            if (AreaSelectUtil.IsRemote)
            {
                return;
            }
            // Deletes are announced only during an area select.
            if (!AreaSelectUtil.IsAreaSelect)
            {
                return;
            }
            var item = CreateRemotePointItem(PointItem.CommandAction.Area);
            item.Area = AreaSelectUtil.GetArea();
            if (null == item.Area)
            {
                return;
            }

            drawAction(item);
        }

        /// <summary>
        /// Replays a remote area in SELECT mode with IsRemote set; both are restored in finally
        /// even when the replay throws.
        /// </summary>
        private void OnArea(AreaItem item)
        {
            if (null == item)
            {
                return;
            }

            var oldMethod = currSettingMode;
            currSettingMode = CurrentSettingMode.SELECT;
            AreaSelectUtil.IsRemote = true;
            try
            {
                OnAreaImpl(item);
            }
            finally
            {
                currSettingMode = oldMethod;
                AreaSelectUtil.IsRemote = false;
            }
        }

        private void OnAreaImpl(AreaItem item)
        {
            if (null != SelectPathStroke)
            {
                tempInkC.Strokes.RemoveIfExist(SelectPathStroke);
            }

            // The area becomes a select path on the overlay, and select_up_Impl builds the
            // selection from it inside MoveGrid.
            var path = AreaSelectUtil.CreateSelectPath(item);
            tempInkC.Strokes.Add(path);
            select_up_Impl(path, false);
            // Remove deletes the selected content; any other operation releases it with the
            // received matrix.
            if (AreaItem.AreaOperate.Remove == item.Operate)
            {
                UIUtil.OnDispatcher(() =>
                {
                    delSelectedPathImpl();
                });
            }
            else
            {
                UIUtil.OnDispatcher(() =>
                {
                    foreach (SelectionControl selection in MoveGrid.Children)
                    {
                        OnReleaseSelect(selection, item.MoveMatrix, true);
                    }
                });
            }
            path = null;
            // Selection and overlay are cleared once the release or delete has been handed to the
            // dispatcher.
            MoveGrid.Children.Clear();
            tempInkC.Strokes.Clear();
        }
        #endregion

        #region 图形
        /// <summary>
        /// 识别多边形
        /// </summary>
        /// <param name="s">笔迹</param>
        /// <param name="points">坐标轨迹</param>
        /// <param name="figure">被识别后的线段数据</param>
        private bool is_polygon(MyStroke s, List<Point> points, out List<RecFigureLib.Line> figure)
        {
            // figure stays null when no lines are found.
            figure = null;
            //检测线段是否存在
            List<RecFigureLib.Line> lines = RecFigureLib.RecCommon.get_lines(points);
            if (lines == null)
                return false;
            //赋值线段笔迹标识号
            for (int i = 0; i < lines.Count; i++)
            {
                // Lines carry the stroke's name so after_up can later find and remove strokes
                // whose lines helped close a polygon.
                lines[i].StrokeId = s.strokeNum;
            }
            //检测直线是否可以构成一个图形
            figure = RecFigureLib.RecCommon.find_figure(lines, null);
            //是否需要做多线段
            if (this.LastestLineList.Count >= 8)
            {
                // Only one old line is dropped per call, so the history can exceed 8: eight held
                // plus three new give 7 + 3 = 10.
                this.LastestLineList.RemoveAt(0);
            }
            this.LastestLineList.AddRange(lines);
            //检测多边形
            List<Point> closed_points = null;
            // First attempt: close a figure from this stroke's own lines.
            if (RecFigureLib.RecCommon.is_closed(figure, out closed_points))
            {
                drawfigure(figure, closed_points);
                return true;
            }

            //检测多边形再增加组合
            figure = RecFigureLib.RecCommon.find_figure(lines, LastestLineList);
            // Second attempt: the same, together with recent lines of earlier strokes.
            if (RecFigureLib.RecCommon.is_closed(figure, out closed_points))
            {
                drawfigure(figure, closed_points);
                return true;
            }
            return false;
        }
        private bool is_grid_oper(MyStroke stroke)
        {
            //考虑\b\g是在grid中操作
            int size = this.currPathGrid.excel_grids.Count;
            if (size == 0)
                return false;
            // The first table that accepts the stroke as a row or column operation consumes it.
            for (int i = 0; i < size; i++)
            {
                bool o_r_c = (this.currPathGrid.excel_grids[i].is_add_colrow(stroke));
                if (o_r_c)
                {
                    return true;//true or false进行区分
                }
            }
            return false;
        }
        private bool is_line(List<Point> points)
        {
            double k, b;
            int flag;
            // getLine gives slope k, intercept b and a flag: 1 for horizontal, 2 for vertical,
            // anything else sloped.
            bool line = RecFigureLib.RecCommon.getLine(points, out k, out b, out flag);
            if (line)
            {
                //计算两端坐标
                Point p1 = points[0];
                Point p2 = points[points.Count - 1];//注意不能写成points[points.Count],否则无法访问
                double y;
                //横的直线或者竖直线
                if (flag == 1)
                {
                    // Horizontal: both ends take y = b. Vertical, below: both ends take x = b.
                    p2.Y = y = b;
                    p1.Y = y;
                }
                else if (flag == 2)
                {
                    p2.X = y = b;
                    p1.X = y;
                }
                //非横线画线
                else
                {
                    // Sloped: ends keep their x and move onto y = kx + b. Example: k 0.5, b 10,
                    // ends at x 0 and 100 give (0,10) and (100,60).
                    p1.Y = k * p1.X + b;
                    p2.Y = k * p2.X + b;
                }
                this.draw_line(p1, p2);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断箭头
        /// </summary>
        private bool is_arrow(List<Point> points)
        {
            int index = 0;
            Point arrow_p1 = new Point(), arrow_p2 = new Point();
            // getArrow gives the index of the tip in points and the two barb ends.
            bool arrow = RecFigureLib.RecCommon.getArrow(points, out index, out arrow_p1, out arrow_p2);
            if (arrow)
            {
                // Shaft from the first point to the tip, plus the two barbs.
                this.draw_arrow(points[0], points[index], arrow_p1, arrow_p2);
                LogHelper.Info("识别为箭头");
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断圆
        /// </summary>
        private bool is_circle(List<Point> points)
        {
            Point center = new Point();
            double xr = 0, yr = 0;
            bool b = RecFigureLib.RecCommon.judge_circle(points, out center, out xr, out yr);
            if (b)
            {
                //画圆
                draw_circle(center, xr, yr);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判定椭圆
        /// </summary>
        private bool is_ellipse(List<Point> points)
        {
            Point center = new Point();
            double xr = 0, yr = 0;
            // Ellipses go through draw_circle too, with separate x and y radii.
            bool b = RecFigureLib.RecCommon.judge_ellipse(points, out center, out xr, out yr);
            if (b)
            {
                //画圆
                draw_circle(center, xr, yr);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 画圆
        /// </summary>
        /// <param name="center">圆心</param>
        /// <param name="xr">横向半径</param>
        /// <param name="yr">纵向半径</param>
        public void draw_circle(Point center, double xr, double yr)
        {
            // Makes a one-point FigureStroke for the circle and a Path named from the page's
            // counter; stroke and Path share the name and the counter goes up once. Example: page
            // name "P", num 7: both become "P7" and num becomes 8.
            StylusPointCollection p = new StylusPointCollection();
            p.Add(new StylusPoint(center.X, center.Y));
            FigureStroke cs = new FigureStroke(p, center, xr, yr);
            cs.DrawingAttributes.Color = this.InkDrawingAttribute.Color;
            Path path = new Path();
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.Data = cs.getGeometry();

            // Outline thickness is the pen width; the figure's own DrawingAttributes width is not
            // set here.
            path.StrokeThickness = GetPenWidth(penStat);

            path.Stroke = CreateBrush(InkDrawingAttribute.Color);
            path.Name = this.currPathGrid.Name + this.currPathGrid.num.ToString();

            // PathGrid.Add takes the Path; the stroke is added to strokes separately below.
            currPathGrid.Add(path);//选择的颜色画图

            cs.strokeNum = this.currPathGrid.Name + this.currPathGrid.num;//画笔的id也得到唯一的编号
            this.currPathGrid.num++;

            this.currPathGrid.strokes.Add(cs);
        }

        /// <summary>
        /// 画线段——横纵线段，要么是水平直线,要么是垂直直线的情况
        /// </summary>
        /// <param name="first">靠近原点的点</param>
        /// <param name="end">远离原点的点</param>
        private void draw_line(Point first, Point end)
        {
            StylusPointCollection p = new StylusPointCollection();
            p.Add(new StylusPoint(first.X, first.Y));
            p.Add(new StylusPoint(end.X, end.Y));
            // A two-point figure, named and stored by redraw_line.
            FigureStroke figure_line = new FigureStroke(p, FigureStroke.FIGURE_TYPE.LINE);
            redraw_line(figure_line);
        }

        public void redraw_line(FigureStroke line)
        {
            // Takes the current pen colour whatever colour the figure had, and gets a fresh name
            // and number.
            line.DrawingAttributes.Color = this.InkDrawingAttribute.Color;
            Path path = new Path();
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.Data = line.getGeometry();

            path.StrokeThickness = GetPenWidth(penStat);

            path.Stroke = CreateBrush(InkDrawingAttribute.Color);
            path.Name = this.currPathGrid.Name + this.currPathGrid.num.ToString();

            currPathGrid.Add(path);//选择的颜色画图

            line.strokeNum = this.currPathGrid.Name + this.currPathGrid.num;//画笔的id也得到唯一的编号
            this.currPathGrid.num++;

            this.currPathGrid.strokes.Add(line);
        }

        /// <summary>
        /// 画箭头
        /// </summary>
        /// <param name="first">起始位置</param>
        /// <param name="end">箭头所指位置</param>
        /// <param name="p1">第一个箭头终点</param>
        /// <param name="p2">第二个箭头终点</param>
        private void draw_arrow(Point first, Point end, Point p1, Point p2)
        {
            StylusPointCollection p = new StylusPointCollection();
            p.Add(new StylusPoint(first.X, first.Y));
            p.Add(new StylusPoint(end.X, end.Y));
            p.Add(new StylusPoint(p1.X, p1.Y));
            p.Add(new StylusPoint(p2.X, p2.Y));
            // Points in order: start, tip, first barb end, second barb end.
            FigureStroke arrow = new FigureStroke(p, FigureStroke.FIGURE_TYPE.ARROW);
            redraw_arrow(arrow);
        }

        public void redraw_arrow(FigureStroke arrow)
        {
            arrow.DrawingAttributes.Color = this.InkDrawingAttribute.Color;
            Path path = new Path();
            path.Data = arrow.getGeometry();
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.StrokeThickness = GetPenWidth(penStat);

            path.Stroke = CreateBrush(InkDrawingAttribute.Color);
            path.Name = this.currPathGrid.Name + this.currPathGrid.num.ToString();

            currPathGrid.Add(path);//选择的颜色画图

            arrow.strokeNum = this.currPathGrid.Name + this.currPathGrid.num;//画笔的id也得到唯一的编号
            this.currPathGrid.num++;

            this.currPathGrid.strokes.Add(arrow);
        }

        public void draw_circle_load(Point center, double xr, double yr, Matrix matrix)
        {
            StylusPointCollection p = new StylusPointCollection();
            p.Add(new StylusPoint(center.X, center.Y));
            FigureStroke cs = new FigureStroke(p, center, xr, yr);
            cs.DrawingAttributes.Color = this.InkDrawingAttribute.Color;
            // Loaded circles get the stored matrix applied to their points, ink size and geometry.
            cs.Transform(matrix, false);
            cs.DrawingAttributes.Width *= matrix.M11;
            cs.DrawingAttributes.Height *= matrix.M22;
            Path path = new Path();
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.Data = cs.getGeometry(matrix);
            path.StrokeThickness = GetPenWidth(penStat);
            path.Stroke = CreateBrush(InkDrawingAttribute.Color);
            path.Name = this.currPathGrid.Name + this.currPathGrid.num.ToString();

            currPathGrid.Add(path);
            cs.strokeNum = this.currPathGrid.Name + this.currPathGrid.num;
            this.currPathGrid.num++;
            this.currPathGrid.strokes.Add(cs);
        }

        private void drawfigure(List<RecFigureLib.Line> figure, List<Point> points)
        {

            // Nothing is drawn for an empty figure or missing points.
            if (figure.Count == 0)
                return;
            StylusPointCollection p = new StylusPointCollection();
            if (points == null)
                return;
            double width, height;

            int point_count = points.Count;
            for (int i = 0; i < point_count; i++)
            {
                p.Add(new StylusPoint(points[i].X, points[i].Y));
            }
            // Reorders the lines to follow points before the shape tests.
            RecFigureLib.Figure.adjust_figure_by_order(figure, points);
            double penw = GetPenWidth(penStat);
            // In grid mode a rectangle or square becomes a table at the snapped corner and size.
            if (gridMode && (RecFigureLib.Figure.is_rectangle(figure) || RecFigureLib.Figure.is_square(figure)))//是矩形则生成表格
            {
                // Snaps sides to horizontal and vertical; a width or height still at -1 means no
                // side of that kind was found, and nothing is drawn.
                force_adjust_point_coord(points, out width, out height);
                if (width <= 0 || height <= 0)
                {
                    return;
                }
                Point left_top_corner = find_rectangle_left_top(points);
                ExcelGrid grid = new ExcelGrid(left_top_corner, width, height, this.InkDrawingAttribute, penw);

                currPathGrid.Children.Add(grid);
                currPathGrid.excel_grids.Add(grid);
            }
            else
            {
                if (p.Count > 4)
                {
                    Console.WriteLine("wrong");
                }
                //以此点为中心画图
                FigureStroke cs = new FigureStroke(p, FigureStroke.FIGURE_TYPE.OTHER);
                // Otherwise an OTHER figure through all points in pen colour and width; the line
                // history is cleared afterwards so the used lines cannot close another figure.
                cs.DrawingAttributes.Color = this.InkDrawingAttribute.Color;
                cs.DrawingAttributes.Width = penw;
                Path path = new Path();
                path.StrokeLineJoin = PenLineJoin.Round;
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.Data = cs.getGeometry();

                path.StrokeThickness = penw;

                path.Stroke = CreateBrush(InkDrawingAttribute.Color);
                path.Name = this.currPathGrid.Name + this.currPathGrid.num.ToString();

                currPathGrid.Add(path);
                cs.strokeNum = this.currPathGrid.Name + this.currPathGrid.num;
                this.currPathGrid.num++;
                this.currPathGrid.strokes.Add(cs);
                LastestLineList.Clear();
            }
        }

        /// <summary>
        /// 按图形自身的颜色和宽度重新绘制
        /// </summary>
        public void redraw_Figure(FigureStroke stroke)
        {
            Path path = new Path();
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.Data = stroke.getGeometry();
            // Keeps the figure's own thickness and colour; only its name and number are new.
            path.StrokeThickness = stroke.DrawingAttributes.Width;
            path.Stroke = CreateBrush(stroke.DrawingAttributes.Color);
            path.Name = this.currPathGrid.Name + this.currPathGrid.num.ToString();

            currPathGrid.Add(path);
            stroke.strokeNum = path.Name;
            this.currPathGrid.num++;
            this.currPathGrid.strokes.Add(stroke);
        }

        #endregion
        //把图形强制下发指定点
        public void force_adjust_point_coord(List<Point> points, out double width, out double height)
        {
            double x1, y1, x2, y2;
            double w, h;
            //计算了初始宽度和高度
            int s = points.Count;
            // Snaps interior points so each side is horizontal or vertical, measuring from the
            // already snapped previous point, then fixes point s-2 against the last. Example
            // (0,0),(98,3),(100,50),(2,52),(0,0) becomes (0,0),(98,0),(98,50),(0,50),(0,0) with
            // width 98 and height 50. Needs at least two points.
            width = -1;
            height = -1;
            for (int i = 1; i < s - 1; i++)
            {
                x1 = points[i - 1].X;
                y1 = points[i - 1].Y;
                x2 = points[i].X;
                y2 = points[i].Y;
                w = Math.Abs(x1 - x2);
                h = Math.Abs(y1 - y2);
                // Mostly vertical step: x is copied from the previous point and the first such
                // side sets height; mostly horizontal: y is copied and the first such side sets
                // width.
                if (w <= h)
                {
                    points[i] = new Point(x1, y2);
                    if (height == -1)
                    {
                        height = Math.Abs(y2 - y1);
                    }
                }
                else if (w > h)
                {
                    points[i] = new Point(x2, y1);
                    if (width == -1)
                    {
                        width = Math.Abs(x2 - x1);
                    }
                }
            }
            //自动修正第s-1个坐标
            x1 = points[s - 2].X;
            y1 = points[s - 2].Y;
            x2 = points[s - 1].X;
            y2 = points[s - 1].Y;
            w = Math.Abs(x1 - x2);
            h = Math.Abs(y1 - y2);
            if (w <= h)
            {
                points[s - 2] = new Point(x2, y1);
            }
            else if (w > h)
            {
                points[s - 2] = new Point(x1, y2);
            }
        }
        //计算矩形左上顶点坐标
        public Point find_rectangle_left_top(List<Point> points)
        {
            // x and y minima are taken separately, so the corner need not be one of the points:
            // (10,50) and (40,5) give (10,5).
            double xmin, ymin;
            xmin = points[0].X;
            ymin = points[0].Y;
            int len = points.Count;
            for (int i = 1; i < len; i++)
            {
                xmin = xmin <= points[i].X ? xmin : points[i].X;
                ymin = ymin <= points[i].Y ? ymin : points[i].Y;
            }
            return new Point(xmin, ymin);
        }

        #region 臨時點處理
        private void drawFillPoints(MyStroke stroke)
        {
            // Debug aid: one blue 3 by 3 dot on the overlay per filled point.
            List<Point> fPoints = stroke.FilledPoints;

            int countFPoints = fPoints.Count;
            Common.GlobalConst.SAGER_REC_LOG("fill points count: " + countFPoints);
            for (int i = 0; i < countFPoints; i++)
            {
                Ellipse e = new Ellipse();
                e.Height = 3.0;
                e.Width = 3.0;
                e.StrokeThickness = 5;
                e.Margin = new Thickness(fPoints[i].X, fPoints[i].Y, 0, 0);
                e.Stroke = System.Windows.Media.Brushes.Blue;
                tempInkC.Children.Add(e);
            }
        }
        private void drawStylusPoints(MyStroke stroke)
        {
            // Debug aid: one green dot on the overlay per stylus point.
            StylusPoint[] sPoints = stroke.StylusPoints.ToArray();
            int countSp = sPoints.Length;
            Common.GlobalConst.SAGER_REC_LOG("stylus points count: " + countSp);
            for (int i = 0; i < countSp; i++)
            {
                Ellipse e = new Ellipse();
                e.Height = 3.0;
                e.Width = 3.0;
                e.StrokeThickness = 5.0;
                e.Margin = new Thickness(sPoints[i].X, sPoints[i].Y, 0, 0);
                e.Stroke = System.Windows.Media.Brushes.Green;
                tempInkC.Children.Add(e);
            }
        }

        /// <summary>
        /// 绘制路径，用于down-move时与底部对应上层虚拟的经过点路径
        /// </summary>
        /// <param name="stroke"></param>
        /// <param name="deviceID"></param>
        public void drawPath(MyStroke stroke, int deviceID = -1)
        {
            // Builds a Path for the stroke, names the stroke if still unnamed, and adds both to
            // the page.
            Path path = new Path();
            path.Data = stroke.getPathGeometry();
            path.StrokeThickness = stroke.DrawingAttributes.Width;
            path.Stroke = CreateBrush(stroke.DrawingAttributes.Color);
            if (stroke.tpSizeList != null && stroke.tpSizeList.Count > 0)
            {
                path.Fill = CreateBrush(stroke.DrawingAttributes.Color);
            }
            //每一笔都有一个独立的Name
            if (string.IsNullOrEmpty(stroke.strokeNum))
            {
                // While downTimer runs, a device that already has an entry gets its stroke number
                // recorded for the five-finger check; any other naming clears the record. The
                // default id -1 never has an entry.
                if (downTimer != null && downStrokeNum.ContainsKey(deviceID))
                {
                    //五指操作所有前置均未操作时的路径
                    downStrokeNum[deviceID] = currPathGrid.num;
                }
                else
                {
                    downStrokeNum.Clear();
                }
                //每一笔都有一个独立的name
                stroke.strokeNum = currPathGrid.Name + currPathGrid.num;
                // Name and counter move together, so names on this page stay distinct.
                currPathGrid.num++;
            }

            path.Name = stroke.strokeNum;

            currPathGrid.Add(path);
            currPathGrid.strokes.Add(stroke);
        }
        #endregion

        public void unDoReDoAddPath(PathGrid pathGrid)
        {
            // Redrawing the page after undo or redo is left to PathGrid, with the current pen.
            pathGrid.unDoReDoAddPath(InkDrawingAttribute);
        }

        public Boolean AddImg(List<string> imageList, double l, double t, double w = 0.0, double h = 0.0,
                              BitmapImage b = null, MatrixTransform transform = null)
        {
            // Rotatable pages also receive the optional transform.
            if (isCanRotate)
            {
                if (currPathGrid.AddImgCanRotate(imageList, l, t, w, h, b, transform))
                {
                    enableUndo();
                    return true;
                }
            }
            else
            {
                if (currPathGrid.AddImg(imageList, l, t, w, h, b))
                {
                    enableUndo();
                    return true;
                }
            }
            // Failure is reported to errorBack, if set, and false is returned.
            errorBack?.Invoke("AddImg failed");
            return false;
        }

        public void ReceiveCommand(PointItem item)
        {
            if (null == item)
            {
                return;
            }
            if (IsWriteRemoteMessageLog)
            {
                OnReceivePointLog(item);
            }
            // All replay runs on the UI thread; the sender's colour, width and ratio are swapped
            // in and always restored in finally.
            UIUtil.OnDispatcher(() =>
            {
                //首先缓存颜色和宽度参数，然后把远程的参数赋予，然后本地执行远程发送动作，再恢复本地参数
                System.Windows.Media.Color currentColor0 = this.InkDrawingAttribute.Color;
                this.InkDrawingAttribute.Color = item.color;
                // A missing width is written back into the item itself as inkDrawingAttrWidth,
                // 0.5.
                if (item.DrawWidth <= 0)
                {
                    item.DrawWidth = GardeFenInkCanvas.inkDrawingAttrWidth;
                }
                double drawWidth = this.InkDrawingAttribute.Width;
                this.InkDrawingAttribute.Width = item.DrawWidth;
                double currentWidthRatio = WidthRatio;
                WidthRatio = item.WidthRatio;
                try
                {
                    // Errors from the replay are logged; the local pen is restored either way.
                    OnRemoteCommand(item);
                }
                catch (Exception ex)
                {
                    LogHelper.Exception(ex);
                }
                finally
                {
                    this.InkDrawingAttribute.Color = currentColor0;
                    this.InkDrawingAttribute.Width = drawWidth;
                    WidthRatio = currentWidthRatio;
                }
            });
        }

        private void OnRemoteCommand(PointItem item)
        {
            // Handlers are tried in order; the first that reports handled ends the chain, and an
            // item nobody claims is dropped silently.
            bool isEventHandle = OnRemoteErase(item);

            if (isEventHandle)
            {
                return;
            }
            isEventHandle = OnRemoteBaseAction(item);
            if (isEventHandle)
            {
                return;
            }
            isEventHandle = OnRemoteFigureAction(item);
            if (isEventHandle)
            {
                return;
            }

            if (null != PageHelper)
            {
                isEventHandle = PageHelper.OnRemotePage(item);
                if (isEventHandle)
                {
                    return;
                }
            }

            // Extends items are accepted and nothing else happens.
            isEventHandle = OnExtends(item);
            if (isEventHandle)
            {
                return;
            }
        }

        private bool OnExtends(PointItem item)
        {
            if (item.CmdAction != PointItem.CommandAction.Extends)
            {
                return false;
            }

            return true;
        }

        private bool OnRemoteErase(PointItem item)
        {
            if (item.CmdAction != PointItem.CommandAction.EraseEx)
            {
                return false;
            }
            // EraseEx is claimed even when it carries nothing to erase.
            if (null == item.EraseInfo)
            {
                return true;
            }
            if (!IsNeedErase(item.EraseInfo.TouchPoints, item.EraseInfo.Points))
            {
                return true;
            }
            eraseByPointFunc(item.EraseInfo.TouchPoints, item.EraseInfo.Points,
                item.EraseInfo.EraserWidth, item.EraseInfo.EraserHeight);

            return true;
        }

        private bool OnRemoteBaseAction(PointItem item)
        {
            // The sender's device id is offset by the value RemoteDeviceIDs gives for its MAC; the
            // sum keys this contact in all per-device dictionaries.
            int remoteDeviceId = RemoteDeviceIDs.GetRemoteDeviceId(item.Mac);
            remoteDeviceId += item.DeviceId;

            //强制替换，传入消息的模式为转入
            var oldMethod = currSettingMode;
            // The sender's setting mode governs the replay and is restored in finally.
            currSettingMode = item.SettingMode;
            try
            {
                return OnRemoteBaseActionImpl(item, remoteDeviceId);
            }
            finally
            {
                currSettingMode = oldMethod;
            }
        }


        private bool OnRemoteBaseActionImpl(PointItem item, int deviceId)
        {
            long curr_timestamp = Common.DateTimeUtil.CurMillSecondsNotSince1970;
            switch (item.CmdAction)
            {
                case PointItem.CommandAction.Down:
                    item.DeviceId = deviceId;
                    // Remote contacts are tracked in the same time dictionaries the idle timer
                    // reads.
                    LastMoveTimeDevDict.AddIfNotExist(item.DeviceId, curr_timestamp);
                    DownTimeDevDict.AddIfNotExist(item.DeviceId, curr_timestamp);
                    touchDownPoint(item);
                    return true;
                case PointItem.CommandAction.Move:
                    item.DeviceId = deviceId;
                    LastMoveTimeDevDict.AddIfNotExist(item.DeviceId, curr_timestamp);
                    touchMovePoint_Remote(item);
                    return true;
                case PointItem.CommandAction.Up:
                    item.DeviceId = deviceId;
                    LastMoveTimeDevDict.RemoveIfExist(deviceId);
                    DownTimeDevDict.RemoveIfExist(deviceId);
                    touchUpPoint(item);
                    OnRemoteRedoUndo();
                    return true;
                // With EraseEx in use erasing arrives as EraseEx items, so an old-style Erase is
                // ignored.
                case PointItem.CommandAction.Erase:
                    if (IsUsingEraseEx)
                    {
                        return true;
                    }
                    item.DeviceId = deviceId;
                    //兼容老的逻辑
                    if (item.Tpoint != null)
                    {
                        // Old-style erase with touch data is replayed as a down, letting
                        // touchDownPoint decide between eraser and pen from the contact.
                        item.CmdAction = PointItem.CommandAction.Down;
                    }
                    touchDownPoint(item);
                    return true;
                case PointItem.CommandAction.Area:
                    // The area replay is followed by an undo snapshot when remote undo is on.
                    OnArea(item.Area);
                    OnRemoteRedoUndo();
                    return true;
                case PointItem.CommandAction.ClearScreen:
                    UIUtil.OnDispatcher(() =>
                    {
                        clearAllContentImpl();
                    });
                    OnRemoteRedoUndo();
                    return true;
            }
            return false;
        }
        #region 远程操作添加的函数
        /// <summary>
        /// Every outgoing item passes here; without an action nothing is sent.
        /// </summary>
        private void OnDrawHandle(PointItem item)
        {
            if (null != drawAction)
            {
                drawAction(item);
            }
        }
        #endregion
        #region IDrawHandle 成员
        /// <summary>
        /// 开始书写
        /// </summary>
        public void Start()
        {
        }
        /// <summary>
        /// 结束书写
        /// </summary>
        public void Stop()
        {
        }
        #endregion

        /// <summary>
        /// Counts only the store selected by OptimizeErase.
        /// </summary>
        private int EraseDeviceCount
        {
            get
            {
                if (OptimizeErase)
                {
                    return currEraserDevDictCopyEx.Count;
                }
                return currEraserDevDictCopy.Count;
            }
        }
        private void AddEraseDevice(EraseTouchClass eraseTouch)
        {
            if (OptimizeErase)
            {
                currEraserDevDictCopyEx.Add(eraseTouch);
                return;
            }
            currEraserDevDictCopy.Add(eraseTouch);
        }
        /// <summary>
        /// Runs the callback for each eraser of the selected store, with the same item.
        /// </summary>
        private void ForEachEraseDevice(PointItem item, Action<PointItem, EraseTouchClass> callback)
        {
            if (OptimizeErase)
            {
                currEraserDevDictCopyEx.Foreach(etc =>
                    {
                        callback(item, etc);
                    });
                return;
            }
            foreach (EraseTouchClass etc in currEraserDevDictCopy)
            {
                callback(item, etc);
            }
        }

        private bool isContainEraser(PointItem item)
        {
            if (OptimizeErase)
            {
                // One eraser per device: an eraser matches the item when its current owner id
                // equals the item's device id.
                return currEraserDevDictCopyEx.Exist(etc => etc.LastDeviceId == item.DeviceId);
            }
            foreach (EraseTouchClass etc in currEraserDevDictCopy)
            {
                if (etc.LastDeviceId == item.DeviceId)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnCreateAndAddHiTouchPointEx(PointItem item)
        {
            // Only moves are tagged, and only while an eraser exists.
            if (item.CmdAction == PointItem.CommandAction.Move)
            {
                if (currEraserDevDictCopyEx.Count == 0)
                {
                    return;
                }
                if (currEraserDevDictCopyEx.Count > 0 && item.Tpoint != null)
                {
                    // The tag carries the first eraser's image size.
                    currEraserDevDictCopyEx.OnList((list) =>
                    {
                        item.IsEraser = true;
                        item.EraserImageWidth = list[0].EraseImage.Width;
                        item.EraserImageHeight = list[0].EraseImage.Height;
                    });
                }
            }
        }

        private void OnCreateAndAddHiTouchPoint(PointItem item)
        {
            if (item.CmdAction == PointItem.CommandAction.Move)
            {
                if (currEraserDevDictCopy.Count == 0)
                {
                    return;
                }
                // The tag is set on the UI thread, where the list is checked again because it may
                // have changed meanwhile.
                UIUtil.OnDispatcher(() =>
                {
                    if (currEraserDevDictCopy.Count > 0 && item.Tpoint != null)
                    {
                        item.IsEraser = true;
                        item.EraserImageWidth = currEraserDevDictCopy[0].EraseImage.Width;
                        item.EraserImageHeight = currEraserDevDictCopy[0].EraseImage.Height;
                    }
                });
            }
        }
        //后台线程运行
        private void eraserPoint(object obj)
        {
            // Runs forever on the background thread, one pass every 5 ms.
            while (true)
            {
                eraserPointImpl();
                System.Threading.Thread.Sleep(5);
            }
        }
        private void eraserPointImpl()
        {
            // Each pass works on the store OptimizeErase selects.
            if (OptimizeErase)
            {
                eraserPointImplEx();
                return;
            }
            eraserPointImplBeforeOptimizeErase();
        }

        //传递触摸像素点
        private void eraserPointImplEx()
        {

            UIUtil.OnDispatcher(this, () =>
            {
                // First every inactive eraser has its image taken off the canvas, and the callback
                // reports true for it.
                currEraserDevDictCopyEx.Foreach((etc) =>
                {
                    if (!etc.isActive)
                    {
                        Children.RemoveIfExist(etc.EraseImage);
                        return true;
                    }
                    return false;
                });
            });
            //当橡皮擦列表为空的时候直接退出使能绘制橡皮擦的操作
            if (EraseDeviceCount < 1)
            {
                // No erasers: no erase pass.
                return;
            }
            UIUtil.OnDispatcher(() =>
            {
                eraserPointImplByDispatcherEx();
            });
        }
        private void eraserPointImplByDispatcherEx()
        {
            currEraserDevDictCopyEx.Foreach((etc) =>
            {
                // Per eraser: refresh its timing, then take the pending touch and plain points
                // into local copies and clear the originals, so points that arrive while erasing
                // wait for the next pass.
                etc.CountTimeFunc();
                if (!IsNeedErase(etc.TpList, etc.PList))
                {
                    return;
                }
                //transfer 
                var tpList = new List<HiTouchPoint>(etc.TpList);
                var pList = new List<Point>(etc.PList);
                etc.TpList.Clear();
                etc.PList.Clear();
                // Checked again on the copies before erasing.
                if (!IsNeedErase(tpList, pList))
                {
                    return;
                }
                OnErasePointsByDispatcher(tpList, pList, etc);
            });
        }

        //消除点消息
        private void eraserPointImplBeforeOptimizeErase()
        {
            UIUtil.OnDispatcher(this, () =>
            {
                //移除已失效的橡皮擦
                for (int i = currEraserDevDictCopy.Count - 1; i >= 0; i--)
                {
                    // Runs backwards so removing an eraser does not skip the one after it.
                    EraseTouchClass etc = currEraserDevDictCopy[i];
                    if (!etc.isActive)
                    {
                        Children.Remove(etc.EraseImage);
                        currEraserDevDictCopy.Remove(etc);
                    }
                }
            });
            //当橡皮擦列表为空的时候直接退出使能绘制橡皮擦的操作
            if (currEraserDevDictCopy.Count < 1)
            {
                return;
            }
            UIUtil.OnDispatcher(() =>
            {
                try
                {
                    eraserPointImplByDispatcher();
                }
                catch (Exception ex)
                {
                    LogHelper.Exception(ex);
                }
            });
        }
        private void eraserPointImplByDispatcher()
        {
            if (currEraserDevDictCopy.Count < 1)
            {
                return;
            }
            for (int i = 0; i < currEraserDevDictCopy.Count; i++)
            {
                EraseTouchClass etc = currEraserDevDictCopy[i];
                etc.CountTimeFunc();
                // In ERASE mode a held mouse button keeps every eraser active.
                if (currSettingMode == CurrentSettingMode.ERASE && MouseDownInCanvas)
                {
                    etc.isActive = true;
                }
                if (!IsNeedErase(etc.TpList, etc.PList))
                {
                    continue;
                }
                //transfer 
                List<HiTouchPoint> tpList = new List<HiTouchPoint>(etc.TpList);
                List<System.Windows.Point> pList = new List<System.Windows.Point>(etc.PList);
                etc.TpList.Clear();
                etc.PList.Clear();
                if (!IsNeedErase(tpList, pList))
                {
                    continue;
                }
                OnErasePointsByDispatcher(tpList, pList, etc);
            }
        }

        private void OnErasePointsByDispatcher(List<HiTouchPoint> tpList, List<Point> pList, EraseTouchClass etc)
        {
            // With EraseEx the same points, size and device go out as one EraseEx item before the
            // local erase.
            if (IsUsingEraseEx)
            {
                SendEraseToRemote(tpList, pList, etc.eraserWidth, etc.eraserHeight, etc.LastDeviceId);
            }
            eraseByPointFunc(tpList, pList, etc.eraserWidth, etc.eraserHeight);
        }

        private bool IsNeedErase(List<HiTouchPoint> tpList, List<Point> pList)
        {
            // True when either list holds at least one point.
            return (tpList != null && tpList.Count > 0) || (pList != null && pList.Count > 0);
        }

        private void SendEraseToRemote(List<HiTouchPoint> tpList, List<Point> pList, double width, double height, int deviceId)
        {
            // Carries the raw point lists and eraser size so the receiver can run the same erase.
            var item = CreateRemotePointItem(PointItem.CommandAction.EraseEx);
            item.EraseInfo = new EraseItem();
            item.EraseInfo.EraserHeight = height;
            item.EraseInfo.EraserWidth = width;
            item.EraseInfo.TouchPoints = tpList;
            item.EraseInfo.Points = pList;
            item.DeviceId = deviceId;
            OnDrawHandle(item);
        }

        //设置橡皮擦长宽
        public void SetEraserActiveSize(Size size)
        {
            // Affects only later eraser-size checks on touch down.
            EraserActiveSize = size;
        }

        /// <summary>
        /// 根据框体清除
        /// </summary>
        private void EraseByRect(StrokeCollection selectSc, Point[] pointListTemp)
        {
            // Errors are logged and the erase is abandoned.
            try
            {
                EraseByRectImpl(selectSc, pointListTemp);
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
            }
        }

        private struct ReplacStruct
        {
            /// <summary>
            /// Original stroke and the pieces that replace it; an empty collection means it is
            /// removed entirely.
            /// </summary>
            public Stroke stroke;
            public StrokeCollection sc;

            public ReplacStruct(Stroke stroke, StrokeCollection sc)
            {
                this.stroke = stroke;
                this.sc = sc;
            }
        }

        /// <summary>
        /// 生成替换的信息
        /// </summary>
        /// <param name="pathGrid">画布</param>
        /// <param name="selPathStroke">框选笔迹</param>
        /// <param name="pointListTemp"></param>
        private static List<ReplacStruct> GetReplaceList(PathGrid pathGrid,
            SelectPathStroke selPathStroke, System.Windows.Point[] pointListTemp)
        {
            // Every MyStroke on the page except the select stroke gets an entry holding its lasso
            // erase result, whatever that result is.
            List<ReplacStruct> replacList = new List<ReplacStruct>();
            //获得除笔画以外全局命中笔画
            StrokeCollection strokeList = new StrokeCollection();
            foreach (Stroke item in pathGrid.strokes)
            {
                var stroke = item;
                if (!(stroke is MyStroke))
                {
                    continue;
                }
                strokeList.Add(stroke);
            }

            int sl = strokeList.Count;
            for (int i = 0; i < sl; i++)
            {
                //不进行图框笔迹的获取
                var stroke = strokeList[i];
                if (stroke == selPathStroke)
                {
                    continue;
                }

                // Given only points, Stroke.GetEraseResult treats them as a lasso and returns the
                // parts of the stroke outside it; an empty result means the stroke lay wholly
                // inside.
                StrokeCollection strokes = stroke.GetEraseResult(pointListTemp);
                //原笔画被分成了2+个笔画,或原笔画被完全消除的情况下，需要替换
                if (strokes.Count > 1 || strokes.Count == 0)
                {
                    ReplacStruct replac = new ReplacStruct(stroke as MyStroke, strokes);
                    replacList.Add(replac);
                }
                //原笔画未被完全消除
                else
                {
                    ReplacStruct replac = new ReplacStruct(stroke as MyStroke, strokes);
                    replacList.Add(replac);
                }
            }
            return replacList;
        }

        private void ReplaceMainCanvasByList(PathGrid pathGrid, List<ReplacStruct> replacList)
        {
            foreach (ReplacStruct replac in replacList)
            {
                //面对点的时候，有特殊要求
                StrokeCollection sc = replac.sc.Clone();
                // The pieces are cloned and the original collection emptied before conversion.
                replac.sc.Clear();

                MyStroke stroke = (MyStroke)replac.stroke;
                // Pieces become MyStrokes carrying their share of the contact sizes.
                var sc1 = replacePathsSelected(sc, stroke);
                // The old stroke is taken off only when its name is in paths.
                if (pathGrid.paths.ContainsKey(stroke.strokeNum)) //有些Stroke的Num是为null，有的是系统自己添的，没有添加到path对应的list里
                {
                    pathGrid.Children.Remove(pathGrid.paths[stroke.strokeNum]);
                    pathGrid.paths.Remove(stroke.strokeNum);
                    pathGrid.strokes.Remove(stroke);
                    LogHelper.Info("line 3201，圈选清除原笔迹");
                }
                // Each piece is drawn as a new Path with a new name.
                foreach (MyStroke itemS in sc1)
                {
                    drawPath(itemS);
                }
            }
        }

        //替换主界面
        private void ReplaceMainCanvas(PathGrid pathGrid, SelectPathStroke selPathStroke, Point[] pointListTemp)
        {
            List<ReplacStruct> replacList = GetReplaceList(pathGrid, selPathStroke, pointListTemp);

            //是否存在需要替换笔迹 
            if (replacList.Count <= 0)
            {
                replacList = null;
                return;
            }
            ReplaceMainCanvasByList(currPathGrid, replacList);
            replacList.Clear();
            replacList = null;
        }

        private void ReplaceMainCanvasOfExcel(List<ExcelGrid> excelGridList, Point[] pointListTemp)
        {
            //替换掉表格中的笔迹
            for (int j = 0; j < excelGridList.Count; j++)
            {
                ExcelGrid excel_grid = excelGridList[j];
                // Per table: only strokes changed by the lasso are collected.
                List<ReplacStruct> replacList = new List<ReplacStruct>();
                foreach (Stroke item in excel_grid.strokes)
                {
                    var stroke = item;
                    if (!(stroke is MyStroke))
                    {
                        continue;
                    }
                    StrokeCollection sc1 = new StrokeCollection();
                    sc1.Add(excel_grid.strokes.HitTest(pointListTemp,
                                   new RectangleStylusShape(2.0, 2.0)));//框选
                    StrokeCollection sc2 = excel_grid.strokes.HitTest(pointListTemp, 80);///这里是直接拿线段和路径组成的多边形交集得到的消除结果
                    StrokeCollection strokes = stroke.GetEraseResult(pointListTemp);///消除结果
                    //撕破操作也在这里解决
                    if (strokes.Count > 1 || strokes.Count == 0)
                    {
                        ReplacStruct replac = new ReplacStruct(stroke as MyStroke, strokes);
                        replacList.Add(replac);
                    }
                    else if (strokes.Count == 1)
                    {
                        //点不替换
                        if (strokes[0].StylusPoints.Count < stroke.StylusPoints.Count)
                        {
                            // A single piece replaces the stroke only when it lost points.
                            // Example: 40 points before and 25 after is replaced; 40 and 40 is
                            // left alone.
                            ReplacStruct replac = new ReplacStruct(stroke as MyStroke, strokes);
                            replacList.Add(replac);
                        }
                        continue;
                    }
                    continue;
                }

                // Tables with nothing to replace are skipped.
                if (replacList.Count <= 0)
                {
                    replacList = null;
                    continue;
                }
                ReplaceMainCanvasOfExcelGrid(excel_grid, replacList);

                replacList = null;
            }
        }

        private void ReplaceMainCanvasOfExcelGrid(ExcelGrid excelGrid, List<ReplacStruct> excelGridreplacList)
        {
            foreach (ReplacStruct replac in excelGridreplacList)
            {
                //面对点的时候，有特殊要求
                StrokeCollection sc = replac.sc.Clone();
                replac.sc.Clear();
                MyStroke stroke = (MyStroke)replac.stroke;
                var sc1 = replacePathsSelected(sc, stroke);
                if (excelGrid.paths.ContainsKey(stroke.strokeNum)) //有些Stroke的Num是为null，有的是系统自己添的，没有添加到path对应的list里
                {
                    excelGrid.Children.Remove(excelGrid.paths[stroke.strokeNum]);
                    excelGrid.paths.Remove(stroke.strokeNum);
                    excelGrid.strokes.Remove(replac.stroke);
                }
                foreach (MyStroke itemS in sc1)
                {
                    // Pieces go back into the table cell the original stroke belonged to.
                    excelGrid.drawPath(itemS, penStat, itemS.RowIndex, itemS.ColIndex);
                }
            }
        }

        /// <summary>
        /// 根据框体清除
        /// </summary>
        private void EraseByRectImpl(StrokeCollection selectSc, Point[] pointListTemp)
        {
            // Page strokes are replaced only when something was selected; table strokes are always
            // checked.
            if (selectSc.Count > 0)
            {
                //替换掉主画布中的笔迹
                ReplaceMainCanvas(currPathGrid, SelectPathStroke, pointListTemp);
            }
            // SELECT_DELETE raises selectUp.
            if (currOperMode == CurrentOperationMode.SELECT_DELETE)
            {
                //发送消息
                selectUp();
            }
            List<ExcelGrid> excelGridList = currPathGrid.excel_grids;
            ReplaceMainCanvasOfExcel(excelGridList, pointListTemp);

            // One undo snapshot after both page and tables changed.
            OnRedoUndo();
        }

        #region 橡皮擦绘制函数

        /// <summary>
        /// Places the eraser image at the eraser's position, the contact position for touch or the
        /// plain point for mouse, and records its size as the erase size. The first call creates a
        /// 50 by 73.3 image after removing any older eraser images.
        /// </summary>
        private void SetEraser(EraseTouchClass etc)
        {
            Size size = new Size();
            Point location = new Point();
            //像素
            if (etc.LastPoint != null)
            {
                location = etc.LastPoint.Position;
                size = etc.LastPoint.Size;//像素点,下边去除倍数
            }
            //非像素
            else
            {
                location = etc.lastPoint;//像素点
            }

            if (etc.EraseImage != null)
            {
                EraseImg eraseImg = (EraseImg)etc.EraseImage;
                SetEraseImageMargin(eraseImg, location);
                double eraseHeight = etc.EraseImage.Height;
                double eraseWidth = etc.EraseImage.Width;
                // Overlay strokes are cleared whenever an eraser moves.
                tempInkC.Strokes.Clear();
                // The image size becomes the rectangle eraseByPointFunc erases with.
                etc.eraserWidth = eraseWidth;
                etc.eraserHeight = eraseHeight;
            }
            else
            {
                EraseImg eraseImg = new EraseImg();
                eraseImg.Width = 50;
                eraseImg.Height = 73.3;
                eraseImg.Tag = MOUSE_ID;
                eraseImg.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                eraseImg.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                SetEraseImageMargin(eraseImg, location);
                etc.EraseImage = eraseImg;
                tempInkC.Strokes.Clear();
                // Older eraser images are removed before the new one is added.
                SetEraserClear();
                Children.Add(etc.EraseImage);
                etc.eraserWidth = eraseImg.Width;
                etc.eraserHeight = eraseImg.Height;
            }
        }

        public void SetEraserClear()
        {
            for (int iCount = 0; iCount < this.Children.Count; iCount++)
            {
                if (this.Children[iCount] is EraseImg)
                {
                    this.Children.RemoveAt(iCount);
                }
            }
        }
        private static void SetEraseImageMargin(EraseImg eraseImg, Point location)
        {
            // Centres the image on the point. Example: 50 by 73.3 at (200,300) gives margin (175,
            // 263.35).
            eraseImg.Margin = new Thickness(location.X - eraseImg.Width / 2, location.Y - eraseImg.Height / 2, 0, 0);
        }
        /// <summary>
        /// Picks an image width by how far the measured width exceeds the active width. Example
        /// with active width 50: 65 gives 50, 75 gives 60, 120 gives 80 and 250 gives 120.
        /// </summary>
        private static double GetEraseImageWidth(double sizeWidthByRatio, double eraserActiveSizeWidth)
        {
            if (sizeWidthByRatio < eraserActiveSizeWidth + 20)
            {
                return 50;
            }
            else if (sizeWidthByRatio < eraserActiveSizeWidth + 30)
            {
                return 60;
            }
            else if (sizeWidthByRatio < eraserActiveSizeWidth + 50)
            {
                return 70;
            }
            else if (sizeWidthByRatio < eraserActiveSizeWidth + 90)
            {
                return 80;
            }
            else if (sizeWidthByRatio < eraserActiveSizeWidth + 100)
            {
                return 90;
            }
            else if (sizeWidthByRatio < eraserActiveSizeWidth + 140)
            {
                return 100;
            }
            else if (sizeWidthByRatio < eraserActiveSizeWidth + 180)
            {
                return 110;
            }
            return 120;
        }
        /// <summary>
        /// Same buckets as GetEraseImageWidth, but returns the height for that width at the default
        /// height-to-width ratio; the first bucket uses the active width itself. Example with
        /// active width 50: 50 × 195/133 ≈ 73.3; the 80 bucket gives about 117.3.
        /// </summary>
        private double GetEraseImageHeight(double sizeHeightByDefault, double eraserActiveSizeWidth)
        {
            if (sizeHeightByDefault < eraserActiveSizeWidth + 20)
            {
                return GetEraseRatioOfHeightWidth((int)eraserActiveSizeWidth);
            }
            else if (sizeHeightByDefault < eraserActiveSizeWidth + 30)
            {
                return GetEraseRatioOfHeightWidth(60);
            }
            else if (sizeHeightByDefault < eraserActiveSizeWidth + 50)
            {
                return GetEraseRatioOfHeightWidth(70);
            }
            else if (sizeHeightByDefault < eraserActiveSizeWidth + 90)
            {
                return GetEraseRatioOfHeightWidth(80);
            }
            else if (sizeHeightByDefault < eraserActiveSizeWidth + 100)
            {
                return GetEraseRatioOfHeightWidth(90);
            }
            else if (sizeHeightByDefault < eraserActiveSizeWidth + 140)
            {
                return GetEraseRatioOfHeightWidth(100);
            }
            else if (sizeHeightByDefault < eraserActiveSizeWidth + 180)
            {
                return GetEraseRatioOfHeightWidth(110);
            }
            return GetEraseRatioOfHeightWidth(120);
        }


        private double GetEraseRatioOfHeightWidth(int multiple)
        {
            // Results are cached per width in a static dictionary shared by all canvases.
            if (eraserRatiosOfHeightWidth.ContainsKey(multiple))
            {
                return eraserRatiosOfHeightWidth[multiple];
            }
            double height = multiple * DefaultEraserRatioOfHeightWidth;
            eraserRatiosOfHeightWidth[multiple] = height;
            return height;
        }
        #endregion

        /// <summary>
        /// 橡皮默认宽高比
        /// </summary>
        private static double DefaultEraserRatio_WidthHeight
        {
            get
            {
                if (defaultEraserRatioOfWidthHeight <= 0)
                {
                    // Computed once on first use: 133/195 ≈ 0.682.
                    defaultEraserRatioOfWidthHeight = DEFAULT_ERASER_SIZE.Width / DEFAULT_ERASER_SIZE.Height;
                }
                return defaultEraserRatioOfWidthHeight;
            }
        }
        private static double DefaultEraserRatioOfHeightWidth
        {
            get
            {
                if (defaultEraserRatioOfHeightWidth <= 0)
                {
                    // Computed once on first use: 195/133 ≈ 1.466.
                    defaultEraserRatioOfHeightWidth = DEFAULT_ERASER_SIZE.Height / DEFAULT_ERASER_SIZE.Width;
                }
                return defaultEraserRatioOfHeightWidth;
            }
        }
        private static double defaultEraserRatioOfHeightWidth = 0;
        private static double defaultEraserRatioOfWidthHeight = 0;
        private static readonly IDictionary<int, double> eraserRatiosOfHeightWidth = new Dictionary<int, double>();

        private static List<Point> CreateErasePointList(List<HiTouchPoint> tpList, List<Point> pList)
        {
            // Merges contact positions and then plain points, skipping exact duplicates; Contains
            // makes the merge quadratic in the number of points.
            List<Point> temp = new List<Point>();
            int itemCount;
            if (null != tpList && tpList.Count > 0)
            {
                itemCount = tpList.Count;
                for (int i = 0; i < itemCount; i++)
                {
                    if (!temp.Contains(tpList[i].Position))
                    {
                        temp.Add(tpList[i].Position);
                    }
                }
            }
            if (null != pList && pList.Count > 0)
            {
                itemCount = pList.Count;
                for (int i = 0; i < itemCount; i++)
                {
                    if (!temp.Contains(pList[i]))
                    {
                        temp.Add(pList[i]);
                    }
                }
            }
            return temp;
        }

        private bool eraseByPointFunc(List<HiTouchPoint> tpList, List<Point> pList, double width, double height)
        {
            List<Point> pointArry = CreateErasePointList(tpList, pList);
            // Nothing to erase returns false.
            if (null == pointArry || pointArry.Count < 1)
            {
                return false;
            }
            eraseByPointFunc(pointArry, width, height);
            return true;
        }
        private void eraseByPointFunc(List<Point> pointArry, double width, double height)
        {

            //获取落在橡皮内的path

            //若是笔画为图形笔画，则只实现完整消除
            currPathGrid.RemoveDuplication();
            // Pieces are computed after the page's duplicates are removed.
            List<ReplacStruct> replacList = GetMainGridReplcaeList(currPathGrid.strokes, pointArry, width, height);
            if (replacList.Count > 0)
            {
                foreach (ReplacStruct replac in replacList)
                {
                    // Handwritten strokes are replaced by their pieces, but only when the page
                    // reports removing the original.
                    if (replac.stroke is MyStroke)
                    {
                        StrokeCollection sc1 = replacePathsSelected(replac.sc, (MyStroke)replac.stroke);
                        if (currPathGrid.Remove(replac.stroke))
                        {
                            foreach (MyStroke stroke in sc1)
                            {
                                drawPath(stroke);
                            }
                        }
                    }
                    // Figures are erased whole; their pieces are discarded.
                    if (replac.stroke is FigureStroke)
                    {
                        currPathGrid.Remove(replac.stroke);
                    }
                }
            }
            List<ExcelGrid> excelGridList = currPathGrid.excel_grids;
            //替换掉表格中的笔迹
            List<ReplacStruct> excelGridreplacList = new List<ReplacStruct>();
            for (int j = 0; j < excelGridList.Count; j++)
            {
                ExcelGrid excel_grid = excelGridList[j];
                excelGridreplacList.Clear();
                foreach (var item in excel_grid.strokes)
                {
                    // Sizes under 10 are raised to 70 by 120; the parameters themselves change, so
                    // the larger size holds for the rest of the call.
                    if (width < 10 || height < 10)//这个属于直线的情况，宽度太小了不容易分别
                    {
                        width = 70;//消掉
                        height = 120;
                    }
                    // Points plus a shape erase along the path with a rectangle of the eraser
                    // size.
                    StrokeCollection strokes = item.GetEraseResult(pointArry, new RectangleStylusShape(width, height));

                    //原笔画被分成了2+个笔画,或原笔画被完全消除的情况下，需要替换
                    if (strokes.Count > 1 || strokes.Count == 0)
                    {
                        ReplacStruct replac = new ReplacStruct(item, strokes);
                        excelGridreplacList.Add(replac);
                    }
                    //原笔画未被完全消除
                    else if (strokes.Count == 1)
                    {
                        // A single piece replaces the stroke only when it lost points.
                        if (strokes[0].StylusPoints.Count < item.StylusPoints.Count)
                        {
                            ReplacStruct replac = new ReplacStruct(item, strokes);
                            excelGridreplacList.Add(replac);
                        }
                        continue;
                    }
                    continue;
                }

                if (excelGridreplacList.Count > 0)
                {
                    foreach (ReplacStruct replac in excelGridreplacList)
                    {
                        //面对点的时候，有特殊要求
                        StrokeCollection sc = replac.sc.Clone();
                        replac.sc.Clear();
                        MyStroke stroke = (MyStroke)replac.stroke;
                        StrokeCollection sc1 = replacePathsSelected(sc, stroke);
                        if (excel_grid.paths.ContainsKey(stroke.strokeNum))
                        {
                            //有些Stroke的Num是为null，有的是系统自己添的，没有添加到path对应的list里
                            excel_grid.Children.Remove(excel_grid.paths[stroke.strokeNum]);
                            excel_grid.paths.Remove(stroke.strokeNum);
                            excel_grid.strokes.Remove(replac.stroke);//相应的对笔迹的进行消除
                        }
                        foreach (MyStroke itemS in sc1)
                        {
                            excel_grid.drawPath(itemS, penStat, itemS.RowIndex, itemS.ColIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取对笔迹进行临时替换的Stroke和需要替换的Stroke信息
        /// </summary>
        private List<ReplacStruct> GetMainGridReplcaeList(StrokeCollection mainGridStrokeList,
            System.Collections.Generic.List<Point> pointArry, double width, double height)
        {
            List<ReplacStruct> replacList = new List<ReplacStruct>();
            // Runs from the newest stroke down.
            for (int i = mainGridStrokeList.Count - 1; i >= 0; i--)
            {
                // Guard for a collection that shrank during the loop.
                if (i >= mainGridStrokeList.Count)
                {
                    continue;
                }
                Stroke stroke = mainGridStrokeList[i];
                // Same floor as for tables: a side under 10 becomes 70 by 120.
                if (width < 10 || height < 10)//这个属于直线的情况，宽度太小了不容易分别
                {
                    width = 70;//消掉
                    height = 120;
                }
                StrokeCollection strokes = stroke.GetEraseResult(pointArry, new RectangleStylusShape(width, height));//获取消除结果
                if (strokes.Count < 0)
                {
                    continue;
                }
                //点
                if (strokes.Count == 1)
                {
                    // A single piece with more points than the original is left alone.
                    if (strokes[0].StylusPoints.Count > stroke.StylusPoints.Count)
                    {
                        continue;
                    }
                    //计算strokes和sc的差异,消除的时候生成的坐标点有如初始坐标点，因此判断的时候要过详细的判断
                    if (strokes[0].StylusPoints.Count == stroke.StylusPoints.Count &&
                        strokes[0].StylusPoints[0] == stroke.StylusPoints[0] &&
                        strokes[0].StylusPoints[strokes[0].StylusPoints.Count - 1] == stroke.StylusPoints[stroke.StylusPoints.Count - 1])
                    {
                        // A single piece with the same count and the same first and last points
                        // counts as untouched, e.g. 30 points in and out with matching ends.
                        continue;
                    }
                }
                // Everything else, an empty result included, is replaced.
                ReplacStruct replac = new ReplacStruct(stroke, strokes);
                replacList.Add(replac);
            }

            return replacList;
        }

        /// <summary>
        /// 替换掉精度的实际mystroke
        /// </summary>
        private StrokeCollection replacePathsSelected(StrokeCollection sc, MyStroke rStroke)
        {
            // Pieces of touch strokes keep their slice of the original's contact sizes; mouse
            // strokes have none and their pieces are wrapped as they are.
            int countpoints = 0;
            if (rStroke.tpSizeList != null)
            {
                countpoints = rStroke.tpSizeList.Count;
            }

            StrokeCollection result = new StrokeCollection();
            if (countpoints > 0) // 说明触摸了
            {
                List<TouchPonitSize> orgList = rStroke.tpSizeList;
                for (int j = 0; j < sc.Count; j++)
                {
                    Stroke ss = sc[j];
                    // IsChildStroke gives the index in the original where the piece starts, or a
                    // negative value to skip it. Example: a piece of 8 points at index 12 takes
                    // sizes 12 to 19.
                    int sindex = rStroke.IsChildStroke(ss);
                    if (sindex < 0) // 是父路径 continue
                        continue;
                    try
                    {
                        // A slice past the end of the list throws; the catch logs it and that
                        // piece is dropped.
                        List<TouchPonitSize> oneList = new List<TouchPonitSize>(orgList.GetRange(sindex, ss.StylusPoints.Count));
                        MyStroke stroke = new MyStroke(ss.StylusPoints, oneList);
                        stroke.DrawingAttributes.Width = rStroke.DrawingAttributes.Width;
                        stroke.DrawingAttributes.Height = rStroke.DrawingAttributes.Height;
                        // Colour comes from the piece, width and height from the original, with an
                        // ellipse tip and pressure ignored.
                        stroke.DrawingAttributes.Color = sc[j].DrawingAttributes.Color;
                        stroke.DrawingAttributes.StylusTip = StylusTip.Ellipse;
                        stroke.DrawingAttributes.IgnorePressure = true;
                        stroke.RowIndex = rStroke.RowIndex;
                        stroke.ColIndex = rStroke.ColIndex;
                        stroke.isSoftWriteMode = rStroke.isSoftWriteMode;
                        result.Add(stroke);
                    }
                    catch (Exception el)
                    {
                        LogHelper.Exception(el);
                    }
                }
            }
            else //没有触摸是mouseDown
            {
                for (int i = 0; i < sc.Count; i++)
                {
                    MyStroke ss = new MyStroke(sc[i].StylusPoints);
                    // Mouse pieces share the piece's DrawingAttributes object.
                    ss.DrawingAttributes = sc[i].DrawingAttributes;
                    result.Add(ss);
                }
            }
            // The input collection is emptied as well.
            sc.Clear();
            return result;
        }

        #region 鼠标触摸事件
        private void GardeFenInkCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The mouse-down event goes out before the write check.
            mouseDownEvent?.Invoke();
            if (!IsWriteAble)
            {
                return;
            }
            // Select operation modes, left by a touch down that returned unhandled, receive the
            // promoted mouse press here and start a lasso.
            if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE)
            {
                if (currOperMode == CurrentOperationMode.SELECT_DELETE)
                {
                    selectDown();
                }
                select_down(OperMode.MOUSE, e.GetPosition(this).X, e.GetPosition(this).Y);
                return;
            }
            // Mouse writing must be switched on.
            if (!UsingMouseWrite)
            {
                return;
            }
            // Cursor hidden while writing; mouse up restores it.
            this.Cursor = Cursors.None;
            // With area select on, the setting mode alone can start a mouse lasso.
            if (UsingAreaSelect)
            {
                if (currSettingMode == CurrentSettingMode.SELECT || currSettingMode == CurrentSettingMode.SELECT_DELETE)
                {
                    if (currSettingMode == CurrentSettingMode.SELECT_DELETE)
                    {
                        selectDown();
                    }
                    select_down(OperMode.MOUSE, e.GetPosition(this).X, e.GetPosition(this).Y);
                    return;
                }
            }
            // Captured so moves and the up still arrive when the pointer leaves the canvas.
            this.CaptureMouse();
            MouseDownInCanvas = true;
            var item = CreateAndAddMousePoint(e, PointItem.CommandAction.Down);
            touchDownPoint(item);
        }

        public void GardeFenInkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsWriteAble)
            {
                return;
            }
            // The move handler goes by setting mode, not operation mode.
            if (currSettingMode == CurrentSettingMode.SELECT || currSettingMode == CurrentSettingMode.SELECT_DELETE)
            {
                // An image is being selected by click: no lasso is drawn.
                if (currSettingMode == CurrentSettingMode.SELECT && IsSingleClickSelectImg)
                {
                    return;
                }
                if (currSettingMode == CurrentSettingMode.SELECT)
                {
                    if (SelectPathStroke != null)
                    {
                        tempInkC.Strokes.RemoveIfExist(SelectPathStroke);
                        // Rectangle selection: rebuilt from the anchor to the pointer on every
                        // move.
                        SelectPathStroke = AreaSelectUtil.CreateSelectPathStroke(SelectPathDownPoint, e.GetPosition(this));
                        AreaSelectUtil.OnSelectPathStroke(SelectPathStroke, currSettingMode);
                        tempInkC.Strokes.Add(SelectPathStroke);
                    }
                }
                else if (currSettingMode == CurrentSettingMode.SELECT_DELETE)
                {
                    if (SelectPathStroke != null)
                    {
                        // SELECT_DELETE draws a freehand lasso by appending points.
                        SelectPathStroke.StylusPoints.Add(new StylusPoint(e.GetPosition(this).X, e.GetPosition(this).Y));
                    }
                }
                return;
            }
            if (!UsingMouseWrite)
            {
                return;
            }
            if (!MouseDownInCanvas)
            {
                return;
            }
            var item = CreateAndAddMousePoint(e, PointItem.CommandAction.Move);
            // Marked as an eraser move when erasing with an eraser present.
            if (currSettingMode == CurrentSettingMode.ERASE && EraseDeviceCount > 0)
            {
                item.IsEraser = true;
            }
            touchMovePoint(item);
        }

        private void GardeFenInkCanvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Raised before the write check, like the down event.
            mouseUpEvent?.Invoke();
            if (!IsWriteAble)
            {
                return;
            }
            // Select operation modes apply the lasso on the promoted mouse up.
            if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE)
            {
                select_up();
                return;
            }
            if (!UsingMouseWrite)
            {
                return;
            }
            this.Cursor = Cursors.Arrow;
            if (UsingAreaSelect)
            {
                if (currSettingMode == CurrentSettingMode.SELECT || currSettingMode == CurrentSettingMode.SELECT_DELETE)
                {
                    // In area select the lasso is applied, and SELECT_DELETE also raises selectUp.
                    select_up();
                    if (currSettingMode == CurrentSettingMode.SELECT_DELETE)
                    {
                        selectUp();
                    }
                    return;
                }
            }
            // Capture and the press flag are cleared before the up item, so later moves are
            // ignored.
            MouseDownInCanvas = false;
            this.ReleaseMouseCapture();
            var item = CreateAndAddMousePoint(e, PointItem.CommandAction.Up);
            touchUpPoint(item);
            // The overlay is emptied after every mouse stroke.
            clearTempInkC();
        }

        private void GardeFenInkCanvas_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            mouseDownEvent?.Invoke();
            // Any touch turns mouse writing off.
            UsingMouseWrite = false;
            SetCursorStatusAction();
            if (!IsWriteAble)
            {
                return;
            }
            // TouchFigure may claim the touch before anything else.
            if (TouchFigure(e))
            {
                return;
            }
            long timestamp = Common.DateTimeUtil.CurMillSecondsNotSince1970;
            // Timestamps are recorded even for touches that are then ignored.
            LastMoveTimeDevDict.RemoveAndAdd(e.TouchDevice.Id, timestamp);
            DownTimeDevDict.RemoveAndAdd(e.TouchDevice.Id, timestamp);
            // Only a touch that finds no other contact tracked goes further; every later touch
            // returns here while the first is down.
            if (lastZoomMoveDevDict.Count == 0)
            {
                currOperMode = CurrentOperationMode.UNINITIALIZED;
            }
            else
            {
                return;
            }
            HiTouchPoint touchPoint = new HiTouchPoint(e, sender as IInputElement);
            lock (lastZoomMoveDevDict)
            {
                lastZoomMoveDevDict.RemoveAndAdd(e.TouchDevice.Id, touchPoint);
            }
            //根据设置模式确定操作模式
            if (currOperMode == CurrentOperationMode.UNINITIALIZED)
            {
                // WRITE_ERASE and ERASE give a writing mode chosen by SingleWriteModeFlag; SELECT
                // and SELECT_DELETE map to themselves; other setting modes leave it UNINITIALIZED,
                // which then writes as a pen.
                if (currSettingMode == CurrentSettingMode.WRITE_ERASE || currSettingMode == CurrentSettingMode.ERASE)
                {
                    if (!SingleWriteModeFlag)
                    {
                        currOperMode = CurrentOperationMode.MULTI_WRITE_ERASE;
                    }
                    else
                    {
                        currOperMode = CurrentOperationMode.SINGLE_WRITE_ERASE;
                    }
                }
                else if (currSettingMode == CurrentSettingMode.SELECT)
                {
                    currOperMode = CurrentOperationMode.SELECT;
                }
                else if (currSettingMode == CurrentSettingMode.SELECT_DELETE)
                {
                    currOperMode = CurrentOperationMode.SELECT_DELETE;
                }
            }
            if (currOperMode == CurrentOperationMode.SINGLE_WRITE_ERASE && lastZoomMoveDevDict.Count > 1)
            {
                return;
            }
            if (currOperMode == CurrentOperationMode.MULTI_WRITE_ERASE && currEraserDevDictCopy.Count > 0)
            {
                return;
            }
            // Select modes leave the touch unhandled so WPF promotes it to a mouse down, which
            // starts the lasso.
            if (currOperMode == CurrentOperationMode.SELECT)
            {
                return;
            }
            if (currOperMode == CurrentOperationMode.SELECT_DELETE)
            {
                return;
            }
            var item = CreateAndAddHiTouchPoint(e, PointItem.CommandAction.Down);
            touchDownPoint(item);
            // Captured and handled, so no promoted mouse events follow.
            this.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        public void GardeFenInkCanvas_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (!IsWriteAble)
            {
                return;
            }
            long timestamp = Common.DateTimeUtil.CurMillSecondsNotSince1970;
            // Move time refreshed for the idle timer.
            if (LastMoveTimeDevDict.ContainsKey(e.TouchDevice.Id))
            {
                LastMoveTimeDevDict[e.TouchDevice.Id] = timestamp;
            }
            else
            {
                LastMoveTimeDevDict.Add(e.TouchDevice.Id, timestamp);
            }
            // Untracked contacts are ignored.
            if (!lastZoomMoveDevDict.ContainsKey(e.TouchDevice.Id))
            {
                return;
            }
            if (currOperMode == CurrentOperationMode.MULTI_WRITE_ERASE || currOperMode == CurrentOperationMode.SINGLE_WRITE_ERASE)
            {
                var item = CreateAndAddHiTouchPoint(e, PointItem.CommandAction.Move);
                if (currSettingMode == CurrentSettingMode.ERASE && EraseDeviceCount > 0)
                {
                    item.IsEraser = true;
                }
                touchMovePoint(item);
            }
            // As the down, a lasso's move stays unhandled, so that it is promoted to a mouse move.
            if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE)
            {
                return;
            }
            // Handled so the move is not promoted.
            e.Handled = true;
        }

        private void GardeFenInkCanvas_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            mouseUpEvent?.Invoke();
            if (!IsWriteAble)
            {
                return;
            }
            // Timestamps are cleared before any check.
            int deviceId = e.TouchDevice.Id;
            LastMoveTimeDevDict.RemoveIfExist(deviceId);
            DownTimeDevDict.RemoveIfExist(deviceId);
            if (!lastZoomMoveDevDict.ContainsKey(e.TouchDevice.Id))
            {
                return;
            }
            // Select modes, or a non-first contact in single mode, are only forgotten.
            if (currOperMode == CurrentOperationMode.SELECT || currOperMode == CurrentOperationMode.SELECT_DELETE
                || (currOperMode == CurrentOperationMode.SINGLE_WRITE_ERASE && lastZoomMoveDevDict.First().Key != e.TouchDevice.Id))
            {
                lastZoomMoveDevDict.RemoveIfExist(deviceId);
                return;
            }
            scaleLabel.Visibility = System.Windows.Visibility.Collapsed;
            // Write and erase modes, or an eraser owned by the first contact, produce an up.
            if (currOperMode == CurrentOperationMode.MULTI_WRITE_ERASE || currOperMode == CurrentOperationMode.SINGLE_WRITE_ERASE
                || (currEraserDevDictCopy.Count > 0 && lastZoomMoveDevDict.First().Key == e.TouchDevice.Id))
            {
                var item = CreateAndAddHiTouchPoint(e, PointItem.CommandAction.Up);
                touchUpPoint(item);
            }
            else if (currOperMode == CurrentOperationMode.ZOOM_MOVE)
            {
                // ZOOM_MOVE: its touch image and all temporary state are cleared.
                if (touchPathDevDict.ContainsKey(e.TouchDevice.Id))
                {
                    this.Children.Remove(touchPathDevDict[e.TouchDevice.Id]);
                    touchPathDevDict.Remove(e.TouchDevice.Id);
                }
                resetAllTempInfo();
                scaleLabel.Visibility = System.Windows.Visibility.Collapsed;
            }
            currZoomMoveDevDict.RemoveIfExist(deviceId);
            lastZoomMoveDevDict.RemoveIfExist(deviceId);
            // Last contact lifted: zoom and move state and the operation mode go back to initial.
            if (lastZoomMoveDevDict.Count == 0)
            {
                resetMoveZoomParas();
            }
            this.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }
        #endregion

        #region 特殊图形
        /// <summary>
        /// Adds a named figure locally and, if it was added, selects it and announces it to other
        /// ends under the same name.
        /// </summary>
        public void AddSpecialFigure(string type)
        {
            string name = CreateFigureName();
            bool isAdded = AddSpecialFigureImpl(type, penStat, name);
            if (!isAdded)
            {
                return;
            }
            ActiveFigure();
            SendAddFigureToRemote(type, penStat, name);
        }

        private Path CreatePathForAddFigure(FigureStroke fs, double penw, string name)
        {
            // Tag holds the stroke so later moves can find it.
            return new Path
            {
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Data = fs.getGeometry(),
                StrokeThickness = penw,
                Stroke = CreateBrush(InkDrawingAttribute.Color),
                Tag = fs,
                Name = name,
            };
        }

        private bool RemoveFigure(string strokeName)
        {
            // Unknown names return false; otherwise the Path and name entry are removed through
            // UIUtil.OnDispatcher.
            if (!currPathGrid.paths.ContainsKey(strokeName))
            {
                return false;
            }
            UIUtil.OnDispatcher(() =>
            {
                currPathGrid.Children.Remove(currPathGrid.paths[strokeName]);
                currPathGrid.paths.Remove(strokeName);
            });
            return true;
        }

        private void SelectFigureStroke()
        {
            // A select stroke covering the whole screen.
            SelectPathStroke = AreaSelectUtil.CreateSelectPathStroke(0, 0, Common.GlobalConst.screenWidth, Common.GlobalConst.screenHeight);
            AreaSelectUtil.OnSelectPathStroke(SelectPathStroke, currOperMode);
        }

        private bool AddSpecialFigureImpl(string type, PENWIDTH penWidth, string name)
        {
            // Unknown types return false.
            FigureStroke fs = FigureUtil.GetStroke(type);
            if (null == fs)
            {
                return false;
            }
            double penw = GetPenWidth(penWidth);
            fs.DrawingAttributes.Color = InkDrawingAttribute.Color;
            fs.DrawingAttributes.Width = penw;
            Path path = CreatePathForAddFigure(fs, penw, name);
            UIUtil.OnDispatcher(this, () =>
            {
                // An existing entry under the same name is replaced.
                if (currPathGrid.paths.ContainsKey(path.Name))
                {
                    currPathGrid.paths.Remove(path.Name);
                }
                currPathGrid.paths.Add(path.Name, path);
                currPathGrid.Children.Add(path);
                fs.strokeNum = name;
                // num still goes up even though the name is not built from it.
                currPathGrid.num++;
                currPathGrid.strokes.Add(fs);
                OnRedoUndo();
            });
            return true;
        }

        private void ActiveFigure()
        {
            UIUtil.OnDispatcher(() =>
            {
                SelectFigureStroke();
                // Full-screen select limited to figures, which keeps only the figure last in the
                // hit results.
                select_up(true);
            });
        }

        private string CreateFigureName()
        {
            if (null == shortMac)
            {
                // Without a MAC a fixed string is used.
                if (string.IsNullOrWhiteSpace(MAC))
                {
                    shortMac = "0000000000";
                }
                else
                {
                    shortMac = MAC.Replace(":", "");
                }
            }
            string name = "";
            long seconds = GetSeconds();
            lock (nameIndex_mutex)
            {
                // "F_" + shortMac + time count plus index in hex, padded to at least 8 digits.
                // Example: 4660 + 5 = 4665 gives 00001239.
                name = string.Format("F_{0}{1:x8}", shortMac, seconds + nameIndex);
                nameIndex++;
                if (nameIndex >= MAX_OF_INDEX)
                {
                    nameIndex = 0;
                }
            }
            return name;
        }

        private static long GetSeconds()
        {
            long ticks = DateTime.Now.Ticks;
            DateTime start = new DateTime(2019, 1, 1, 0, 0, 0, 0);
            // Ticks since a fixed start instant divided by 1,000,000; a tick is 100 ns, so the
            // unit is a tenth of a second.
            return (ticks - start.Ticks) / 1000000;
        }

        private void SendRemoveFigureToRemote(FigureStroke storke)
        {
            if (null == drawAction)
            {
                return;
            }
            if (null == storke)
            {
                return;
            }
            // Removals during a remote replay are not sent back.
            if (AreaSelectUtil.IsRemote)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(storke.strokeNum))
            {
                return;
            }
            // During area select the area message covers the removal.
            if (AreaSelectUtil.IsAreaSelect)
            {
                return;
            }
            var item = CreateRemotePointItem(PointItem.CommandAction.Figure);
            item.FigureInfo = new FigureItem();
            item.FigureInfo.Operate = FigureItem.FigureOperate.Remove;
            item.FigureInfo.Name = storke.strokeNum;
            drawAction(item);
        }

        private void SendAddFigureToRemote(string type, PENWIDTH penWidth, string name)
        {
            if (null == drawAction)
            {
                return;
            }
            if (AreaSelectUtil.IsRemote)
            {
                return;
            }
            var item = CreateRemotePointItem(PointItem.CommandAction.Figure);
            item.FigureInfo = new FigureItem();
            item.FigureInfo.Operate = FigureItem.FigureOperate.Add;
            item.FigureInfo.Name = name;
            // Uses the static pen step and current colour, so the receiver draws the figure the
            // same way.
            item.FigureInfo.PenWidth = penStat;
            item.FigureInfo.Figure = FigureUtil.GetType(type);
            item.color = InkDrawingAttribute.Color;
            drawAction(item);
        }

        private void SendMoveFigureToRemote(Matrix matrix, FigureStroke figure, double m11, double m12)
        {
            if (null == drawAction)
            {
                return;
            }
            if (AreaSelectUtil.IsRemote)
            {
                return;
            }
            // During area select the move travels in the area message.
            if (UsingAreaSelect)
            {
                if (AreaSelectUtil.IsAreaSelect)
                {
                    return;
                }
            }
            var item = CreateRemotePointItem(PointItem.CommandAction.Figure);
            item.FigureInfo = new FigureItem();
            item.FigureInfo.Operate = FigureItem.FigureOperate.Move;
            item.FigureInfo.PenWidth = penStat;
            item.FigureInfo.Name = figure.strokeNum;
            item.FigureInfo.MoveMatrix = matrix;
            drawAction(item);
            Common.GlobalConst.DevDebug(string.Format("SendMoveFigureToRemote matrix M11:{0}, M12:{1}, M21:{2}, M22:{3}, x:{4},y:{5}",
                matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY));
        }

        private bool OnRemoteFigureAction(PointItem item)
        {
            if (item.CmdAction != PointItem.CommandAction.Figure)
            {
                return false;
            }
            // Set so replayed figure actions are not sent back; reset in finally.
            AreaSelectUtil.IsRemote = true;
            try
            {
                bool isHandled = OnRemoteFigureActionImpl(item);
                if (isHandled)
                {
                    OnRemoteRedoUndo();
                }
                return isHandled;
            }
            finally
            {
                AreaSelectUtil.IsRemote = false;
            }
        }

        private bool OnRemoteFigureActionImpl(PointItem item)
        {
            FigureItem figure = item.FigureInfo;
            // An item without figure data, or with an unknown operation, still counts as handled.
            if (null == figure)
            {
                return true;
            }
            switch (figure.Operate)
            {
                case FigureItem.FigureOperate.Add:
                    AddFigureByRemote(figure);
                    return true;
                case FigureItem.FigureOperate.Remove:
                    RemoveFigureByRemote(figure);
                    return true;
                case FigureItem.FigureOperate.Move:
                    MoveFigureByRemote(figure);
                    return true;
            }
            return true;
        }

        private void AddFigureByRemote(FigureItem figure)
        {
            string type = FigureUtil.GetFigureName(figure.Figure);
            if (string.IsNullOrWhiteSpace(type))
            {
                return;
            }
            // The sender's name is reused so later moves and removes find the same figure by name.
            AddSpecialFigureImpl(type, figure.PenWidth, figure.Name);
        }

        private void RemoveFigureByRemote(FigureItem figure)
        {
            RemoveFigure(figure.Name);
        }

        private void MoveFigureByRemote(FigureItem figure)
        {
            if (!currPathGrid.paths.ContainsKey(figure.Name))
            {
                return;
            }
            Path path = currPathGrid.paths[figure.Name];
            if (null == path)
            {
                return;
            }
            // Paths without a FigureStroke in Tag are skipped.
            FigureStroke stroke = path.Tag as FigureStroke;
            if (null == stroke)
            {
                return;
            }
            Common.GlobalConst.DevDebug(string.Format("MoveFigureByRemote matrix M11:{0}, M12:{1}, M21:{2}, M22:{3}, x:{4},y:{5}",
                figure.MoveMatrix.M11, figure.MoveMatrix.M12, figure.MoveMatrix.M21, figure.MoveMatrix.M22, figure.MoveMatrix.OffsetX, figure.MoveMatrix.OffsetY));
            MoveFigureRemote(path, figure.MoveMatrix, stroke);
        }
        #endregion

        /// <summary>
        /// Without erasers a down becomes an eraser when touch erase applies and the contact looks
        /// like an eraser, or in ERASE mode; otherwise a pen. With an eraser present only remote
        /// downs can add another eraser; local downs are dropped.
        /// </summary>
        private void touchDownPoint(PointItem item)
        {
            if (null == item)
            {
                return;
            }
            if (EraseDeviceCount == 0)
            {
                if ((IsUsingTouchErase && EraserAndWriteMode && item.IsEraseModeByTouch(DefaultWidthRatio, EraserActiveSize))
                    || currSettingMode == CurrentSettingMode.ERASE)
                {
                    touchDownErase(item);
                }
                else
                {
                    touchDownWrite(item);
                }
                return;
            }
            if (EraseDeviceCount > 0) // 擦除一直为1
            {
                if (PointItem.InputDevice.Remote == item.Device && (item.IsEraseModeByTouch(DefaultWidthRatio, EraserActiveSize) || currSettingMode == CurrentSettingMode.ERASE))
                {
                    touchDownErase(item);
                }
            }
        }
        private void touchDownErase(PointItem item)
        {
            //已存在该设备的橡皮擦则不再生成
            if (isContainEraser(item))
            {
                // One eraser per device.
                return;
            }
            //touch消息 erase 直接生成橡皮擦
            EraseTouchClass eraseTouch = new EraseTouchClass(item.DeviceId, item.Tpoint, item.point);
            // Store and image changes happen on the UI thread.
            UIUtil.OnDispatcher(() =>
            {
                AddEraseDevice(eraseTouch);
                SetEraser(eraseTouch);
            });
        }
        /// <summary>
        /// Starts a stroke: records the device's last point, point list and size list, opens the
        /// overlay segment, and in grid mode finds the table cell under the stroke.
        /// </summary>
        private void touchDownWrite(PointItem item)
        {
            double w = inkDrawingAttribute.Width;
            double h = inkDrawingAttribute.Height;
            // 获取设置的宽度
            if (IsUsingTouchErase && SoftWriteModeFlag && !testTpFlag && item.Tpoint != null)
            {
                w = item.Tpoint.Size.Width * WidthRatio;
                h = item.Tpoint.Size.Height * WidthRatio;
            }
            //存储设备id:board字典
            currDevDict.RemoveAndAdd(item.DeviceId, item);

            //存储设备id:一笔路径字典
            currPointDict.RemoveAndAdd(item.DeviceId, new StylusPointCollection());
            //增加点并增加点的坐标（X，Y）
            currPointDict[item.DeviceId].Add(new StylusPoint(item.point.X, item.point.Y));
            if (testTpFlag)
            {
                //存储设备id:路径上的每一点的设备接触面积
                currTPSizeDict.RemoveAndAdd(item.DeviceId, new List<TouchPonitSize>());
                currTPSizeDict[item.DeviceId].Add(new TouchPonitSize(testWidth * WidthRatio, testHeight * WidthRatio));
            }
            else
            {
                currTPSizeDict.RemoveAndAdd(item.DeviceId, new List<TouchPonitSize>());
                currTPSizeDict[item.DeviceId].Add(new TouchPonitSize(w, h));
            }
            tempStrokeCollectionDict.RemoveAndAdd(item.DeviceId, new StrokeCollection());

            //new 一个 StyluCollection类-------点集合
            StylusPointCollection p = new StylusPointCollection();
            //把当前点的坐标传入这个p，表示起点笔迹为当前坐标
            p.Add(new StylusPoint(currDevDict[item.DeviceId].point.X, currDevDict[item.DeviceId].point.Y));
            MyStroke stroke1 = null;
            if (testTpFlag)
            {
                TouchPonitSize tx = new TouchPonitSize(testWidth * WidthRatio, testHeight * WidthRatio);
                stroke1 = new MyStroke(p, tx);
                stroke1.TouchUpFlag = false;
            }
            else
            {

                TouchPonitSize tx = new TouchPonitSize(w, h);
                stroke1 = new MyStroke(p, tx);
                stroke1.TouchUpFlag = false;
            }
            InitMyStroke(stroke1);
            stroke1.DrawingAttributes.StylusTip = StylusTip.Ellipse;
            tempStrokeDict.RemoveAndAdd(item.DeviceId, stroke1);
            tempStrokeCollectionDict[item.DeviceId].Add(stroke1);
            UIUtil.BeginDispatcher(tempInkC, () =>
            {
                tempInkC.Strokes.Add(stroke1);
            });
            if (lastZoomMoveDevDict.Count >= 2)
            {
                return;
            }
            if (gridMode && currPathGrid.excel_grids.Count > 0)
            {
                int gridCount = currPathGrid.excel_grids.Count;
                for (int i = 0; i < gridCount; i++)
                {
                    currPathGrid.isGridContent = currPathGrid.excel_grids[i].stroke_in_grid(stroke1, out currPathGrid.rindex, out currPathGrid.cindex);
                    if (this.currPathGrid.isGridContent)
                    {
                        this.currPathGrid.whichGridContent = i;
                        break;
                    }
                }
            }
        }

        private void touchMovePoint_Remote(PointItem item)
        {
            if (EraseDeviceCount == 0 && !item.IsEraser)
            {
                touchMoveWrite(item);
                return;
            }
            if (IsUsingEraseEx)
            {
                return;
            }
            ForEachEraseDevice(item, OnTouchMovePointItor_Remote);
        }

        private void OnTouchMovePointItor_Remote(PointItem item, EraseTouchClass etc)
        {
            if (item.IsEraser)
            {
                etc.EraseImage.Width = item.EraserImageWidth;
                etc.EraseImage.Height = item.EraserImageHeight;
            }
            if (etc.LastDeviceId == item.DeviceId && etc.isActive)
            {
                etc.AddNewHiTouchPoint(item.Tpoint, item.point);
                //target
                var pItem = etc.LastPoint == null ? etc.lastPoint : etc.LastPoint.Position;
                SetEraseImageMargin(etc.EraseImage, pItem);
                etc.eraserWidth = etc.EraseImage.Width;
                etc.eraserHeight = etc.EraseImage.Height;
                return;
            }
            if (etc.isActive)
            {
                etc.AddSpareHiTouchPoint(item.DeviceId, item.Tpoint);
                SetEraser(etc);
            }
        }

        private void touchMovePoint(PointItem item)
        {
            if (EraseDeviceCount == 0)
            {
                touchMoveWrite(item);
                return;
            }
            ForEachEraseDevice(item, OnTouchMovePointItor);
        }
        private void OnTouchMovePointItor(PointItem item, EraseTouchClass etc)
        {
            //遍历所有设备,The first point is available, the latter spare touch are available
            if (etc.LastDeviceId == item.DeviceId && etc.isActive)
            {
                etc.AddNewHiTouchPoint(item.Tpoint, item.point);
                //target
                var pItem = etc.LastPoint == null ? etc.lastPoint : etc.LastPoint.Position;

                SetEraseImageMargin(etc.EraseImage, pItem);
                if (etc.eraserWidth == 0 || etc.eraserHeight == 0)
                {
                    etc.eraserWidth = etc.EraseImage.Width;
                    etc.eraserHeight = etc.EraseImage.Height;
                }
                return;
            }
            if (etc.isActive)
            {
                etc.AddSpareHiTouchPoint(item.DeviceId, item.Tpoint);
                SetEraser(etc);
            }
        }

        private void touchMoveWrite(PointItem item)
        {
            if (!tempStrokeDict.ContainsKey(item.DeviceId))
            {
                return;
            }
            if (!currDevDict.ContainsKey(item.DeviceId))
            {
                return;
            }

            //获取该设备的前一个点
            System.Windows.Point pstmp1 = currDevDict[item.DeviceId].point;
            if (MyStroke.IsSamePoints(pstmp1, item.point))
            {
                if (MyStroke.IsAddPointInDown)
                {
                    if (currPointDict.ContainsKey(item.DeviceId) &&
                        currPointDict[item.DeviceId].Count > 1)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            currDevDict[item.DeviceId] = item;
            double lastWidth = inkDrawingAttribute.Width;
            double lastHeight = inkDrawingAttribute.Height;
            // 获取设置的宽度
            if (IsUsingTouchErase && SoftWriteModeFlag && !testTpFlag && item.Tpoint != null)
            {
                lastWidth = item.Tpoint.Size.Width * WidthRatio;
                lastHeight = item.Tpoint.Size.Height * WidthRatio;
            }
            //存储DOWN-MOVE中的笔迹信息
            MyStroke stroke1 = tempStrokeDict[item.DeviceId];
            if (testTpFlag)
            {
                stroke1.tpSizeList.Add(new TouchPonitSize(testWidth * WidthRatio, testHeight * WidthRatio));
            }
            else
            {
                if (stroke1.tpSizeList != null) //鼠标的情况下不存储宽度
                {
                    stroke1.tpSizeList.Add(new TouchPonitSize(lastWidth, lastHeight));
                }
            }
            if (currPathGrid.isGridContent && currPathGrid.excel_grids.Count > currPathGrid.whichGridContent)
            {
                UIUtil.OnDispatcher(tempInkC, () =>
                {
                    currPathGrid.excel_grids[currPathGrid.whichGridContent].add_point_grid(item.point, currPathGrid.rindex, currPathGrid.cindex);
                });
            }
            //存储DOWN-MOVE中的笔迹信息-有临时点和临时width和height
            stroke1.StylusPoints.Add(new StylusPoint(item.point.X, item.point.Y));

            if (currPointDict.ContainsKey(item.DeviceId))
            {
                //记录存储设备id:一笔路径字典的点         
                currPointDict[item.DeviceId].Add(new StylusPoint(item.point.X, item.point.Y));

                if (testTpFlag)
                {
                    //存储设备id:路径上的每一点的设备接触面积
                    currTPSizeDict[item.DeviceId].Add(new TouchPonitSize(testWidth * WidthRatio, testHeight * WidthRatio));
                }
                else if (currTPSizeDict.ContainsKey(item.DeviceId))
                {
                    //存储设备id:路径上的每一点的设备接触面积
                    currTPSizeDict[item.DeviceId].Add(new TouchPonitSize(lastWidth, lastHeight));
                }
            }

            //判断当前笔迹是否切割为新的路径笔迹
            bool isNewStroke = IsNewStroke(stroke1);
            bool isTooLongNeedSplit = IsNewLineTooLongNeedSplit(item.DeviceId, isNewStroke, IgnoreLongStroke);
            if (!isTooLongNeedSplit)
            {
                return;
            }

            int countIndex = stroke1.StylusPoints.Count - 1;
            StylusPointCollection p = new StylusPointCollection();
            p.Add(new StylusPoint(item.point.X, item.point.Y));
            MyStroke newStroke1 = null;
            if (testTpFlag)
            {
                TouchPonitSize tps2 = stroke1.tpSizeList[countIndex - 1];
                TouchPonitSize tx = new TouchPonitSize(testWidth * WidthRatio, testHeight * WidthRatio);
                newStroke1 = new MyStroke(p, tx);
                newStroke1.newStroke = false;
                newStroke1.StylusPoints.Insert(0, stroke1.StylusPoints[countIndex - 1]);
                newStroke1.tpSizeList.Insert(0, tps2);
            }
            else
            {
                int countFPoints = stroke1.FilledPoints.Count;
                TouchPonitSize tps2 = stroke1.tpSizeList[countIndex - 1];
                TouchPonitSize tx = new TouchPonitSize(lastWidth, lastHeight);
                newStroke1 = new MyStroke(p, tx);
                newStroke1.newStroke = false;

                newStroke1.FilledPoints.Insert(0, stroke1.FilledPoints[2]);//起始加入，已保证均分
                newStroke1.FilledPoints.Add(stroke1.FilledPoints[countFPoints - 3]);//末尾加入，已保证均分

                newStroke1.FilledPoints.Insert(0, stroke1.FilledPoints[1]);//起始加入
                newStroke1.FilledPoints.Add(stroke1.FilledPoints[countFPoints - 2]);//末尾加入
            }

            InitMyStroke(newStroke1);
            //不透明的临时笔迹
            UIUtil.OnDispatcher(tempInkC, () =>
            {
                tempInkC.Strokes.Add(newStroke1);
            });
            tempStrokeDict.RemoveAndAdd(item.DeviceId, newStroke1);
            tempStrokeCollectionDict[item.DeviceId].Add(newStroke1);
        }



        private bool IsNewStroke(MyStroke stroke)
        {
            System.Collections.Generic.List<bool> directionList = stroke.directionList;
            int directionCount = stroke.directionList.Count;
            if (directionCount <= 9)
            {
                return false;
            }
            const int DIRECTION_QTY = 5;
            for (int i = 1; i < DIRECTION_QTY + 1; i++)
            {
                if (directionList[directionCount - i])
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsNewLineTooLongNeedSplit(int deviceId, bool isNewLine, bool isIgnoreSplit)
        {
            return tempStrokeDict[deviceId].StylusPoints.Count > SPLIT_LINE_POINTS && isNewLine && !isIgnoreSplit;
        }
        private void touchUpPoint(PointItem item)
        {
            if (EraseDeviceCount == 0)
            {
                touchUpWrite(item);
                return;
            }
            ForEachEraseDevice(item, OnTtouchUpPointItor);
            OnRedoUndo(item);
        }

        private void OnTtouchUpPointItor(PointItem item, EraseTouchClass etc)
        {
            if (etc.LastDeviceId == item.DeviceId)
            {
                if (etc.SpareTouchList.Count == 0)
                {
                    LogToGUI("up, but etc spare touch list is null, so remove, device Id:" + item.DeviceId);
                    //没有其他备用触点，橡皮擦失效
                    etc.isActive = false;
                    return;
                }
                etc.UpdateDeviceID();
                return;
            }
            etc.AddUpSpareHiTouchPoint(item.DeviceId, item.Tpoint);
        }

        //抬笔结束时
        private void touchUpWrite(PointItem item)
        {
            currDevDict.RemoveIfExist(item.DeviceId); // 笔的ID
            if (!currPointDict.ContainsKey(item.DeviceId))
            {
                return;
            }
            if (currPointDict[item.DeviceId].Count < 1)
            {
                return;
            }
            MyStroke stroke = null;
            if (currTPSizeDict.ContainsKey(item.DeviceId))
            {
                stroke = new MyStroke(currPointDict[item.DeviceId], currTPSizeDict[item.DeviceId]);
            }
            else
            {
                stroke = new MyStroke(currPointDict[item.DeviceId]);
            }
            InitMyStroke(stroke);
            after_up(stroke, item.DeviceId);
            OnRedoUndo(item);

            if (tempStrokeCollectionDict.ContainsKey(item.DeviceId) && tempInkC.Strokes.Count > 0)
            {
                //清除临时笔迹
                foreach (var s in tempStrokeCollectionDict[item.DeviceId])
                {
                    UIUtil.OnDispatcher(tempInkC, () =>
                    {
                        tempInkC.Strokes.RemoveIfExist(s);
                    });
                }
                tempStrokeCollectionDict[item.DeviceId].Clear();
            }
            tempStrokeDict.RemoveIfExist(item.DeviceId);
            currPointDict.RemoveIfExist(item.DeviceId);
            tempStrokeCollectionDict.RemoveIfExist(item.DeviceId);
        }

        #region Application
        public IPageHandle PageHelper
        {
            get
            {
                return pageHelper;
            }
            set
            {
                pageHelper = value;
                if (null != pageHelper && null != drawAction)
                {
                    pageHelper.SetOnCommand(drawAction);
                }
            }
        }

        private PointItem CreateRemotePointItem(PointItem.CommandAction action)
        {
            //不传递触摸域数据
            return new PointItem
            {
                CmdAction = action,
                color = InkDrawingAttribute.Color,
                DrawWidth = InkDrawingAttribute.Width,
                WidthRatio = WidthRatio,
                SettingMode = currSettingMode,
                IsPenFront = SoftWriteModeFlag,
            };
        }

        private void OnReceivePointLog(PointItem item)
        {
            String isEraserModel = "";
            if (item.CmdAction == PointItem.CommandAction.Down)
            {
                if (null != item.Tpoint)
                {
                    if (item.IsEraseModeByTouch(DefaultWidthRatio, EraserActiveSize)) isEraserModel = ";is eraser";
                }
            }

            LogHelper.Error("ReceiveRemoteMessage:device:" + item.DeviceId + ";operate:" + item.CmdAction + ";" + isEraserModel);
        }
        #endregion
        public bool IsAddPointInDown
        {
            set
            {
                MyStroke.IsAddPointInDown = value;
            }
        }

        public bool IsUsingEraseEx { get; set; }

        private void select_up(bool isOnlySelectFigureStroke = false)
        {
            lastZoomMoveDevDict.Clear();//这个放到up事件的最前

            //查看图片是否满足0级选中的标准，再进行判断
            if (IsSingleClickSelectImg)
            {
                StrokeCollection selectSc = new StrokeCollection();
                List<Path> pathSelectlist = new List<Path>();
                pathImgSelected(selectSc, pathSelectlist, new Rect(), SingleClickSelectImglist, new List<ExcelGrid>());
                IsSingleClickSelectImg = false;
                return;
            }

            if (null == SelectPathStroke)
            {
                //创建路径错误等问题
                tempInkC.Strokes.Clear();
                return;
            }

            select_up_Impl(SelectPathStroke, isOnlySelectFigureStroke);

            SelectPathStroke = null;
            tempInkC.Strokes.Clear();
        }

        private void select_up_Impl(SelectPathStroke selectPathStroke, bool isOnlySelectFigureStroke)
        {
            //获得SelectStroke中的所有点集合
            Point[] pointListTemp = select_up_CreatePointList(selectPathStroke);
            Rect selectBounds = selectPathStroke.GetBounds(); // 获得框选的笔迹

            //清除选中状中笔画
            tempInkC.Strokes.RemoveIfExist(selectPathStroke);

            //把框中的笔迹都传到了selectSc中
            StrokeCollection selectSc = select_up_CreateSelectSc(pointListTemp);

            if (CurrentSettingMode.SELECT == currSettingMode)
            {
                select_up_onSelect(selectPathStroke, isOnlySelectFigureStroke, selectSc, pointListTemp, selectBounds);
                return;
            }
            if (currSettingMode != CurrentSettingMode.SELECT_DELETE)
            {
                return;
            }
            try
            {
                select_up_OnDelete(selectPathStroke, isOnlySelectFigureStroke, selectSc, pointListTemp);
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
            }
        }

        /// <summary>
        /// 获得SelectStroke中的所有点集合
        /// </summary>
        /// <param name="selectStroke">框选之后选择的Ink笔迹</param>
        /// <returns></returns>
        private Point[] select_up_CreatePointList(SelectPathStroke selectStroke)
        {
            Point[] pointListTemp = new Point[selectStroke.StylusPoints.Count];
            for (int i = 0; i < selectStroke.StylusPoints.Count; i++)
            {
                pointListTemp[i] = selectStroke.StylusPoints[i].ToPoint();
            }
            return pointListTemp;
        }
        /// <summary>
        /// 创建框体所包含的笔迹的集合
        /// </summary>
        /// <param name="pointListTemp">框选的路径点</param>
        /// <returns></returns>
        private StrokeCollection select_up_CreateSelectSc(Point[] pointListTemp)
        {
            StrokeCollection selectSc = new StrokeCollection();
            selectSc.Add(currPathGrid.strokes.HitTest(pointListTemp, new RectangleStylusShape(2.0, 2.0)));//以框选路径为记录轨迹，2,2为路径宽和高
            StrokeCollection strokes = currPathGrid.strokes.HitTest(pointListTemp, 80);
            //防止出现重复图形添加
            foreach (Stroke itemc in strokes)
            {
                if (selectSc.Contains(itemc))
                {
                    continue;
                }
                selectSc.Add(itemc);
            }
            return selectSc;
        }
        /// <summary>
        /// 选择中的处理
        /// </summary>
        private void select_up_onSelect(SelectPathStroke selectPathStroke, bool isOnlySelectFigureStroke, StrokeCollection selectSc, Point[] pointListTemp,
            Rect selectBounds)
        {
            //创建受影响的路径列表
            List<Path> pathSelectlist = select_up_CreatePathList(isOnlySelectFigureStroke, selectSc);

            //创建包含的图片列表
            List<ImgClass> imageList = CreateImgListFromSelectBounds(selectPathStroke, selectBounds);

            //创建包含的表格列表
            List<ExcelGrid> excelGridList = select_up_CreateExcelGridList(selectPathStroke, selectSc, pointListTemp, selectBounds);
            if (selectSc.Count != 0 || imageList.Count != 0 || excelGridList.Count != 0)
            {
                Rect rect = new Rect();
                getSelectedRect(selectSc, ref rect);//扩大影响范围
                pathImgSelected(selectSc, pathSelectlist, rect, imageList, excelGridList);
            }

        }
        /// <summary>
        /// 处理单个选中笔迹对应的路径
        /// </summary>        
        private void select_up_CreatePathList_forItem(bool isOnlySelectFigureStroke, StrokeCollection selectSc, List<System.Windows.Shapes.Path> pathList, StrokeCollection tempDelSc, Stroke item)
        {
            if (item is MyStroke)
            {
                if (isOnlySelectFigureStroke)
                {
                    tempDelSc.Add(item);
                    return;
                }
                if (!pathList.Contains(currPathGrid.paths[(item as MyStroke).strokeNum]))
                {
                    pathList.Add(currPathGrid.paths[(item as MyStroke).strokeNum]);
                }
                currPathGrid.Children.Remove(currPathGrid.paths[(item as MyStroke).strokeNum]);
                return;
            }

            if (!(item is FigureStroke))
            {
                return;
            }

            //选中了图形，是否单独选中图形
            if (!isOnlySelectFigureStroke)
            {
                if (currPathGrid.paths.ContainsKey(((FigureStroke)item).strokeNum))
                {
                    pathList.Add(currPathGrid.paths[((FigureStroke)item).strokeNum]);
                    currPathGrid.Children.Remove(currPathGrid.paths[((FigureStroke)item).strokeNum]);
                }
                return;
            }
            FigureStroke fsFinal = selectSc.Last() as FigureStroke;
            if (!pathList.Contains(currPathGrid.paths[((FigureStroke)item).strokeNum])
                && ((FigureStroke)item == fsFinal))
            {
                pathList.Add(currPathGrid.paths[((FigureStroke)item).strokeNum]);
                currPathGrid.Children.Remove(currPathGrid.paths[((FigureStroke)item).strokeNum]);
                return;
            }

            tempDelSc.Add(item);
        }

        //创建包含选中笔迹的路径列表
        private List<System.Windows.Shapes.Path> select_up_CreatePathList(bool isOnlySelectFigureStroke, StrokeCollection selectSc)
        {
            //创建路径集合
            List<System.Windows.Shapes.Path> pathList = new List<System.Windows.Shapes.Path>();
            //框选中没有内容，直接退出
            if (selectSc.Count == 0)
            {
                return pathList;
            }
            //生成包含框选中的所有路径
            var tempDelSc = new StrokeCollection();
            for (int i = 0; i < selectSc.Count; i++)
            {
                select_up_CreatePathList_forItem(isOnlySelectFigureStroke, selectSc, pathList, tempDelSc, selectSc[i]);

            }
            //仅框选图形时去掉其他笔迹
            foreach (var item in tempDelSc)
            {
                selectSc.RemoveIfExist(item);
            }
            return pathList;
        }
        /// <summary>
        /// 创建影响到的图片列表
        /// </summary>       
        private List<ImgClass> CreateImgListFromSelectBounds(SelectPathStroke selectStroke, Rect selectBounds)
        {
            List<ImgClass> imageList = new List<ImgClass>();
            for (int i = 0; i < currPathGrid.imgList.Count; i++)
            {
                if (SelectedClass.IsImgSelected(currPathGrid.imgList[i].Img, selectStroke.StylusPoints, selectBounds))
                {
                    imageList.Add(currPathGrid.imgList[i]);
                }
            }
            return imageList;
        }

        //创建影响到的Excelgrid列表
        private List<ExcelGrid> select_up_CreateExcelGridList(SelectPathStroke selectStroke, StrokeCollection selectSc, Point[] pointListTemp, Rect selectBounds)
        {
            //选中表格，逻辑上要让笔画选中的情况下表格也能移动
            foreach (ExcelGrid item in currPathGrid.excel_grids)
            {
                StrokeCollection sc = new StrokeCollection();
                GetExcelGridBoardStrokes(item, ref sc);//生成表格的边界

                if (sc != null && sc.Count > 0)
                {
                    selectSc.Add(sc.HitTest(pointListTemp, new RectangleStylusShape(2.0, 2.0)));
                    StrokeCollection sc2 = sc.HitTest(pointListTemp, 80);
                    //防止出现重复图形添加
                    foreach (Stroke itemc in sc2)
                    {
                        if (!selectSc.Contains(itemc))
                        {
                            selectSc.Add(itemc);
                        }
                    }
                }
            }
            //创建影响到的Excel列表
            List<ExcelGrid> excelGridList = new List<ExcelGrid>();
            //根据selectStroke，selectBounds和currPathGrid.excel.girds判定影响到的所有表格
            int count;
            for (count = 0; count < currPathGrid.excel_grids.Count; ++count)
            {
                if (SelectedClass.IsExcelGridSelected(currPathGrid.excel_grids[count], selectStroke.StylusPoints, selectBounds))
                {
                    excelGridList.Add(currPathGrid.excel_grids[count]);
                }
            }
            return excelGridList;
        }


        /// <summary>
        /// 选中的删除操作
        /// </summary>
        private void select_up_OnDelete_selectSc(SelectPathStroke selectStroke, StrokeCollection selectSc, Point[] pointListTemp)
        {
            if (selectSc.Count == 0)// 没有选中
            {
                return;
            }

            List<ReplacStruct> replacList = new List<ReplacStruct>(); //需要替换的画

            StrokeCollection strokeList = new StrokeCollection();
            foreach (Stroke item in currPathGrid.strokes)
            {
                Stroke stroke = item;
                strokeList.Add(stroke);
            }

            int sl = strokeList.Count();
            for (int i = 0; i < sl; i++)
            {
                Stroke stroke = strokeList[i];
                if (stroke == selectStroke)
                {
                    continue;
                }

                if (!selectSc.Contains(stroke))// 不是被选中的笔画
                {
                    continue;
                }

                StrokeCollection strokes = stroke.GetEraseResult(pointListTemp);
                ReplacStruct replac = new ReplacStruct(stroke, strokes);
                replacList.Add(replac);

            }
            //没有需要修改的，直接返回
            if (replacList.Count < 1)
            {
                return;
            }

            foreach (ReplacStruct replac in replacList)
            {
                StrokeCollection sc = replac.sc.Clone();
                replac.sc.Clear();

                Stroke stroke = replac.stroke;
                if (stroke is FigureStroke)
                {
                    currPathGrid.Remove(stroke);//去掉原来的笔画
                }
                if (stroke is MyStroke)
                {
                    MyStroke myStroke = stroke as MyStroke;
                    var sc1 = replacePathsSelected(sc, myStroke);

                    currPathGrid.Remove(stroke);//去掉原来的笔画
                    foreach (MyStroke item in sc1)
                    {
                        drawPath(item);
                    }
                }
            }
        }

        private void select_up_OnDelete_OnExcel(ExcelGrid excelGrid, List<ReplacStruct> excelGridreplacList, Point[] pointListTemp)//替换表格中的笔迹
        {

            foreach (Stroke item in excelGrid.strokes)
            {
                if (item is MyStroke)
                {
                    StrokeCollection sc1 = new StrokeCollection();
                    sc1.Add(excelGrid.strokes.HitTest(pointListTemp,//框选
                                   new RectangleStylusShape(2.0, 2.0)));
                    StrokeCollection strokes = item.GetEraseResult(pointListTemp);///消除结果

                    if (strokes.Count > 1 || strokes.Count == 0)
                    {
                        ReplacStruct replac = new ReplacStruct(item as MyStroke, strokes);
                        excelGridreplacList.Add(replac);
                    }
                    else if (strokes.Count == 1)
                    {
                        //点不替换
                        if (strokes[0].StylusPoints.Count < item.StylusPoints.Count)
                        {
                            ReplacStruct replac = new ReplacStruct(item as MyStroke, strokes);
                            excelGridreplacList.Add(replac);
                        }
                    }
                }
            }

            if (excelGridreplacList.Count < 1)
            {
                return;
            }

            foreach (ReplacStruct replac in excelGridreplacList)
            {
                //面对点的时候，有特殊要求
                StrokeCollection sc = replac.sc.Clone();
                replac.sc.Clear();

                MyStroke stroke = (MyStroke)replac.stroke;
                var sc1 = replacePathsSelected(sc, stroke);

                //有些Stroke的Num是为null，有的是系统自己添的，没有添加到path对应的list里            
                if (excelGrid.paths.ContainsKey(stroke.strokeNum))
                {
                    excelGrid.Children.Remove(excelGrid.paths[stroke.strokeNum]);
                    excelGrid.paths.Remove(stroke.strokeNum);
                    excelGrid.strokes.Remove(replac.stroke);
                }

                foreach (MyStroke itemS in sc1)
                {
                    excelGrid.drawPath(itemS, penStat, itemS.RowIndex, itemS.ColIndex);
                }
            }
        }

        private void select_up_OnDelete(SelectPathStroke selectPathStroke, bool isOnlySelectFigureStroke, StrokeCollection selectSc, Point[] pointListTemp)
        {
            select_up_OnDelete_selectSc(selectPathStroke, selectSc, pointListTemp);
            if (currOperMode == CurrentOperationMode.SELECT_DELETE)
            {
                //发送消息
                selectUp();
            }
            //在消除的过程中发生了表格的替换操作
            List<ExcelGrid> excelGridList = currPathGrid.excel_grids;
            //替换掉表格中的笔迹
            List<ReplacStruct> excelGridreplacList = new List<ReplacStruct>();
            for (int j = 0; j < excelGridList.Count; j++)
            {
                select_up_OnDelete_OnExcel(excelGridList[j], excelGridreplacList, pointListTemp);
            }

            OnRedoUndo();
        }
    }
}
