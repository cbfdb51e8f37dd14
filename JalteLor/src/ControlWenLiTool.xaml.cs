/*
 * Lets the user pick a texture by clicking one of several named grids. The clicked grid's name
 * picks a pack URI, which is loaded as a bitmap and stored, with the URI string, on the main
 * window's ink canvas. The picker then collapses itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace JalteLor
{
    /// <summary>
    /// ControlWenLiTool.xaml 的交互逻辑
    /// </summary>
    public partial class ControlWenLiTool : UserControl
    {
        public ControlWenLiTool()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is cast to Grid, so this handler expects to be attached to Grid elements. Its
        /// Name is matched exactly against the case labels.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            string strtype = "";
            switch (grid.Name)
            {
                case "Grid_tree":
                    {
                        // Pack URIs name resources compiled into the ZalvaLor assembly under its
                        // img folder.
                        strtype = "pack://application:,,,/ZalvaLor;component/img/texture_tree.png";
                        break;
                    }
                case "Grid_smile":
                    {
                        strtype = "pack://application:,,,/ZalvaLor;component/img/texture_smile.png";
                        break;
                    }
                case "Grid_pig":
                    {
                        strtype = "pack://application:,,,/ZalvaLor;component/img/texture_pig.png";
                        break;
                    }
                case "Grid_flower":
                    {
                        strtype = "pack://application:,,,/ZalvaLor;component/img/texture_flower.png";
                        break;
                    }
                case "Grid_heart":
                    {
                        strtype = "pack://application:,,,/ZalvaLor;component/img/texture_heart.png";
                        break;
                    }
                case "Grid_apple":
                    {
                        strtype = "pack://application:,,,/ZalvaLor;component/img/texture_apple.png";
                        break;
                    }
                default:
                    break;
            }

            // The bitmap is built before WenLiUrl is set, so if loading throws, the URL keeps its
            // previous value.
            MainWindow.GetInstance().mainInkCanvas.WenLiBitmap = new BitmapImage(new Uri(strtype));
            MainWindow.GetInstance().mainInkCanvas.WenLiUrl = strtype;
            // Collapsing hides the picker once a texture is chosen.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
