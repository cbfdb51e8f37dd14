/*
 * Adds a shape figure, chosen by the pressed tile's name, centered in the main window. The
 * constructor binds a delegate to the main canvas's figure-adding method. The mouse handler builds
 * and centers the figure, switches the bottom toolbar from eraser to selection state, then passes
 * the figure to that delegate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RecFigureLib;

namespace JalteLor
{
    /// <summary>
    /// ControlShapeTool.xaml 的交互逻辑
    /// </summary>
    public partial class ControlShapeTool : UserControl
    {
        public delegate void AddFigureEventHandler(ControlFigure configure);

        private AddFigureEventHandler newFigure;

        public ControlShapeTool()
        {
            // Binding here requires the main window and its canvas to exist before this control is
            // constructed.
            newFigure = new AddFigureEventHandler(MainWindow.GetInstance().mainInkCanvas.AddSpecialFigure);
            InitializeComponent();
        }

        private void AddFigure_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.GetInstance().CloseAllSecondMenu();
            Grid grid = sender as Grid;
            // The pressed tile's Grid name picks the shape.
            ControlFigure configure = new ControlFigure(grid.Name, "#00FFFFFF", "#FFFFFF", Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, 0, 0);
            Matrix matrix = new Matrix();
            // Centers the figure: a window width of 1920 and a figure width of 200 give OffsetX
            // 860.
            matrix.OffsetX = (MainWindow.GetInstance().Width - configure.Width) / 2;
            matrix.OffsetY = (MainWindow.GetInstance().Height - configure.Height) / 2;
            MatrixTransform transform = new MatrixTransform();
            transform.Matrix = matrix;
            configure.RenderTransform = transform;
            configure.Center = new Point(MainWindow.GetInstance().Width / 2, MainWindow.GetInstance().Height / 2);
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().WB_Bottom_Tool.eraserGrid.stopSelectEraserTimer();
            MainWindow.GetInstance().WB_Bottom_Tool.eraserGrid.selectImgDown();
            MainWindow.GetInstance().WB_Bottom_Tool.selectImgBg.Visibility = Visibility.Visible;
            MainWindow.GetInstance().WB_Bottom_Tool.ChangeThickness();
            // The figure is added last, after the toolbar state changes above.
            newFigure.Invoke(configure);
        }
    }
}
