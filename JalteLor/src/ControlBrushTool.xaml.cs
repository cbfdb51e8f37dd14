/*
 * A pen picker that lets the user choose among soft, hard, highlighter, textured and emphasis
 * pens, and pushes the chosen pen's colour and width onto the main window's ink canvas. Each pen
 * has its own ControlBrushToolColorSelect panel, which holds its current colour, a size slider and
 * a preview path. A click on a pen's tab shows only that pen's panel and marks the tab. It then
 * sets the canvas's static mode flags and per-pen values, switches strokeType and calls ChangePen.
 * The colour editor built in the constructor feeds SelectedColorChanged, which uses the canvas's
 * current strokeType to decide which pen panel gets the new colour. All state lives on the canvas
 * reached through MainWindow.GetInstance(), so the main window and its canvas must exist before
 * this control is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
namespace JalteLor
{
    /// <summary>
    /// 画笔控件
    /// </summary>
    public partial class ControlBrushTool : UserControl
    {
        /// <summary>
        /// Created in the constructor, not in XAML. It is placed into selectColorGrid only at the
        /// end of construction.
        /// </summary>
        public RadColorEditor XAML_ColorEditor;
        public ControlBrushTool()
        {
            // InitializeComponent must run first, because the pen panels and selectColorGrid used
            // below are created by the markup.
            this.InitializeComponent();

            XAML_ColorEditor = new RadColorEditor();
            // The section flags are combined bitwise, so only the colour-mode panel and the hex
            // input are enabled.
            XAML_ColorEditor.ActiveSections = Telerik.Windows.Controls.ColorEditor.ActiveSectionTypes.ColorModesPanel | Telerik.Windows.Controls.ColorEditor.ActiveSectionTypes.HexadecimalInput;
            XAML_ColorEditor.Width = 256;
            XAML_ColorEditor.Height = 375;
            // The start colour is set before the handler is attached, so this assignment does not
            // route green into any pen panel.
            XAML_ColorEditor.SelectedColor = Color.FromRgb(0,128,0);
            XAML_ColorEditor.SelectedColorChanged += new EventHandler<Telerik.Windows.Controls.ColorEditor.ColorChangeEventArgs>(SelectedColorChanged);
            XAML_ColorEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // Starting colours per pen: soft and hard start white, emphasis red and highlighter
            // yellow. The textured pen gets none, because no code here reads a colour for it.
            Soft_Control.currentSelectColor = Colors.White;
            Strong_Control.currentSelectColor = Colors.White;
            Emhasis_Control.currentSelectColor = Colors.Red;
            Light_Control.currentSelectColor = Colors.Yellow;
            //变量初始化
            MainWindow.GetInstance().mainInkCanvas.strokeType = ZalvaLor.CustomStrokes.StrokeType.Soft;
            // Sets the starting pen directly, without going through Grid_Soft_MouseDown, so
            // WidthRatio and inkDrawingColor are not touched here.
            MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = 20;
            selectColorGrid.Children.Add(XAML_ColorEditor);
        }

        /// <summary>
        /// Sends an editor colour change to the panel of the pen now active on the canvas. It
        /// updates that panel's swatch, stored colour and preview stroke, and the canvas's drawing
        /// colour. The colour is rebuilt from R, G and B alone, so any alpha chosen in the editor
        /// is dropped and the result is fully opaque.
        /// </summary>
        private void SelectedColorChanged(object sender, Telerik.Windows.Controls.ColorEditor.ColorChangeEventArgs e)
        {
            #region
             ControlBrushToolColorSelect colorSelect ;
            // The textured pen and any other stroke type fall through to the return, so colour
            // changes are ignored while such a pen is active.
            if (MainWindow.GetInstance().mainInkCanvas.strokeType ==ZalvaLor.CustomStrokes.StrokeType.Soft)
            {
                colorSelect = Soft_Control;
            }
            else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Hard)
            {
                colorSelect = Strong_Control;
            }
            else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Highlighter)
            {
                colorSelect = Light_Control;
            }
            else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.EmphasisHard)
            {
                colorSelect = Emhasis_Control;
            }
            else
            {
                return;
            }
            // When addColorSelect has no children, nothing is updated. Otherwise the first child
            // is read as the Ellipse swatch, and its Tag stores the same Color as its Fill brush.
            if (colorSelect.addColorSelect.Children.Count != 0)
            {
                Ellipse ellipse = colorSelect.addColorSelect.Children[0] as Ellipse;
                ellipse.Fill = new SolidColorBrush(Color.FromRgb(e.Color.R, e.Color.G, e.Color.B)); ;
                ellipse.Tag = Color.FromRgb(e.Color.R, e.Color.G, e.Color.B);
               colorSelect.currentSelectColor = Color.FromRgb(e.Color.R, e.Color.G, e.Color.B);
                // These two lines set the general values. The branches below overwrite them for
                // the highlighter and assign the same values again for the other pens.
                MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = colorSelect.currentSelectColor;
                colorSelect.BezPath.Stroke = new SolidColorBrush(colorSelect.currentSelectColor);
              if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Highlighter)
              {
                  // The highlighter's own colour and width take the editor colour and the current
                  // slider value plus 4.
                  MainWindow.GetInstance().mainInkCanvas.HighlighterColor = colorSelect.currentSelectColor;
                  MainWindow.GetInstance().mainInkCanvas.HighlighterWidth = colorSelect.sliSize.Value + 4;
                  // Color.ToString() yields #AARRGGBB, and Substring(3, 6) drops the # and the
                  // alpha pair. For example, #FFFFFF00 becomes #80FFFF00, a half-transparent ink
                  // colour, while HighlighterColor keeps the opaque one.
                  MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = (Color)ColorConverter.ConvertFromString("#80" + colorSelect.currentSelectColor.ToString().Substring(3, 6));
                  colorSelect.BezPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#80" + colorSelect.currentSelectColor.ToString().Substring(3, 6)));
              }
              else if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Hard)
              {
                  // The canvas keeps its own copy of the hard pen's colour and width. The width
                  // here is slider + 4, matching Grid_Strong_MouseDown.
                  MainWindow.GetInstance().mainInkCanvas.HardColor = colorSelect.currentSelectColor;
                  MainWindow.GetInstance().mainInkCanvas.HardWidth = colorSelect.sliSize.Value + 4;
                  colorSelect.BezPath.Stroke = new SolidColorBrush(colorSelect.currentSelectColor);
                  MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = colorSelect.currentSelectColor;
              }
              else
              {
                  // Soft and emphasis pens take the opaque colour for both the preview and the
                  // ink.
                  colorSelect.BezPath.Stroke = new SolidColorBrush( colorSelect.currentSelectColor);
                  MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = colorSelect.currentSelectColor;
              }
               
            }
        }
        #endregion
        /// <summary>
        /// 柔软画笔点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Soft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the pen that is already active only hides WB_Bottom_Tool.Brush_Pen and
            // returns, leaving every setting as it is. Each pen handler begins with this same
            // check for its own stroke type.
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Soft)
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Visibility = Visibility.Hidden;
                return;
            }

            // The fixed width of 276 and the hidden selectColorGrid put the colour editor out of
            // view, and then only the soft panel is shown.
            this.Width = 276;
            selectColorGrid.Visibility = Visibility.Hidden;
            Soft_Control.Visibility = Visibility.Visible;
            Strong_Control.Visibility = Visibility.Hidden;
            Light_Control.Visibility = Visibility.Hidden;
            Grain_Control.Visibility = Visibility.Hidden;
            Emhasis_Control.Visibility = Visibility.Hidden;
            //画笔属性调整
            Grid_Soft.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30ffffff")); ;
            Grid_Strong.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Light.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Grain.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Emphasis.Background = new SolidColorBrush(Colors.Transparent);
            //画笔模式切换
            ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = true;
            ZalvaLor.GardeFenInkCanvas.EraserAndWriteMode = true;
            MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = Soft_Control.currentSelectColor;
            // The soft thickness is the raw slider value, and WidthRatio divides it by 40. For
            // example, a slider value of 20 gives a ratio of 0.5.
            MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = Soft_Control.sliSize.Value;
            ZalvaLor.GardeFenInkCanvas.WidthRatio = Soft_Control.sliSize.Value / 40;
            // ManualUpWhileChangeMode runs before strokeType changes, so it still sees the
            // previous pen. ChangePen runs last, after the new type is in place.
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().mainInkCanvas.strokeType = ZalvaLor.CustomStrokes.StrokeType.Soft;
            MainWindow.GetInstance().ChangePen();
            // Marking the event handled stops the mouse-down from bubbling further up the element
            // tree.
            e.Handled = true;
        }

        /// <summary>
        /// 强调画笔点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Strong_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Hard)
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Visibility = Visibility.Hidden;
                return;
            }
            this.Width = 276;
            selectColorGrid.Visibility = Visibility.Hidden; 
            Soft_Control.Visibility = Visibility.Hidden;
            Strong_Control.Visibility = Visibility.Visible;
            Light_Control.Visibility = Visibility.Hidden;
            Grain_Control.Visibility = Visibility.Hidden;
            Emhasis_Control.Visibility = Visibility.Hidden;
            //画笔属性调整
            Grid_Soft.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Strong.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30ffffff")); 
            Grid_Light.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Grain.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Emphasis.Background = new SolidColorBrush(Colors.Transparent);
            //画笔模式切换
            ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = false;
            ZalvaLor.GardeFenInkCanvas.EraserAndWriteMode = true;  
            MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = Strong_Control.currentSelectColor;
            // The ink thickness is derived rather than taken from the slider. A slider value of 16
            // gives (16 + 4) * DefaultWidthRatio / 2 = 10 * DefaultWidthRatio, while HardWidth
            // keeps the plain 20.
            MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = (Strong_Control.sliSize.Value + 4) * ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio / 2;
            MainWindow.GetInstance().mainInkCanvas.HardColor = Strong_Control.currentSelectColor;
            MainWindow.GetInstance().mainInkCanvas.HardWidth = Strong_Control.sliSize.Value + 4;
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().mainInkCanvas.strokeType = ZalvaLor.CustomStrokes.StrokeType.Hard;
            MainWindow.GetInstance().ChangePen();
            e.Handled = true;
        }

        /// <summary>
        /// 荧光笔点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Light_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Highlighter)
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Visibility = Visibility.Hidden;
                return;
            }
            this.Width = 276;
            selectColorGrid.Visibility = Visibility.Hidden;
            Soft_Control.Visibility = Visibility.Hidden;
            Strong_Control.Visibility = Visibility.Hidden;
            Light_Control.Visibility = Visibility.Visible;
            Grain_Control.Visibility = Visibility.Hidden;
            Emhasis_Control.Visibility = Visibility.Hidden;
            //画笔属性调整
            Grid_Soft.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Strong.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Light.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30ffffff"));
            Grid_Grain.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Emphasis.Background = new SolidColorBrush(Colors.Transparent);
            //画笔模式切换
            ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = false;
            ZalvaLor.GardeFenInkCanvas.EraserAndWriteMode = true;
            // The ink colour is the half-alpha form of the panel colour, built the same way as in
            // SelectedColorChanged. HighlighterColor below keeps the opaque colour.
            MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = ((Color)ColorConverter.ConvertFromString("#80" + Light_Control.currentSelectColor.ToString().Substring(3, 6)));
            // The thickness and HighlighterWidth both use slider + 4, and WidthRatio uses slider /
            // 40, as for the soft pen.
            MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = Light_Control.sliSize.Value + 4;
            ZalvaLor.GardeFenInkCanvas.WidthRatio = Light_Control.sliSize.Value / 40;
            MainWindow.GetInstance().mainInkCanvas.HighlighterColor = Light_Control.currentSelectColor;
            MainWindow.GetInstance().mainInkCanvas.HighlighterWidth = Light_Control.sliSize.Value + 4;           
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().mainInkCanvas.strokeType = ZalvaLor.CustomStrokes.StrokeType.Highlighter;
            MainWindow.GetInstance().ChangePen();
            e.Handled = true;
        }

        /// <summary>
        /// 粗糙笔点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Grain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.Texture)
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Visibility = Visibility.Hidden;
                return;
            }
            this.Width = 276;
            selectColorGrid.Visibility = Visibility.Hidden;
            Soft_Control.Visibility = Visibility.Hidden;
            Strong_Control.Visibility = Visibility.Hidden;
            Light_Control.Visibility = Visibility.Hidden;
            Grain_Control.Visibility = Visibility.Visible;
            Emhasis_Control.Visibility = Visibility.Hidden;
            //画笔属性调整
            Grid_Soft.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Strong.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Light.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Grain.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30ffffff"));
            Grid_Emphasis.Background = new SolidColorBrush(Colors.Transparent);
            //画笔模式切换
            ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = false;
            ZalvaLor.GardeFenInkCanvas.EraserAndWriteMode = true; 
            // No colour is pushed for the textured pen, and WidthRatio is not set, so the canvas
            // keeps the previous pen's values for both. Here ManualUpWhileChangeMode runs before
            // the thickness is reset to a fixed 20, not after it as in the other handlers.
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = 20;
            MainWindow.GetInstance().mainInkCanvas.strokeType = ZalvaLor.CustomStrokes.StrokeType.Texture;
            MainWindow.GetInstance().ChangePen();
            e.Handled = true;
        }

        /// <summary>
        /// 重点笔点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Emphasis_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.GetInstance().mainInkCanvas.strokeType == ZalvaLor.CustomStrokes.StrokeType.EmphasisHard)
            {
                MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Visibility = Visibility.Hidden;
                return;
            }
            this.Width = 276;
            selectColorGrid.Visibility = Visibility.Hidden;
            Soft_Control.Visibility = Visibility.Hidden;
            Strong_Control.Visibility = Visibility.Hidden;
            Light_Control.Visibility = Visibility.Hidden;
            Grain_Control.Visibility = Visibility.Hidden;
            Emhasis_Control.Visibility = Visibility.Visible;
             //画笔属性调整
            Grid_Soft.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Strong.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Light.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Grain.Background = new SolidColorBrush(Colors.Transparent);
            Grid_Emphasis.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30ffffff")); ;
            //画笔模式切换
            ZalvaLor.GardeFenInkCanvas.SoftWriteModeFlag = false;
            // EraserAndWriteMode is static on GardeFenInkCanvas. Only the emphasis pen turns it
            // off, and every other pen turns it back on.
            ZalvaLor.GardeFenInkCanvas.EraserAndWriteMode = false;
            MainWindow.GetInstance().mainInkCanvas.inkDrawingColor = Emhasis_Control.currentSelectColor;
            // The thickness is derived as for the hard pen, but HardColor and HardWidth are left
            // alone, so the canvas's hard-pen settings survive a switch to emphasis.
            MainWindow.GetInstance().mainInkCanvas.inkDrawingThickness = (Emhasis_Control.sliSize.Value+4) * ZalvaLor.GardeFenInkCanvas.DefaultWidthRatio/2;
            MainWindow.GetInstance().mainInkCanvas.ManualUpWhileChangeMode();
            MainWindow.GetInstance().mainInkCanvas.strokeType = ZalvaLor.CustomStrokes.StrokeType.EmphasisHard;
            MainWindow.GetInstance().ChangePen();

           
            e.Handled = true;
        }

        private void UCC_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
        }
    }
}
