/*
 * Turns colour strings into Color values and SolidColorBrush objects, falls back to white for
 * blank input and caches results in HiMap instances. Brushes created from strings are built via
 * GetColor and also recorded by colour, so GetBrush(Color) can later return the same brush object.
 * A colour that was never recorded gets a new brush that is not cached.
 */
using System.Windows.Media;

namespace ZalvaLor.Util
{
    /// <summary>
    /// 颜色工具类
    /// </summary>
    public sealed class ColorUtil
    {
        public sealed class Colors
        {
            public static readonly System.Windows.Media.Color DEFAULT = System.Windows.Media.Colors.White;

            /// <summary>
            /// Created with White as its default and OnCreate as its creation callback; GetColor
            /// reads every lookup through it.
            /// </summary>
            private static HiMap<string, System.Windows.Media.Color> map = new HiMap<string, System.Windows.Media.Color>(
                DEFAULT, OnCreate);

            public static System.Windows.Media.Color GetColor(string format)
            {
                return map.GetValue(format);
            }

            private static System.Windows.Media.Color OnCreate(string format)
            {
                if (string.IsNullOrWhiteSpace(format))
                {
                    return DEFAULT;
                }
                // ColorConverter accepts colour names and hex forms such as #RRGGBB; text it
                // cannot parse makes it throw FormatException.
                return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(format);
            }
        }

        public static class Brush
        {
            public static readonly System.Windows.Media.SolidColorBrush DEFAULT = new System.Windows.Media.SolidColorBrush(ColorUtil.Colors.DEFAULT);
            private static HiMap<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush> mapByColor = new HiMap<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush>(
                DEFAULT, null);
            private static HiMap<string, System.Windows.Media.SolidColorBrush> map = new HiMap<string, System.Windows.Media.SolidColorBrush>(
                DEFAULT, OnCreate);

            public static System.Windows.Media.SolidColorBrush GetBrush(string format)
            {
                // Blank input returns the shared white brush directly, without a map lookup.
                if (string.IsNullOrWhiteSpace(format))
                {
                    return DEFAULT;
                }
                return map.GetValue(format);
            }

            public static System.Windows.Media.SolidColorBrush GetBrush(System.Windows.Media.Color color)
            {
                // A colour that is not yet cached gets a fresh brush that is not stored. The call
                // only seeds white, gray, black and white-smoke into the cache, so the first Gray
                // request returns a new brush and later requests return the cached one.
                if (mapByColor.Exist(color))
                {
                    return mapByColor.GetValue(color);
                }
                else
                {
                    AddDefaultColorToBrush();
                    return new System.Windows.Media.SolidColorBrush(color);
                }
            }

            private static void AddDefaultColorToBrush()
            {
                if (!mapByColor.Exist(ColorUtil.Colors.DEFAULT))
                {
                    mapByColor.Add(ColorUtil.Colors.DEFAULT, DEFAULT);
                }
                AddColorToBrush(System.Windows.Media.Colors.Gray);
                AddColorToBrush(System.Windows.Media.Colors.Black);
                AddColorToBrush(System.Windows.Media.Colors.WhiteSmoke);
            }

            private static void AddColorToBrush(System.Windows.Media.Color color)
            {
                if (!mapByColor.Exist(color))
                {
                    mapByColor.Add(color, new System.Windows.Media.SolidColorBrush(color));
                }
            }

            /// <summary>
            /// Records the new brush under its colour only if none is stored yet, so an earlier
            /// brush for that colour stays the one GetBrush(Color) returns.
            /// </summary>
            private static System.Windows.Media.SolidColorBrush OnCreate(string format)
            {
                System.Windows.Media.Color color = ColorUtil.Colors.GetColor(format);
                System.Windows.Media.SolidColorBrush result = new System.Windows.Media.SolidColorBrush(color);
                if (!mapByColor.Exist(color))
                {
                    mapByColor.Add(color, result);
                }
                return result;
            }
        }

    }
}
