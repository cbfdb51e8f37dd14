/*
 * Chooses one of three image paths, passed as the converter parameter, by screen mode and loads it
 * as a BitmapImage; conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Album.customXaml
{
    /// <summary>
    /// 画面模式转图标：参数为 { 全屏时, 裁剪时, 其他 } 三个图片路径
    /// </summary>
    public class CurrentScreenModeToImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] paths = (string[])parameter;
            ScreenMode mode = (ScreenMode)value;
            // FullScreen takes paths[0], Crop paths[1], and None or any other value paths[2].
            string path = mode == ScreenMode.FullScreen ? paths[0] : mode == ScreenMode.Crop ? paths[1] : paths[2];
            return new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
