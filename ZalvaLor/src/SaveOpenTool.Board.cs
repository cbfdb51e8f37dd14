/*
 * Writes the whiteboard content of a page file and reads it back, with the background settings
 * kept in a separate text file. Each Save method flattens its objects into lists and string-keyed
 * dictionaries. WriteSection then writes them as one length-prefixed section at the stream's
 * current position. Each Read method consumes exactly one section through ReadSection, so the Read
 * calls must come in the same order as the Save calls that wrote the sections. Reading rebuilds
 * WenLiImage and ControlFigure objects and puts them on the canvas's current page.
 */
namespace ZalvaLor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Web.Script.Serialization;
    using System.Windows;
    using System.Windows.Media;
    using RecFigureLib;

    /// <summary>
    /// The whiteboard's parts of a page file: texture prints and stock figures, each one section
    /// after the pictures (int32 length, then the section as UTF-16 JSON; length 0 when empty),
    /// and the background settings in a text file beside the page.
    /// </summary>
    public partial class SaveOpenTool
    {
        /// <summary>
        /// Writes the page's background as three lines: type ("color", "defaultImage",
        /// "customImage"), colour and picture path.
        /// </summary>
        public static void SaveBackConfig(string path, string type, string color, string imgPath)
        {
            // Null arguments become empty lines, so the file always has exactly three lines.
            File.WriteAllLines(path, new[] { type ?? string.Empty, color ?? string.Empty, imgPath ?? string.Empty });
        }

        /// <summary>Each texture stroke as a list of prints: picture URI, centre and size.</summary>
        public static void SaveWenLiImage(FileStream fs, List<List<WenLiImage>> wenLiList)
        {
            List<List<Dictionary<string, object>>> strokes = new List<List<Dictionary<string, object>>>();
            if (wenLiList != null)
            {
                foreach (List<WenLiImage> prints in wenLiList)
                {
                    List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                    foreach (WenLiImage print in prints)
                    {
                        // Only the width is stored as the size, because the WenLiImage constructor
                        // sets both width and height from that one value on load.
                        list.Add(new Dictionary<string, object>
                        {
                            { "Url", print.Url }, { "X", print.Center.X }, { "Y", print.Center.Y }, { "Size", print.Width },
                        });
                    }
                    strokes.Add(list);
                }
            }
            // A null or empty list writes length 0 instead of "[]", so ReadSection returns null. A
            // list holding only empty strokes has Count 1 and is still written as JSON.
            WriteSection(fs, strokes.Count == 0 ? null : strokes);
        }

        /// <summary>Each figure: kind, colours, handles, offset, transform and centre.</summary>
        public static void SaveFigure(FileStream fs, List<ControlFigure> figureList)
        {
            List<Dictionary<string, object>> figures = new List<Dictionary<string, object>>();
            if (figureList != null)
            {
                foreach (ControlFigure figure in figureList)
                {
                    // RenderTransform.Value flattens any transform, such as a group or a rotation,
                    // into one matrix, so ReadFigure always restores it as a MatrixTransform.
                    Matrix m = figure.RenderTransform.Value;
                    List<int> handles = new List<int>();
                    foreach (Visibility v in figure.HandleVisibilities)
                    {
                        // Each handle's visibility is stored as its enum number: Visible 0, Hidden
                        // 1, Collapsed 2.
                        handles.Add((int)v);
                    }
                    figures.Add(new Dictionary<string, object>
                    {
                        { "Kind", figure.Kind }, { "Fill", figure.FillColor }, { "Stroke", figure.StrokeColor },
                        { "Handles", handles }, { "OffsetX", figure.OffsetX }, { "OffsetY", figure.OffsetY },
                        { "Matrix", new[] { m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY } },
                        { "CenterX", figure.Center.X }, { "CenterY", figure.Center.Y },
                    });
                }
            }
            WriteSection(fs, figures.Count == 0 ? null : figures);
        }

        /// <summary>Reads the texture prints written by SaveWenLiImage onto the current page.</summary>
        public static void ReadWenLi(FileStream fs, GardeFenInkCanvas canvas)
        {
            // DeserializeObject returns JSON arrays as object arrays and JSON objects as
            // Dictionary<string, object>, and the casts here and below rely on that shape.
            IList strokes = ReadSection(fs) as IList;
            if (strokes == null)
            {
                return;
            }
            foreach (object stroke in strokes)
            {
                List<WenLiImage> prints = new List<WenLiImage>();
                foreach (Dictionary<string, object> print in (IList)stroke)
                {
                    // Passing a null bitmap makes WenLiImage load the picture again from the
                    // stored Url.
                    WenLiImage image = new WenLiImage((string)print["Url"], null,
                        new Point(Convert.ToDouble(print["X"]), Convert.ToDouble(print["Y"])), Convert.ToDouble(print["Size"]));
                    prints.Add(image);
                    // Each print goes both into the grid's children, for display, and into
                    // wenLiList, so that saving the page again finds it.
                    canvas.currPathGrid.Children.Add(image);
                }
                canvas.currPathGrid.wenLiList.Add(prints);
            }
        }

        /// <summary>Reads the figures written by SaveFigure onto the current page.</summary>
        public static void ReadFigure(FileStream fs, GardeFenInkCanvas canvas)
        {
            IList figures = ReadSection(fs) as IList;
            if (figures == null)
            {
                return;
            }
            foreach (Dictionary<string, object> f in figures)
            {
                IList handles = (IList)f["Handles"];
                // Exactly eight handle states are read. Any extra saved entries are ignored, and
                // the saved list must hold at least eight.
                Visibility[] v = new Visibility[8];
                for (int i = 0; i < 8; i++)
                {
                    v[i] = (Visibility)Convert.ToInt32(handles[i]);
                }
                ControlFigure figure = new ControlFigure((string)f["Kind"], (string)f["Fill"], (string)f["Stroke"],
                    v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], Convert.ToDouble(f["OffsetX"]), Convert.ToDouble(f["OffsetY"]));
                IList m = (IList)f["Matrix"];
                // The six numbers are read in SaveFigure's order: M11, M12, M21, M22, OffsetX,
                // OffsetY.
                figure.RenderTransform = new MatrixTransform(Convert.ToDouble(m[0]), Convert.ToDouble(m[1]), Convert.ToDouble(m[2]),
                    Convert.ToDouble(m[3]), Convert.ToDouble(m[4]), Convert.ToDouble(m[5]));
                figure.Center = new Point(Convert.ToDouble(f["CenterX"]), Convert.ToDouble(f["CenterY"]));
                canvas.PlaceFigure(figure);
            }
        }

        /// <summary>
        /// The length prefix counts bytes of UTF-16 text, not characters. For example, "[1]" is 3
        /// characters, written as 6 bytes with a header of 6.
        /// </summary>
        private static void WriteSection(FileStream fs, object content)
        {
            if (content == null)
            {
                // A zero length with no body marks an empty section, which ReadSection turns into
                // null.
                fs.Write(BitConverter.GetBytes(0), 0, 4);
                return;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(new JavaScriptSerializer().Serialize(content));
            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The section's JSON as JavaScriptSerializer reads it (lists are object arrays), or null when empty.</summary>
        private static object ReadSection(FileStream fs)
        {
            byte[] header = new byte[4];
            // A stream that ends before a full four-byte header reads as an empty section, so
            // nothing is added.
            if (fs.Read(header, 0, 4) < 4)
            {
                return null;
            }
            int length = BitConverter.ToInt32(header, 0);
            // A zero or negative length consumes only the header and yields null.
            if (length <= 0)
            {
                return null;
            }
            byte[] bytes = new byte[length];
            int read = 0;
            // The loop is needed because FileStream.Read can return fewer bytes than asked for. It
            // stops early at the end of the stream, and only the bytes actually read are decoded.
            while (read < length)
            {
                int n = fs.Read(bytes, read, length - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            return new JavaScriptSerializer().DeserializeObject(Encoding.Unicode.GetString(bytes, 0, read));
        }
    }
}
