/*
 * Runs a floating desktop-note toolbar window over a full-screen ink surface, with select, soft
 * pen, eraser and clear-screen tools and a return-to-board button. Mouse and touch handlers move
 * the toolbar, fold it, switch tools and pop up an eraser menu, and each tool sets mode, color and
 * width on mainInkCanvas. Positions are worked out in a 1920×1080 layout space: pointer deltas are
 * scaled by scaleWidth and scaleHeight, which window_load sets, and Canvas.Bottom is converted to
 * a top offset and back. Choosing the eraser starts a 3-second DispatcherTimer; the canvas's
 * selectDown and selectUp events stop it or end it, and ChangePen then restores the pen mode.
 * Clearing also records an undo entry and empties the redo list through the shared toolDef.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using ZalvaLor;
using ZalvaLor.CustomStrokes;
using System.Windows.Media.Animation;
using Microsoft.Win32.SafeHandles;
using System.Windows.Threading;

namespace JalteLor
{
    /// <summary>
    /// ControlDesktopNotes.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDesktopNotes : Window
    {
        /// <summary>
        /// Last pointer position, read relative to the window root; the mouse drag works out each
        /// step as the difference from it.
        /// </summary>
        private Point oldPoint = new Point();
        /// <summary>
        /// True while a mouse or touch press on the toolbar is active, so a move event drags the
        /// panel. The mouse and touch handlers share it.
        /// </summary>
        private bool isMove = false;
        /// <summary>
        /// Factors that map device pixels to the 1920×1080 layout space; window_load sets them, and
        /// they stay 0 until it runs.
        /// </summary>
        public double scaleWidth = 0;
        public double scaleHeight = 0;

        /// <summary>
        /// Ink mode recorded when the eraser is picked: its previous value is copied into mode,
        /// then it is set to ERASER.
        /// </summary>
        public JalteLor.CustomEnum.CurrentInkMode tempCim = JalteLor.CustomEnum.CurrentInkMode.PAINT;
        /// <summary>
        /// Set on an eraser-icon press that found the eraser menu hidden, so the matching release
        /// opens the menu instead of toggling it twice.
        /// </summary>
        private bool isImgEraserDown = false;
        /// <summary>
        /// Makes a clear-screen release act only after a press on the same control.
        /// </summary>
        private bool clearDownFlag = false;
        /// <summary>
        /// Raw, unscaled touch-drag distance summed by NotePanel_TouchMove and reset by
        /// NotePanel_TouchDown; Grid_MouseUp reads it to tell a drag from a tap.
        /// </summary>
        private double moveXDis = 0;
        private double moveYDis = 0;
        private TouchPoint oldTouchPoint;
        /// <summary>
        /// Pending 3-second timer that ends eraser mode; it is null when no timer is running.
        /// </summary>
        private DispatcherTimer selectEraserTimer = null;
        private CustomEnum.CurrentInkMode mode;

        /// <summary>
        /// Wires the canvas's select events to the eraser timer. Each mouse handler is removed
        /// before it is added, so this instance is subscribed to each event once.
        /// </summary>
        public ControlDesktopNotes()
        {
            InitializeComponent();
            this.mainInkCanvas.selectDown += stopSelectEraserTimer;
            this.mainInkCanvas.selectUp += selectEraserUp;
            this.mainInkCanvas.mouseDownEvent -= this.mainInkCanvas_mouseDownEvent;
            this.mainInkCanvas.mouseUpEvent -= this.mainInkCanvas_mouseUpEvent;
            this.mainInkCanvas.mouseDownEvent += this.mainInkCanvas_mouseDownEvent;
            this.mainInkCanvas.mouseUpEvent += this.mainInkCanvas_mouseUpEvent;
        }

        private void mainInkCanvas_mouseUpEvent()
        {
        }

        private void mainInkCanvas_mouseDownEvent()
        {
        }

        #region

        /// <summary>
        /// Lazily created shared window. GetInstance creates it on first use and returns the same
        /// object after that; it does not track instances built by calling the constructor
        /// directly.
        /// </summary>
        public static ControlDesktopNotes _instance = null;
        public static ControlDesktopNotes GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ControlDesktopNotes();
            }
            return _instance;
        }
        #endregion

        #region 窗体加载
        private void window_load(object sender, RoutedEventArgs e)
        {
            // Scale from screen pixels to the 1080p layout. Example: a 3840-pixel-wide screen
            // gives 1920/3840 = 0.5, so a 100-pixel pointer move shifts the panel by 50 layout
            // units.
            scaleWidth = 1920.0 / Common.GlobalConst.screenWidth;
            scaleHeight = 1080.0 / Common.GlobalConst.screenHeight;
            // Both ink surfaces start hidden, so the window opens in the same state as the select
            // tool.
            InkCanvas.Visibility = Visibility.Hidden;
            mainInkCanvas.Visibility = Visibility.Hidden;
            // Sets static stroke and eraser width ratios on GardeFenInkCanvas for the detected
            // screen type, so the values apply class-wide and not just to mainInkCanvas. Screen
            // types not listed keep whatever ratios were set before.
            switch (ZalvaLor.Utils.DeviceUtils.GetScreenType())
            {
                case ZalvaLor.Utils.DeviceUtils.ScreenType.Infrared_65:
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 0.4;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 0.8;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 0.6;
                    break;
                case ZalvaLor.Utils.DeviceUtils.ScreenType.Infrared_75:
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 0.4;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 0.8;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 0.6;
                    break;
                case ZalvaLor.Utils.DeviceUtils.ScreenType.Infrared_98:
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 1.2;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 1.6;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 1.2;
                    break;
                case ZalvaLor.Utils.DeviceUtils.ScreenType.Capacitance_86:
                    ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio = 0.8;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseWidthRatio = 1.6;
                    ZalvaLor.GardeFenInkCanvas.DefaultEraseImgWidthRatio = 1.2;
                    break;
            }
        }
        /// <summary>
        /// 笔记绘制区可撤销回调方法
        /// </summary>
        private void currentInkCanvas_enableUndo()
        {
        }
        #endregion

        #region 折叠展开

        /// <summary>
        /// Folds or unfolds the toolbar on a mouse release, unless the summed touch drag is over 5
        /// units on either axis. Example: a drag of (3, -7) gives |−7| &gt; 5, so the release
        /// counts as a drag and nothing toggles.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Math.Abs(moveXDis) > 5 || Math.Abs(moveYDis) > 5)
                return;
            // The eraser menu is placed against the panel's current height, so it is closed before
            // the height changes.
            CloseAllSecondMenu();
            if (codeTitle.Visibility == Visibility.Visible)
            {
                codeTitle.Visibility = Visibility.Hidden;
                MaxT.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_open.png", UriKind.RelativeOrAbsolute));
                // Folded height 45 leaves only the title bar; unfolded height 275 shows codeTitle.
                // The drag clamps and the eraser-menu position use this height.
                NotePanel.Height = 45;
            }
            else
            {
                codeTitle.Visibility = Visibility.Visible;
                MaxT.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_packup.png", UriKind.RelativeOrAbsolute));
                NotePanel.Height = 275;
            }
        }
        #endregion

        #region 图标点击

        /// <summary>
        /// 选择点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Select tool: hiding both ink surfaces stops drawing until a pen tool makes them
            // visible again.
            CloseAllSecondMenu();
            InkCanvas.Visibility = Visibility.Hidden;
            mainInkCanvas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 软笔点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgSoftPen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Shows both ink surfaces and points mainInkCanvas at PathGrid_Canvas as the target
            // for strokes before it subscribes its events.
            InkCanvas.Visibility = Visibility.Visible;
            mainInkCanvas.Visibility = Visibility.Visible;

            mainInkCanvas.currPathGrid = this.PathGrid_Canvas;
            mainInkCanvas.EventSubscription();
            // The static single-write flag and strokeType must be set before ChangePen, because
            // ChangePen reads them to choose the mode. Here CustomPolyLine plus the flag gives
            // SINGLEWRITE.
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = true;
            // Adds currentInkCanvas_enableUndo to enableUndo again on every press of the pen.
            mainInkCanvas.enableUndo += currentInkCanvas_enableUndo;
            mainInkCanvas.HardColor = Colors.Red;
            // Mouse-selected pen width is 10; the touch path in ImgSoftPen_TouchDown uses 20.
            mainInkCanvas.HardWidth = 10;
            mainInkCanvas.ManualUpWhileChangeMode();
            mainInkCanvas.strokeType = StrokeType.CustomPolyLine;
            CloseAllSecondMenu();
            ChangePen();
            e.Handled = true;
        }

        /// <summary>
        /// Maps the current stroke type and the single-write flag to a setting mode. CustomPolyLine
        /// with the flag gives SINGLEWRITE, CustomImg with the flag gives SINGLETOUCH, and every
        /// other combination gives PAINT. selectEraserUp calls it to return from the eraser.
        /// </summary>
        public void ChangePen()
        {
            if (mainInkCanvas.strokeType == StrokeType.CustomPolyLine)
            {
                if (ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag)
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.SINGLEWRITE);
                }
                else
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.PAINT);
                }
            }
            else if (mainInkCanvas.strokeType == StrokeType.CustomImg)
            {
                if (ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag)
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.SINGLETOUCH);
                }
                else
                {
                    ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.PAINT);
                }
            }
            else
            {
                ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.PAINT);
            }
        }

        /// <summary>
        /// Applies a setting mode, turns graphicMode off and calls releaseSelect with NaN
        /// coordinates. ChangePen, both eraser paths, and the eraser-icon handlers (by their direct
        /// releaseSelect call) go through this same sequence.
        /// </summary>
        public void ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode settingMode)
        {
            mainInkCanvas.CurrSettingMode = settingMode;
            mainInkCanvas.graphicMode = false;
            mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
        }

        #region 桌面便签拖动
        /// <summary>
        /// Starts a mouse drag of the toolbar and records where the pointer started.
        /// </summary>
        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isMove = true;
            oldPoint = e.GetPosition(null);
        }

        private void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isMove = false;
            FrameworkElement element = sender as FrameworkElement;
            // Ends the capture that OnMouseMove took, so the window gets normal mouse input again.
            element.ReleaseMouseCapture();
        }

        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isMove)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Starting a drag closes the eraser menu, because the menu is placed relative
                    // to where the panel was.
                    CloseAllSecondMenu();
                    FrameworkElement element = sender as FrameworkElement;
                    element.CaptureMouse();
                    // New left = old Canvas.Left + scaled X delta. Example: with scaleWidth 0.5, a
                    // 40-pixel move from Left 300 gives 320.
                    double element_X = (e.GetPosition(null).X - oldPoint.X) * scaleWidth + (double)element.GetValue(Canvas.LeftProperty);
                    // Turns NotePanel's Canvas.Bottom into a top offset (1080 − height − bottom)
                    // and adds the scaled Y delta. Example: height 275, bottom 100 gives top 705;
                    // a +20 scaled move gives 725.
                    double element_Y = (e.GetPosition(null).Y - oldPoint.Y) * scaleHeight + (1080 - NotePanel.Height - (double)NotePanel.GetValue(Canvas.BottomProperty));
                    if (element_Y <= 0) { element_Y = 0; }
                    // Clamps top to [0, InkCanvas.Height − panel height] and left to [0,
                    // InkCanvas.Width − panel width], so the whole panel stays over the ink
                    // surface.
                    if (element_Y >= InkCanvas.Height - NotePanel.Height) { element_Y = InkCanvas.Height - NotePanel.Height; }
                    if (element_X <= 0) { element_X = 0; }
                    if (element_X >= InkCanvas.Width - NotePanel.Width) { element_X = InkCanvas.Width - NotePanel.Width; }

                    element.SetValue(Canvas.LeftProperty, element_X);
                    // Turns the clamped top back into Canvas.Bottom, since the panel is anchored
                    // by its bottom edge.
                    element.SetValue(Canvas.BottomProperty, 1080 - NotePanel.Height - element_Y);
                }
            }
            // Updated on every move, even when not dragging, so the next delta is counted from the
            // latest event and not from the press.
            oldPoint=e.GetPosition(null);
        }

        /// <summary>
        /// Leaving the element ends the drag just as a release does, so a fast move that leaves the
        /// panel stops it.
        /// </summary>
        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            isMove = false;
            FrameworkElement element = sender as FrameworkElement;
            element.ReleaseMouseCapture();
        }
        #endregion

        /// <summary>
        /// 橡皮按下切换事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgEraser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureMouse();
            // A press with the eraser menu open closes it. A press with the menu closed only sets
            // a flag, and the release opens the menu.
            if (eraserGrid.Visibility == Visibility.Visible)
            {
                eraserGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                isImgEraserDown = true;
            }
            // Canvas selection is released whichever way the menu toggles.
            mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            e.Handled = true;
        }

        private void ImgEraser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).ReleaseMouseCapture();
            // Acts only after a press that found the menu closed. A release after a closing press
            // does nothing, so the menu does not reopen at once.
            if (isImgEraserDown)
            {
                double forX = (double)NotePanel.GetValue(Canvas.LeftProperty);
                // 960 is half of the 1920 layout width. When the panel is on the right half, the
                // menu opens further left (−220) with the right-hand background; otherwise it
                // opens at −90 with the left-hand background.
                if (forX > 960)
                {
                    eraserGrid.SetValue(Canvas.LeftProperty, (double)NotePanel.GetValue(Canvas.LeftProperty) - 220);
                    // Menu top = panel top − 500. Example: height 275, Bottom 100 gives panel top
                    // 705, so the menu top is 205.
                    eraserGrid.SetValue(Canvas.TopProperty, 1080 - NotePanel.Height - (double)NotePanel.GetValue(Canvas.BottomProperty) - 500);
                    eraserGridBg.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_bg_right.png", UriKind.RelativeOrAbsolute));
                    eraserBg.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    eraserGrid.SetValue(Canvas.LeftProperty, (double)NotePanel.GetValue(Canvas.LeftProperty) - 90);
                    eraserGrid.SetValue(Canvas.TopProperty, 1080 - NotePanel.Height - (double)NotePanel.GetValue(Canvas.BottomProperty) - 500);
                    eraserGridBg.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_bg_left.png", UriKind.RelativeOrAbsolute));
                    eraserBg.HorizontalAlignment = HorizontalAlignment.Right;
                }
                eraserGrid.Visibility = Visibility.Visible;
                isImgEraserDown = false;
                e.Handled = true;
            }
        }


        /// <summary>
        /// Mouse path into eraser mode: highlights the eraser entry, ends any pen stroke in
        /// progress, keeps the previous ink mode in mode, and starts the 3-second timer before
        /// switching to ERASER.
        /// </summary>
        private void eraserImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            eraserImgBg.Visibility = Visibility.Visible;
            clearImgBg.Visibility = Visibility.Hidden;
            mainInkCanvas.ManualUpWhileChangeMode();
            mode = tempCim;//原画笔
            currentInkCanvas_selectDown();//开始计时
            tempCim = JalteLor.CustomEnum.CurrentInkMode.ERASER;
            ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.ERASER);
            // Writes the same mode that ChangeMode just set.
            mainInkCanvas.CurrSettingMode = ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.ERASER;

            e.Handled = true;
        }


        /// <summary>
        /// Replaces any pending timer with a new 3-second one, so only the latest eraser choice
        /// counts. If no canvas selectDown stops it in time, MyTimerTick returns to the pen.
        /// </summary>
        private void currentInkCanvas_selectDown()
        {
            if (this.selectEraserTimer != null)
            {
                this.selectEraserTimer.Stop();
                this.selectEraserTimer = null;
            }
            this.selectEraserTimer = new DispatcherTimer();
            this.selectEraserTimer.Tick += new EventHandler(this.MyTimerTick);
            this.selectEraserTimer.Interval = new TimeSpan(0, 0, 0, 3);
            this.selectEraserTimer.Start();
        }

        /// <summary>
        /// Fired once the eraser has gone 3 seconds without the canvas raising selectDown.
        /// </summary>
        private void MyTimerTick(object sender, EventArgs e)
        {
            selectEraserUp();
        }

        /// <summary>
        /// Both the timer tick and the canvas's selectUp event come here. The timer is stopped
        /// first so it cannot fire a second ChangePen, and the pen mode is restored from strokeType
        /// and the single-write flag.
        /// </summary>
        private void selectEraserUp()
        {
            if (this.selectEraserTimer != null)
            {
                this.selectEraserTimer.Stop();
                this.selectEraserTimer = null;
            }
            ChangePen();
        }
        /// <summary>
        /// Hooked to the canvas's selectDown, so once erasing starts the 3-second timer cannot
        /// switch back to the pen part-way through. selectUp then restores the pen instead.
        /// </summary>
        public void stopSelectEraserTimer()
        {
            if (this.selectEraserTimer != null)
            {
                this.selectEraserTimer.Stop();
                this.selectEraserTimer = null;
            }
        }

        /// <summary>
        /// 清空点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clearImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureMouse();
            // Armed on press; clearImg_MouseUp checks and resets it so one press clears once.
            clearDownFlag = true;
            e.Handled = true;
        }

        private void clearImg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!clearDownFlag)
                return;
            clearDownFlag = false;
            ((FrameworkElement)e.Source).ReleaseMouseCapture();
            // Clears the canvas, then records an undo entry from currPathGrid's strokes, image
            // list and excel_grids, and empties the redo list, so an earlier redo cannot be
            // applied on top of the cleared state.
            mainInkCanvas.clearAllContent();
            // Dispatcher.Invoke from the UI thread runs the delegate at once, so the undo entry
            // exists before the toast is shown.
            this.Dispatcher.Invoke(() =>
            {
                ZalvaLor.OperationClass.toolDef.AddUndo(  mainInkCanvas.currPathGrid.strokes,   mainInkCanvas.currPathGrid.imgList,   mainInkCanvas.currPathGrid.excel_grids,   mainInkCanvas.currPathGrid);
                currentInkCanvas_enableUndo();
                ZalvaLor.OperationClass.toolDef.CleanRedo();


            });
            ToastXaml.MyNotification.getInstence().showMessage("清屏成功");
            CloseAllSecondMenu();
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// 关闭所有的二级菜单
        /// </summary>
        public void CloseAllSecondMenu()
        {
            eraserGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 白板区的点击事件关闭所有的二级菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InkCanvasGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseAllSecondMenu();
        }
        #region 触摸事件
        /// <summary>
        /// Touch version of OnMouseMove: same scaled, clamped move anchored by Canvas.Bottom,
        /// driven by oldTouchPoint instead of oldPoint.
        /// </summary>
        private void NotePanel_TouchMove(object sender, TouchEventArgs e)
        {
            if (isMove)
            {
                CloseAllSecondMenu();
                FrameworkElement element = sender as FrameworkElement;
                element.CaptureTouch(e.TouchDevice);
                double element_X = (e.GetTouchPoint(null).Position.X - oldTouchPoint.Position.X) * scaleWidth + (double)element.GetValue(Canvas.LeftProperty);
                double element_Y = (e.GetTouchPoint(null).Position.Y - oldTouchPoint.Position.Y) * scaleHeight + (1080 - NotePanel.Height - (double)NotePanel.GetValue(Canvas.BottomProperty));
                if (element_Y <= 0) { element_Y = 0; }
                if (element_Y >= InkCanvas.Height - NotePanel.Height) { element_Y = InkCanvas.Height - NotePanel.Height; }
                if (element_X <= 0) { element_X = 0; }
                if (element_X >= InkCanvas.Width - NotePanel.Width) { element_X = InkCanvas.Width - NotePanel.Width; }
                element.SetValue(Canvas.LeftProperty, element_X);
                element.SetValue(Canvas.BottomProperty, 1080 - NotePanel.Height - element_Y);
                // Adds up the raw, unscaled touch deltas; Grid_MouseUp compares the totals with 5
                // to tell a drag from a tap.
                moveXDis += e.GetTouchPoint(null).Position.X - oldTouchPoint.Position.X;
                moveYDis += e.GetTouchPoint(null).Position.Y - oldTouchPoint.Position.Y;
            }
            // Refreshed on every touch move, whether or not a drag is active, so each delta is
            // measured from the previous event.
            oldTouchPoint = e.GetTouchPoint(null);
        }

        /// <summary>
        /// Starts a touch drag: resets the summed distance, sets isMove and captures this touch
        /// device so moves outside the panel still arrive.
        /// </summary>
        private void NotePanel_TouchDown(object sender, TouchEventArgs e)
        {
            moveXDis = 0;
            moveYDis = 0;
            isMove = true;
            FrameworkElement element = sender as FrameworkElement;
            element.CaptureTouch(e.TouchDevice);
            oldTouchPoint = e.GetTouchPoint(null);
        }
         
        private void NotePanel_TouchUp(object sender, TouchEventArgs e)
        {
            isMove = false;
            FrameworkElement element = sender as FrameworkElement;
            element.ReleaseTouchCapture(e.TouchDevice);
        }

        private void NotePanel_TouchLeave(object sender, TouchEventArgs e)
        {
            isMove = false;
            FrameworkElement element = sender as FrameworkElement;
            element.ReleaseTouchCapture(e.TouchDevice);
        }

        /// <summary>
        /// Touching the drawing surface shows the pen icon as active and the select and eraser
        /// icons as inactive.
        /// </summary>
        private void MainInkCanvas_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            CloseAllSecondMenu();
            selectImg.Source = new BitmapImage(new Uri("img/1080P/desktop-choose.png", UriKind.Relative)); ;
            Grid_SoftPen.Source = new BitmapImage(new Uri("img/1080P/desktop-pen-active.png", UriKind.Relative)); ;
            ImgEraser.Source = new BitmapImage(new Uri("img/1080P/desktop-eraser.png", UriKind.Relative)); 
        }

        /// <summary>
        /// Touch version of the select tool: marks the select icon active and hides both ink
        /// surfaces.
        /// </summary>
        public void SelectImg_TouchDown(object sender, TouchEventArgs e)
        {
            CloseAllSecondMenu();
            selectImg.Source = new BitmapImage(new Uri("img/1080P/desktop-choose-active.png", UriKind.Relative)); ;
            Grid_SoftPen.Source = new BitmapImage(new Uri("img/1080P/desktop-pen.png", UriKind.Relative)); ;
            ImgEraser.Source = new BitmapImage(new Uri("img/1080P/desktop-eraser.png", UriKind.Relative)); 
            InkCanvas.Visibility = Visibility.Hidden;
            mainInkCanvas.Visibility = Visibility.Hidden;
        }

        private void ImgSoftPen_TouchDown(object sender, TouchEventArgs e)
        {
            selectImg.Source = new BitmapImage(new Uri("img/1080P/desktop-choose.png", UriKind.Relative)); ;
            Grid_SoftPen.Source = new BitmapImage(new Uri("img/1080P/desktop-pen-active.png", UriKind.Relative)); ;
            ImgEraser.Source = new BitmapImage(new Uri("img/1080P/desktop-eraser.png", UriKind.Relative)); 

            InkCanvas.Visibility = Visibility.Visible;
            mainInkCanvas.Visibility = Visibility.Visible;

            // Same setup as ImgSoftPen_MouseDown, with width 20 instead of 10 and the icon images
            // set to show the pen as active.
            mainInkCanvas.currPathGrid = this.PathGrid_Canvas;
            mainInkCanvas.EventSubscription();
            ZalvaLor.GardeFenInkCanvas.SingleWriteModeFlag = true;
            mainInkCanvas.enableUndo += currentInkCanvas_enableUndo;
            mainInkCanvas.ManualUpWhileChangeMode();
            mainInkCanvas.HardColor = Colors.Red;
            mainInkCanvas.HardWidth = 20;
            mainInkCanvas.ManualUpWhileChangeMode();
            mainInkCanvas.strokeType = StrokeType.CustomPolyLine;
            CloseAllSecondMenu();
            ChangePen();
            e.Handled = true;
        }

        /// <summary>
        /// Touch release on the eraser icon always shows the eraser icon as active, but opens the
        /// menu only after ImgEraser_TouchDown set isImgEraserDown. It uses the same placement
        /// rule: the 960 split, then −220 or −90, then panel top − 500.
        /// </summary>
        private void ImgEraser_TouchUp(object sender, TouchEventArgs e)
        {
            ((FrameworkElement)e.Source).ReleaseTouchCapture(e.TouchDevice);
            selectImg.Source = new BitmapImage(new Uri("img/1080P/desktop-choose.png", UriKind.Relative));
            Grid_SoftPen.Source = new BitmapImage(new Uri("img/1080P/desktop-pen.png", UriKind.Relative));
            ImgEraser.Source = new BitmapImage(new Uri("img/1080P/desktop-eraser-active.png", UriKind.Relative));
            if (isImgEraserDown)
            {
                double forX = (double)NotePanel.GetValue(Canvas.LeftProperty);
                if (forX > 960)
                {
                    eraserGrid.SetValue(Canvas.LeftProperty, (double)NotePanel.GetValue(Canvas.LeftProperty) - 220);
                    eraserGrid.SetValue(Canvas.TopProperty, 1080 - NotePanel.Height - (double)NotePanel.GetValue(Canvas.BottomProperty) - 500);
                    eraserGridBg.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_bg_right.png", UriKind.RelativeOrAbsolute));
                    eraserBg.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    eraserGrid.SetValue(Canvas.LeftProperty, (double)NotePanel.GetValue(Canvas.LeftProperty) - 90);
                    eraserGrid.SetValue(Canvas.TopProperty, 1080 - NotePanel.Height - (double)NotePanel.GetValue(Canvas.BottomProperty) - 500);
                    eraserGridBg.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_bg_left.png", UriKind.RelativeOrAbsolute));
                    eraserBg.HorizontalAlignment = HorizontalAlignment.Right;
                }
                eraserGrid.Visibility = Visibility.Visible;
                isImgEraserDown = false;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Touch version of ImgEraser_MouseDown: if the menu is open it closes, otherwise the flag
        /// is set so ImgEraser_TouchUp opens it.
        /// </summary>
        private void ImgEraser_TouchDown(object sender, TouchEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureTouch(e.TouchDevice);
            if (eraserGrid.Visibility == Visibility.Visible)
            {
                eraserGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                isImgEraserDown = true;
            }
            mainInkCanvas.releaseSelect(double.NaN, double.NaN, true);
            e.Handled = true;
        }

        /// <summary>
        /// Marking the touch-down handled keeps WPF from promoting this touch to a mouse press, so
        /// ReturnToBoard_MouseDown does not also run.
        /// </summary>
        private void ReturnToBoard_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
        private void ReturnToBoard_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            // Goes back to the board: maximizes the main window and hides this toolbar and
            // ControlDesk. Hiding goes through GetInstance, which creates an instance first if
            // none exists yet.
            MainWindow.GetInstance().WindowState = WindowState.Maximized;
            CloseAllSecondMenu();
            ControlDesk.GetInstance().Hide();
            ControlDesktopNotes.GetInstance().Hide();
        }

        private void ReturnToBoard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().WindowState = WindowState.Maximized;
            CloseAllSecondMenu();
            ControlDesk.GetInstance().Hide();
            ControlDesktopNotes.GetInstance().Hide();
        }

        /// <summary>
        /// Flashes the eraser entry's highlight for one second. Each touch makes its own timer, and
        /// MyTimerTickE stops that timer through sender.
        /// </summary>
        private void eraserImg_TouchDown(object sender, TouchEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureTouch(e.TouchDevice);
            eraserImgBg.Visibility = Visibility.Visible;
            DispatcherTimer dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(1);
            dt.Tick += new EventHandler(MyTimerTickE);
            dt.Start();
            e.Handled = true;
        }

        private void MyTimerTickE(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Stop();
            eraserImgBg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Touch path into eraser mode, run on release where the mouse path runs on press. It keeps
        /// the previous ink mode, starts the 3-second timer, switches to ERASER, and shows the pen
        /// icon as active.
        /// </summary>
        private void eraserImg_TouchUp(object sender, TouchEventArgs e)
        { 
            mainInkCanvas.ManualUpWhileChangeMode();
            mode = tempCim;//原画笔
            currentInkCanvas_selectDown();//开始计时
            tempCim = JalteLor.CustomEnum.CurrentInkMode.ERASER;
            ChangeMode(ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.ERASER);
            mainInkCanvas.CurrSettingMode = ZalvaLor.GardeFenInkCanvas.CurrentSettingMode.ERASER;
            Grid_SoftPen.Source = new BitmapImage(new Uri("img/1080P/desktop-pen-active.png", UriKind.Relative)); ;
            ImgEraser.Source = new BitmapImage(new Uri("img/1080P/desktop-eraser.png", UriKind.Relative));
            e.Handled = true;
        }

        /// <summary>
        /// 清空点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearImg_TouchDown(object sender, TouchEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureTouch(e.TouchDevice);
            clearImgBg.Visibility = Visibility.Visible;
            DispatcherTimer dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(1);
            dt.Tick += new EventHandler(MyTimerTickC);
            dt.Start();
            clearDownFlag = true;
            e.Handled = true;
        }

        private void MyTimerTickC(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Stop();
            clearImgBg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Touch version of clearImg_MouseUp: runs only after an armed press, then clears, records
        /// undo, empties redo, shows the toast, and returns the icons to the pen-active look.
        /// </summary>
        private void ClearImg_TouchUp(object sender, TouchEventArgs e)
        {
            
            if (!clearDownFlag)
                return;
            clearDownFlag = false;
            ((FrameworkElement)e.Source).ReleaseTouchCapture(e.TouchDevice);
            mainInkCanvas.clearAllContent();
            this.Dispatcher.Invoke(() =>
            {
                ZalvaLor.OperationClass.toolDef.AddUndo(  mainInkCanvas.currPathGrid.strokes,   mainInkCanvas.currPathGrid.imgList,   mainInkCanvas.currPathGrid.excel_grids,   mainInkCanvas.currPathGrid);
                currentInkCanvas_enableUndo();
                ZalvaLor.OperationClass.toolDef.CleanRedo();
            });
            ToastXaml.MyNotification.getInstence().showMessage("清屏成功");
            CloseAllSecondMenu();
            Grid_SoftPen.Source = new BitmapImage(new Uri("img/1080P/desktop-pen-active.png", UriKind.Relative)); ;
            ImgEraser.Source = new BitmapImage(new Uri("img/1080P/desktop-eraser.png", UriKind.Relative));

            e.Handled = true;
        }

        /// <summary>
        /// Touch toggle of the folded state between heights 45 and 275. Unlike Grid_MouseUp it does
        /// not check moveXDis or moveYDis first.
        /// </summary>
        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            ((FrameworkElement)e.Source).ReleaseTouchCapture(e.TouchDevice);
            CloseAllSecondMenu();
            if (codeTitle.Visibility == Visibility.Visible)
            {
                codeTitle.Visibility = Visibility.Hidden;
                MaxT.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_open.png", UriKind.RelativeOrAbsolute));
                NotePanel.Height = 45;
            }
            else
            {
                codeTitle.Visibility = Visibility.Visible;
                MaxT.Source = new BitmapImage(new Uri("/JalteLor;component/img/1080p/desktop_packup.png", UriKind.RelativeOrAbsolute));
                NotePanel.Height = 275;
            }
        }

        /// <summary>
        /// Captures the touch so the matching Grid_TouchUp arrives here, and marks it handled so it
        /// routes no further.
        /// </summary>
        private void Grid_TouchDown(object sender, TouchEventArgs e)
        {
            ((FrameworkElement)e.Source).CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }
        #endregion
    }
}
