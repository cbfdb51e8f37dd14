/*
 * A texture picker for the ink brush: each clickable grid in this control names one of six images
 * stored in the ZalvaLor assembly. One shared mouse handler maps the clicked grid's Name to a pack
 * URI, loads that image as a bitmap onto the main window's ink canvas, and records the URI there
 * too. It then hides the pen panel of the bottom toolbar.
 */
using System;
using ZalvaLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace JalteLor
{
    /// <summary>
    /// ControlBrushToolWenLiSelect.xaml 的交互逻辑
    /// </summary>
    public partial class ControlBrushToolWenLiSelect : UserControl 
    {
        public ControlBrushToolWenLiSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared handler for all texture grids; the sender must be a Grid whose Name matches one
        /// of the cases below.
        /// </summary>
        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            string url = "";
            switch (grid.Name)
            {
                case "Grid_tree":
                    url = "pack://application:,,,/ZalvaLor;component/img/texture_tree.png";
                    break;
                case "Grid_smile":
                    url = "pack://application:,,,/ZalvaLor;component/img/texture_smile.png";

                    break;
                case "Grid_pig":
                    url = "pack://application:,,,/ZalvaLor;component/img/texture_pig.png";

                    break;
                case "Grid_flower":
                    url = "pack://application:,,,/ZalvaLor;component/img/texture_flower.png";
                    break;
                case "Grid_heart":
                    url = "pack://application:,,,/ZalvaLor;component/img/texture_heart.png";
                    break;
                case "Grid_apple":
                    url = "pack://application:,,,/ZalvaLor;component/img/texture_apple.png";
                    break;
                default:
                    break;
            }
            //更新当前mainInkCanvas中的笔刷图片
            MainWindow.GetInstance().mainInkCanvas.WenLiBitmap = new BitmapImage(new Uri(url));
            // Keeps the URI next to the loaded bitmap, so the canvas holds both the image and its
            // source address.
            MainWindow.GetInstance().mainInkCanvas.WenLiUrl = url;
            // Collapses the pen panel in the bottom toolbar once a texture is picked.
            MainWindow.GetInstance().WB_Bottom_Tool.Brush_Pen.Visibility = Visibility.Collapsed;
    
        }
    }
}
