using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZalvaLor
{
    /// <summary>
    /// One print of the texture brush: the brush picture, centred on a point of the stroke. A
    /// texture stroke is the list of its prints (PathGrid.wenLiList holds one list per stroke).
    /// </summary>
    public class WenLiImage : Image
    {
        /// <summary>Pack URI of the brush picture, kept so a saved page can load it again.</summary>
        public string Url;

        public Point Center;

        public WenLiImage(string url, BitmapImage bitmap, Point center, double size)
        {
            Url = url;
            Center = center;
            Source = bitmap ?? new BitmapImage(new System.Uri(url));
            Width = size;
            Height = size;
            Stretch = System.Windows.Media.Stretch.Uniform;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            IsHitTestVisible = false;
            Margin = new Thickness(center.X - size / 2, center.Y - size / 2, 0, 0);
        }
    }
}
