/*
 * Acts as the teaching-tool palette. Clicking a tile creates a triangle, compass, ruler or
 * protractor control, connects its events to the main ink canvas, adds it to the main window's
 * tool panel and to a local list, and then hides the palette. The constructor subscribes to the
 * canvas's move, mouse-down and mouse-up events. Through these, the tools on screen follow canvas
 * offsets and stop taking hits while the canvas is drawn on, except a compass in the middle of a
 * stroke. The table tile opens an insert dialog, and the chosen row and column counts are scaled
 * to fit the window.
 */
using ZalvaLor;
using JalteLor.ToastXaml;
using RecFigureLib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Common;

namespace JalteLor
{
    /// <summary>
    /// ControlTeachTool.xaml 的交互逻辑
    /// </summary>
    public partial class ControlTeachTool : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Tools are added here when created; the canvas event handlers walk this list to move each
        /// tool or change its hit testing.
        /// </summary>
        List<UserControl> listControl = new List<UserControl>();

        /// <summary>
        /// Per-kind counters are passed to each new tool's constructor as its index. The
        /// post-increment gives the first tool of a kind 0, and the matching delete handler
        /// decrements the counter.
        /// </summary>
        int trangle1Num = 0;
        int trangle2Num = 0;
        int compassNum = 0;
        int rulerNum = 0;
        int protractorNum = 0;

        /// <summary>
        /// True from a compass's draw-down until its draw-up, so that canvas mouse-down leaves
        /// compasses clickable while one is drawing.
        /// </summary>
        bool IsCompassWrite = false;

        public ControlTeachTool()
        {
            InitializeComponent();
            // Each -= before its += keeps this instance's handler attached at most once to each
            // canvas event.
            MainWindow.GetInstance().mainInkCanvas.moveEvent -= mainInkCanvas_moveEvent;
            MainWindow.GetInstance().mainInkCanvas.moveEvent += mainInkCanvas_moveEvent;
            MainWindow.GetInstance().mainInkCanvas.mouseDownEvent -= mainInkCanvas_mouseDownEvent;
            MainWindow.GetInstance().mainInkCanvas.mouseDownEvent += mainInkCanvas_mouseDownEvent;
            MainWindow.GetInstance().mainInkCanvas.mouseUpEvent -= mainInkCanvas_mouseUpEvent;
            MainWindow.GetInstance().mainInkCanvas.mouseUpEvent += mainInkCanvas_mouseUpEvent;
        }

