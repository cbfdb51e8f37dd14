/*
 * Maps small int color indexes to WPF Colors and back, caching each result in a pair of HiMaps.
 * Indexes 48 to 51 are fixed built-in colors, a lazily built table of hex formats fills indexes 52
 * to 69, and any other index resolves to white. A color not seen before resolves to the first
 * cached index with an equal color, or else to 48. Both creators call CheckFormat first, so the
 * format table and the colors it registers exist before any search.
 */
using System.Windows.Media;
using Common;

namespace ZalvaLor.Util
{
    public class PointItemColor
    {
        public static readonly Color DEFAULT = Colors.White;

        public static readonly int DEFAULT_INDEX = 48;

        public static Color GetColor(int key)
        {
            return colorMap.GetValue(key);
        }

        public static int GetColorIndex(Color color)
        {
            return colorIndexMap.GetValue(color);
        }

        /// <summary>
        /// Runs only when colorIndexMap misses. CheckFormat may itself register the color through
        /// SetFormat, which is why the cache is checked again. Otherwise indexes 48 to 51 are
        /// forced into colorMap and its entries are scanned for an equal color; with no match, 48
        /// is returned and HiMap stores it, so that color keeps index 48 from then on.
        /// </summary>
        private static int OnCreateColorIndex(Color color)
        {
            CheckFormat();
            if(colorIndexMap.Exist(color))
            {
                return colorIndexMap.GetValue(color);
            }
            for (int fixedKey = 48; fixedKey <= 51; fixedKey++)
            {
                colorMap.GetValue(fixedKey);
            }
            foreach(int key in colorMap.Map.Keys)
            {
                if (colorMap.Map[key] == color)
                {
                    colorIndexMap.Add(color, key);
                    return key;
                }
            }
            return DEFAULT_INDEX;
        }

        /// <summary>
        /// Example: key 50 returns Black directly, while key 70 has no format, so FormatIndexes
        /// returns its empty-string default and colorMap caches White for 70.
        /// </summary>
        private static Color OnColorCreate(int key)
        {
            CheckFormat();

            switch (key)
            {
                case 48: return Colors.White;
                case 49: return Colors.Gray;
                case 50: return Colors.Black;
                case 51: return Colors.WhiteSmoke;
            }

            string format = FormatIndexes.GetValue(key);
            if (string.IsNullOrWhiteSpace(format))
            {
                return Colors.White;
            }
            return ColorUtil.Colors.GetColor(format);
        }

        private static HiMap<int, string> formatIndexes = null;
        private static HiMap<string, int> formats = null;

        private static HiMap<int, Color> colorMap = new HiMap<int, Color>(DEFAULT, OnColorCreate);
        private static HiMap<Color, int> colorIndexMap = new HiMap<Color, int>(DEFAULT_INDEX, OnCreateColorIndex);

        private static readonly object lockFormat = new object();

        /// <summary>
        /// Only the first caller builds the tables. HiMap runs creators outside its own lock, so
        /// InitFormat can write into colorMap and colorIndexMap without blocking on them.
        /// </summary>
        private static void CheckFormat()
        {
            lock (lockFormat)
            {
                if (null == formats)
                {
                    InitFormat();
                }
            }
        }

        private static void InitFormat()
        {
            formatIndexes = new HiMap<int, string>("", null);
            formats = new HiMap<string, int>(DEFAULT_INDEX, null);
            // Eighteen formats are registered at consecutive indexes from 52, so the last one
            // lands on 69.
            int index = 52;
            ///黑
            SetFormat(index, "#000000");
            index++;

            ///黄
            SetFormat(index, "#ffff00");
            index++;

            ///白
            SetFormat(index, "#ffffff");
            index++;

            ///浅蓝绿
            SetFormat(index, "#00fffc");
            index++;

            ///白-透明
            SetFormat(index, "#ddffffff");
            index++;

            ///2a3d66
            SetFormat(index, "#2a3d66");
            index++;

            ///333b54
            SetFormat(index, "#333b54");
            index++;

            ///34547d
            SetFormat(index, "#34547d");
            index++;

            ///044243
            SetFormat(index, "#044243");
            index++;

            ///726c92
            SetFormat(index, "#726c92");
            index++;

            ///bfc0b2
            SetFormat(index, "#bfc0b2");
            index++;

            ///ca1705
            SetFormat(index, "#ca1705");
            index++;

            ///5e5e5e
            SetFormat(index, "#5e5e5e");
            index++;

            ///359fef
            SetFormat(index, "#359fef");
            index++;

            ///e96425
            SetFormat(index, "#e96425");
            index++;

            ///3ea829
            SetFormat(index, "#3ea829");
            index++;

            ///c71cca
            SetFormat(index, "#c71cca");
            index++;

            ///#15171F
            SetFormat(index, "#15171F");
        }

        private static void SetFormat(int index, string format)
        {
            formatIndexes.Add(index, format);
            formats.Add(format, index);
            Color color = ColorUtil.Colors.GetColor(format);
            // An index or color that is already cached keeps its earlier value, so when two
            // indexes share a color, the reverse map keeps the first one.
            if (false == colorMap.Exist(index) )
            {
                colorMap.Add( index, color); 
            }

            if (false == colorIndexMap.Exist( color) )
            {
                colorIndexMap.Add( color, index); 
            }
        }

        private static HiMap<string, int> Formats
        {
            get
            {
                CheckFormat();
                return formats;
            }
        }

        private static HiMap<int, string> FormatIndexes
        {
            get
            {
                CheckFormat();
                return formatIndexes;
            }
        }
    }
}
