/*
 * A WPF user control that lets the user pick the brush size and colour for the main window's ink
 * canvas, and mirrors both on the preview path BezPath. Slider moves and clicks on the preset
 * swatches or the custom-colour slot all write to MainWindow's mainInkCanvas, and each one
 * branches on its strokeType, because the highlighter and diffusion types keep their own colour
 * and width. currentSelectColor is the state the handlers share, and addColorSelect holds the
 * custom slot Grid that was used last. addColor_MouseDown builds that slot, so it must run before
 * CustomColorBtn_MouseDown can read the slot's colour back. The Brush_Pen panel is set to 533 wide
 * while the colour editor grid is visible and to 276 while it is hidden.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace JalteLor
{
    /// <summary>
    /// ControlBrushToolColorSelect.xaml 的交互逻辑
    /// </summary>
    public partial class ControlBrushToolColorSelect : UserControl
    {
        /// <summary>
        /// 自定义颜色
        /// </summary>
        public Grid addColorSelect = new Grid();
        /// <summary>
        /// Holds the opaque colour chosen last; the half-transparent highlighter colour is derived
        /// from it each time and is not stored. It starts as white, so moving the slider before any
        /// swatch is clicked pushes white into HardColor or HighlighterColor.
        /// </summary>
        public Color currentSelectColor = Colors.White;
        public ControlBrushToolColorSelect()
        {
            InitializeComponent();
            // The handler is subscribed here in code rather than in XAML, so it runs on every
            // change of the slider value, including ones made from code.
            sliSize.ValueChanged += sliSize_ValueChanged;
        }
        private void sliSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            {
                // Set for every stroke type before the branches; a slider value of 20 gives a
                // ratio of 0.5.
                ZalvaLor.GardeFenInkCanvas.WidthRatio = e.NewValue / 40.0;
                if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.DiffusionStroke)
                {
                    // For diffusion the thickness is scaled by DefaultWidthRatio and halved, while
                    // HardWidth is the raw value plus 4 (10 gives 14). HardColor is also refreshed
                    // here from currentSelectColor.
                    MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = e.NewValue * ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio/2.0f;
                    MainWindow.GetInstance().mainInkCanvas.HardColor = currentSelectColor;
                    MainWindow.GetInstance().mainInkCanvas.HardWidth = e.NewValue+4;
                }
                else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.CalligraphyBrush)
                {
                    MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = e.NewValue * ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio / 2.0f;
                }
                else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.HyalineBrush)
                {
                    // For the highlighter, the drawing thickness and HighlighterWidth both get the
                    // value plus 4, so a slider value of 0 still draws 4 wide.
                    MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = e.NewValue + 4;
                    MainWindow.GetInstance().mainInkCanvas.HighlighterColor = currentSelectColor;
                    MainWindow.GetInstance().mainInkCanvas.HighlighterWidth = e.NewValue + 4;
                }
                else
                {
                    // Every other stroke type uses the raw slider value as its thickness.
                    MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = e.NewValue;
                }

                // The preview line is one sixth of the slider value, so 12 gives a thickness of 2.
                BezPath.StrokeThickness= e.NewValue / 6;
            }
        }
        /// <summary>
        /// 选择系统默认颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The rings are cleared first so that only the swatch clicked now shows the thin
            // highlight ring.
            colorBtnReset();
            MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Width = 276;
            Ellipse currenEleipse = sender as Ellipse;
            currenEleipse.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00fffc"));
            currenEleipse.StrokeThickness = 1;
            MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.selectColorGrid.Visibility = Visibility.Hidden;
            // The Tag string picks the hex colour. A tag not listed leaves currentSelectColor
            // unchanged, but the ring still moves and the old colour is applied again below.
            switch (currenEleipse.Tag.ToString())
            {
                case "LightWhite": currentSelectColor = (Color)ColorConverter.ConvertFromString("#FFFFFF");
                    break;
                case "LightBlack": currentSelectColor = (Color)ColorConverter.ConvertFromString("#000000");
                    break;
                case "orange": currentSelectColor = (Color)ColorConverter.ConvertFromString("#F6684F");
                    break;
                case "LightPurple": currentSelectColor = (Color)ColorConverter.ConvertFromString("#654DE1");
                    break;
                case "Pink": currentSelectColor = (Color)ColorConverter.ConvertFromString("#EDA99E");
                    break;
                case "yellow": currentSelectColor = (Color)ColorConverter.ConvertFromString("#FFEA73");
                    break;
                case "DarkYellow": currentSelectColor = (Color)ColorConverter.ConvertFromString("#E99406");
                    break;
                case "blue": currentSelectColor = (Color)ColorConverter.ConvertFromString("#0465F4");
                    break;
                case "purple": currentSelectColor = (Color)ColorConverter.ConvertFromString("#FE78D7");
                    break;
                case "LightRed": currentSelectColor = (Color)ColorConverter.ConvertFromString("#B64655");
                    break;
                case "LightBlue": currentSelectColor = (Color)ColorConverter.ConvertFromString("#00A0E9");
                    break;
                case "green": currentSelectColor = (Color)ColorConverter.ConvertFromString("#80C269");
                    break;
            }

            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.HyalineBrush)
            {
                MainWindow.GetInstance().mainInkCanvas.HighlighterColor = currentSelectColor;
                MainWindow.GetInstance().mainInkCanvas.HighlighterWidth = sliSize.Value + 4;
                // Color.ToString gives "#AARRGGBB", so Substring(3, 6) keeps RRGGBB and the "#80"
                // prefix sets alpha to 128; for example #FFF6684F becomes #80F6684F.
                // HighlighterColor itself stays opaque.
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = (Color)ColorConverter.ConvertFromString("#80" + currentSelectColor.ToString().Substring(3, 6));

                BezPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#80" + currentSelectColor.ToString().Substring(3, 6)));
            }
            else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.DiffusionStroke)
            {
                // Diffusion gets the opaque colour both as HardColor and as the drawing colour,
                // and HardWidth is synced to the current slider.
                MainWindow.GetInstance().mainInkCanvas.HardColor = currentSelectColor;
                MainWindow.GetInstance().mainInkCanvas.HardWidth = sliSize.Value + 4;
                BezPath.Stroke = new SolidColorBrush(currentSelectColor);
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = currentSelectColor;
            }
            else
            {
                BezPath.Stroke = new SolidColorBrush(currentSelectColor);
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = currentSelectColor;
            }
            // Marking the routed MouseDown as handled keeps handlers on ancestor elements from
            // also reacting to the click.
            e.Handled = true;
        }
        /// <summary>
        /// 当前选择调用调色板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomColorBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the custom slot's image toggles the colour editor, and the panel width
            // changes with it.
            if (MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.selectColorGrid.Visibility == Visibility.Visible)
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Width = 276;
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.selectColorGrid.Visibility = Visibility.Hidden;
            }
            else
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Width = 533;
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.selectColorGrid.Visibility = Visibility.Visible;
            }
            // The reset runs after the toggle, so the ring is redrawn whether the editor opens or
            // closes.
            colorBtnReset();
            Image con = sender as Image;
            // The clicked Image sits inside the custom slot Grid, which becomes the current
            // addColorSelect.
            addColorSelect = con.Parent as Grid;
            // Relies on the layout that addColor_MouseDown builds: an Ellipse at index 0 whose Tag
            // is a Color, with the Image after it.
            Ellipse selectEleipse = addColorSelect.Children[0] as Ellipse;

            selectEleipse.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00fffc"));
            selectEleipse.StrokeThickness = 4;
            currentSelectColor = (Color)selectEleipse.Tag;
            // The editor is loaded with the slot's colour so that further editing starts from it.
            MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.XAML_ColorEditor.SelectedColor = currentSelectColor;
            // A local is used so that the single assignment after the branches covers all stroke
            // types; only the highlighter branch changes it to the 0x80-alpha form.
            Color inkColor = currentSelectColor;
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.HyalineBrush)
            {
                MainWindow.GetInstance().mainInkCanvas.HighlighterColor = currentSelectColor;
                MainWindow.GetInstance().mainInkCanvas.HighlighterWidth = sliSize.Value + 4;
                inkColor = (Color)ColorConverter.ConvertFromString("#80" + currentSelectColor.ToString().Substring(3, 6));
                BezPath.Stroke = new SolidColorBrush(inkColor);
            }
            else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.DiffusionStroke)
            {
                MainWindow.GetInstance().mainInkCanvas.HardColor = currentSelectColor;
                MainWindow.GetInstance().mainInkCanvas.HardWidth = sliSize.Value + 4;
                BezPath.Stroke = new SolidColorBrush(currentSelectColor);
            }
            else
            {
                BezPath.Stroke = new SolidColorBrush(currentSelectColor);
            }

            MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = inkColor;
            e.Handled = true;
        }
        /// <summary>
        /// 还原色板颜色样式
        /// </summary>
        private void colorBtnReset()
        {
            // foreach casts each child of colorBtn to Grid, so every swatch cell there must be a
            // Grid.
            foreach (Grid item in colorBtn.Children)
            {
                if (item.Children.Count > 0)
                {
                    // ToString on a WPF Ellipse returns its type name, so this matches cells whose
                    // first child is an Ellipse; empty cells are skipped by the count check.
                    if (item.Children[0].ToString().Contains("Ellipse"))
                    {
                        Ellipse selectBtn = item.Children[0] as Ellipse;
                        // A thickness of 0 hides the ring, whatever the stroke colour.
                        selectBtn.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        selectBtn.StrokeThickness = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 添加颜色按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addColor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked Grid becomes the custom slot that CustomColorBtn_MouseDown later finds
            // through the image's Parent.
            Grid con = sender as Grid;
            addColorSelect = con;
            MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Width = 533;
            MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.selectColorGrid.Visibility = Visibility.Visible;
            Telerik.Windows.Controls.RadColorEditor col = MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.XAML_ColorEditor;
            colorBtnReset();
            // Clearing first rebuilds the slot with exactly two children, keeping the Ellipse at
            // index 0.
            addColorSelect.Children.Clear();
            Ellipse aa = new Ellipse();
            aa.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00fffc"));
            aa.StrokeThickness = 4;
            aa.VerticalAlignment = VerticalAlignment.Center;
            aa.HorizontalAlignment = HorizontalAlignment.Center;
            // FromRgb forces alpha to 255, dropping any alpha set in the editor. The Tag keeps
            // this Color for the cast in CustomColorBtn_MouseDown.
            aa.Tag = Color.FromRgb(col.SelectedColor.R, col.SelectedColor.G, col.SelectedColor.B);
            aa.Width = 38;
            aa.Height = 38;
            aa.Fill = new SolidColorBrush(Color.FromRgb(col.SelectedColor.R, col.SelectedColor.G, col.SelectedColor.B));
            currentSelectColor = Color.FromRgb(col.SelectedColor.R, col.SelectedColor.G, col.SelectedColor.B);
            addColorSelect.Children.Add(aa);
            Image bb = new Image();
            // The Image is added after the Ellipse, at the same 38 by 38 size, so it draws on top
            // and takes the clicks that follow.
            bb.Source = new BitmapImage(new Uri("img/1080P/custom_color_38x38.png", UriKind.Relative));
            bb.Width = 38;
            bb.Height = 38;
            // The handler is attached in code because this Image is created at run time; later
            // clicks toggle the editor and re-select this colour.
            bb.MouseDown += new MouseButtonEventHandler(CustomColorBtn_MouseDown);
            addColorSelect.Children.Add(bb);

            // Applies the new colour with the same three-way split by stroke type as the preset
            // swatches.
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.HyalineBrush)
            {

                MainWindow.GetInstance().mainInkCanvas.HighlighterColor = currentSelectColor;
                MainWindow.GetInstance().mainInkCanvas.HighlighterWidth = sliSize.Value + 4;
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = (Color)ColorConverter.ConvertFromString("#80" + currentSelectColor.ToString().Substring(3, 6));

                BezPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#80" + currentSelectColor.ToString().Substring(3, 6)));
            }
            else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.DiffusionStroke)
            {
                MainWindow.GetInstance().mainInkCanvas.HardColor = currentSelectColor;
                MainWindow.GetInstance().mainInkCanvas.HardWidth = sliSize.Value + 4;
                BezPath.Stroke = new SolidColorBrush(currentSelectColor);
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = currentSelectColor;
            }
            else
            {
                BezPath.Stroke = new SolidColorBrush(currentSelectColor);
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = currentSelectColor;
            }
        }
        /// <summary>
        /// The body is empty, so size changes have no effect here.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

    }

}