        void mainInkCanvas_mouseDownEvent()
        {
            foreach (UserControl uc in listControl)
            {
                // Non-compass tools are always disabled for hit testing; a compass is disabled
                // only when no compass stroke is in progress.
                if (!(uc is HiTeachToolLib.ControlCompass) || !IsCompassWrite)
                    uc.IsHitTestVisible = false;
            }
        }
        void mainInkCanvas_mouseUpEvent()
        {
            foreach (UserControl uc in listControl)
            {
                // Mouse-up re-enables hit testing on every tool without checking kind or compass
                // state.
                uc.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Forwards the canvas offset to each tool's own ToMove. Items of any other type in the
        /// list are skipped.
        /// </summary>
        void mainInkCanvas_moveEvent(double offetX, double offetY)
        {
            for (int i = 0; i < listControl.Count; i++)
            {
                UserControl uc = listControl[i];
                if (uc is Tool.ControlRuler)
                {
                    Tool.ControlRuler cr = uc as Tool.ControlRuler;
                    cr.ToMove(offetX, offetY);
                }
                else if (uc is Tool.ControlTriangle)
                {
                    Tool.ControlTriangle cr = uc as Tool.ControlTriangle;
                    cr.ToMove(offetX, offetY);
                }
                else if (uc is Tool.ControlProtractor)
                {
                    Tool.ControlProtractor cp = uc as Tool.ControlProtractor;
                    cp.ToMove(offetX, offetY);
                }
                else if (uc is HiTeachToolLib.ControlCompass)
                {
                    HiTeachToolLib.ControlCompass cc = uc as HiTeachToolLib.ControlCompass;
                    cc.ToMove(offetX, offetY);
                }
            }
        }

        private void ImgTeach_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each click toggles the tile grid between Visible and Collapsed.
            grid_teachTool.Visibility = grid_teachTool.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        //教具按钮按下事件
        private void TeachTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is expected to be a tile Grid whose x:Name selects the tool; an unmatched
            // name falls to default and only hides the palette.
            Grid tem = sender as Grid;
            switch (tem.Name)
            {
                case "grid_triangle1":
                    // Triangle kind 1 and kind 2 share one class and are told apart by the third
                    // argument, with separate counters.
                    Tool.ControlTriangle ct = new Tool.ControlTriangle(MainWindow.GetInstance().Width, MainWindow.GetInstance().Height, 1, trangle1Num++);
                    ct.deleteClick += Ct_deleteTriangleClick;

                    // Line-drawing events from the triangle are relayed to the canvas's toolPoint
                    // methods through the handlers below.
                    ct.drawLineDown += DrawLineDown;
                    ct.drawLineMove += DrawLineMove;
                    ct.drawLineUp += DrawLineUp;

                    listControl.Add(ct);
                    MainWindow.GetInstance().TeachTool_Parent.Children.Add(ct);
                    break;
                case "grid_triangle2":
                    Tool.ControlTriangle ct2 = new Tool.ControlTriangle(MainWindow.GetInstance().Width, MainWindow.GetInstance().Height, 2, trangle2Num++);
                    ct2.deleteClick += Ct_deleteTriangleClick;

                    ct2.drawLineDown += DrawLineDown;
                    ct2.drawLineMove += DrawLineMove;
                    ct2.drawLineUp += DrawLineUp;

                    listControl.Add(ct2);
                    MainWindow.GetInstance().TeachTool_Parent.Children.Add(ct2);
                    break;
                case "grid_compass":
                    HiTeachToolLib.ControlCompass cc = new HiTeachToolLib.ControlCompass(MainWindow.GetInstance().Width, MainWindow.GetInstance().Height, compassNum++);
                    cc.deleteClick += Cr_deleteCompassClick;
                    cc.drawCompassDown += DrawCompassDown;
                    cc.drawCompassMove += DrawCompassMove;
                    cc.drawCompassUp += DrawCompassUp;

                    listControl.Add(cc);
                    MainWindow.GetInstance().TeachTool_Parent.Children.Add(cc);
                    break;
                case "grid_ruler":
                    Tool.ControlRuler cr = new Tool.ControlRuler(MainWindow.GetInstance().Width, MainWindow.GetInstance().Height, rulerNum++);
                    cr.deleteClick += Cr_deleteRulerClick;
                    cr.drawLineDown += DrawLineDown;
                    cr.drawLineMove += DrawLineMove;
                    cr.drawLineUp += DrawLineUp;

                    listControl.Add(cr);
                    MainWindow.GetInstance().TeachTool_Parent.Children.Add(cr);
                    break;
                case "grid_protractor":
                    Tool.ControlProtractor cp = new Tool.ControlProtractor(MainWindow.GetInstance().Width, MainWindow.GetInstance().Height, protractorNum++);
                    // The protractor is wired only for deletion; it raises no drawing events here.
                    cp.deleteClick += Cr_deleteProtractorClick;

                    listControl.Add(cp);
                    MainWindow.GetInstance().TeachTool_Parent.Children.Add(cp);
                    break;
                case "grid_table":
                    // The table dialog opens only when the main window's graphic-mode flag is set;
                    // otherwise a notification asks the user to turn on smart shape recognition.
                    if (MainWindow.GetInstance().graphicModeFlag)
                    {
                        InsertExcelWindow win = InsertExcelWindow.GetInstance();
                        win.InsertExcel += OnInsertExcel;
                        win.Show();
                    }
                    else
                    {
                        MyNotification.getInstence().showMessage("请打开智能图形识别开关", false, false);
                    }
                    break;
                default:
                    break;
            }
            // The palette collapses after every tile, including the table tile and unmatched
            // names.
            Visibility = System.Windows.Visibility.Collapsed;
        }

        //Excel tool

        private void OnInsertExcel(int row, int col)
        {
            // If the grid at natural size fits the window, it is centred with square cells of the
            // constant side. Otherwise the axis that overflows more is fitted to 90% of that
            // window dimension with a 5% margin. For example, if the side were 50, 30 columns by 4
            // rows in a 1000x800 window give 1500x200.
            double excelWidth = col * GlobalConst.EXCEL_CELL_SIDE, excelHeight = row * GlobalConst.EXCEL_CELL_SIDE;
            if (excelWidth > MainWindow.GetInstance().Width || excelHeight > MainWindow.GetInstance().Height)
            {
                // Continuing the example, 1500/1000 = 1.5 beats 200/800 = 0.25, so width is
                // fitted. zoomRate = 1500/900 ≈ 1.667, height = 120, and cells are 900/30 = 30 by
                // 120/4 = 30. Top-left is (50, 340). Both sides divide by the same rate, so cells
                // stay square.
                if (excelWidth / MainWindow.GetInstance().Width > excelHeight / MainWindow.GetInstance().Height)
                {
                    double zoomRate = excelWidth / (MainWindow.GetInstance().Width * 0.9);
                    excelHeight /= zoomRate;
                    double cellWidth = MainWindow.GetInstance().Width * 0.9 / col, cellHeight = excelHeight / row;
                    Point topLeft = new Point(MainWindow.GetInstance().Width * 0.05, (MainWindow.GetInstance().Height - excelHeight) / 2);
                    MainWindow.GetInstance().mainInkCanvas.AddExcel(cellWidth, cellHeight, row, col, topLeft);
                }
                else
                {
                    // Equal ratios also take this branch, which fits the height to 90% and shrinks
                    // the width by the same rate.
                    double zoomRate = excelHeight / (MainWindow.GetInstance().Height * 0.9);
                    excelWidth /= zoomRate;
                    double cellWidth = excelWidth / col, cellHeight = MainWindow.GetInstance().Height * 0.9 / row;
                    Point topLeft = new Point((MainWindow.GetInstance().Width - excelWidth) / 2, MainWindow.GetInstance().Height * 0.05);
                    MainWindow.GetInstance().mainInkCanvas.AddExcel(cellWidth, cellHeight, row, col, topLeft);
                }
            }
            else
            {
                Point topLeft = new Point((MainWindow.GetInstance().Width - excelWidth) / 2, (MainWindow.GetInstance().Height - excelHeight) / 2);
                MainWindow.GetInstance().mainInkCanvas.AddExcel(GlobalConst.EXCEL_CELL_SIDE, GlobalConst.EXCEL_CELL_SIDE, row, col, topLeft);
            }
        }

        private void DrawCompassDown()
        {
            // Setting the flag first means any canvas mouse-down during the stroke leaves
            // compasses hit-testable.
            IsCompassWrite = true;
            MainWindow.GetInstance().mainInkCanvas.toolCompassDown();
        }

        private void DrawCompassMove(Geometry ge)
        {
            MainWindow.GetInstance().mainInkCanvas.toolCompassMove(ge);
        }

        /// <summary>
        /// The flag is cleared, the canvas's current mode is ended, and the bottom toolbar is moved
        /// to its select state. Only then are the finished geometry and its bounding box passed to
        /// toolCompassUp.
        /// </summary>
        private void DrawCompassUp(Geometry ge, double left, double top, double width, double height)
        {
            IsCompassWrite = false;

            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().WB_Bottom_Tool.eraserGrid.stopSelectEraserTimer();
            MainWindow.GetInstance().WB_Bottom_Tool.eraserGrid.selectImgDown();
            MainWindow.GetInstance().WB_Bottom_Tool.selectImgBg.Visibility = Visibility.Visible;
            MainWindow.GetInstance().WB_Bottom_Tool.ChangeThickness();
            MainWindow.GetInstance().mainInkCanvas.toolCompassUp(ge, left, top, width, height);
        }

        /// <summary>
        /// The line handlers pass each point unchanged to the canvas's matching down, move or up
        /// call.
        /// </summary>
        private void DrawLineDown(Point point)
        {
            MainWindow.GetInstance().mainInkCanvas.toolPointDown(point);
        }

        private void DrawLineMove(Point point)
        {
            MainWindow.GetInstance().mainInkCanvas.toolPointMove(point);
        }

        private void DrawLineUp(Point point)
        {
            MainWindow.GetInstance().mainInkCanvas.toolPointUp(point);
        }

        /// <summary>
        /// A triangleType of 1 decrements the kind-1 counter; any other value decrements the kind-2
        /// counter. The tool is then removed from the main window's panel.
        /// </summary>
        private void Ct_deleteTriangleClick(Tool.ControlTriangle ct, int triangleType)
        {
            if (triangleType == 1)
            {
                trangle1Num--;
            }
            else
            {
                trangle2Num--;
            }
            MainWindow.GetInstance().TeachTool_Parent.Children.Remove(ct);
            ct = null;
        }

        /// <summary>
        /// The ruler, compass and protractor delete handlers each decrement their own kind's
        /// counter and remove the control from the panel.
        /// </summary>
        private void Cr_deleteRulerClick(Tool.ControlRuler cr)
        {
            rulerNum--;
            MainWindow.GetInstance().TeachTool_Parent.Children.Remove(cr);
        }

        private void Cr_deleteCompassClick(HiTeachToolLib.ControlCompass cc)
        {
            compassNum--;
            MainWindow.GetInstance().TeachTool_Parent.Children.Remove(cc);
        }

        private void Cr_deleteProtractorClick(Tool.ControlProtractor cp)
        {
            protractorNum--;
            MainWindow.GetInstance().TeachTool_Parent.Children.Remove(cp);
        }
        /// <summary>
        /// Passes a point to the canvas the same way DrawLineMove does.
        /// </summary>
        private void Cr_drawLine(Point point)
        {
            MainWindow.GetInstance().mainInkCanvas.toolPointMove(point);
        }
    }
}
