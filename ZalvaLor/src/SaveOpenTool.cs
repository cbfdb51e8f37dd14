/*
 * Writes and reads the sections of a saved board on a `FileStream`: the background name, the Excel
 * grids, the images and the stroke metadata. `ReadStroke` also loads the ink itself and rebuilds
 * each stroke by type. Apart from the fixed 80-byte background block, every section is framed by
 * 4-byte `BitConverter` integers, either a present flag with a count or a byte length where 0
 * means empty. Text is JSON from `JavaScriptSerializer`, encoded as UTF-16. There are no section
 * markers, so each reader must consume exactly what its writer produced, in the same order.
 * Otherwise every later read starts at the wrong offset. Stroke metadata is keyed by the stroke's
 * position in its collection as a string, and the reading side matches it back by that same
 * position. Every length or count taken from the file goes through `CheckLength` before it is used
 * to allocate or loop.
 */
namespace ZalvaLor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Imaging;
    using System.Windows.Media;
    using System.Windows;

    public partial class SaveOpenTool
    {
        /// <summary>
        /// Writes the UTF-16 text NUL-padded into an 80-byte block. ReadBackGround reads a fixed
        /// 80-byte block (40 chars) and cuts it at the first NUL, so what follows in the file must
        /// line up with that block.
        /// </summary>
        public static void SaveBackGround(FileStream fs, PathGrid pathGrid)
        {
            string BackGround = pathGrid.BackgroundManage.ToString();
            // With UTF-16 each character takes 2 bytes. For example "Grid" becomes 8 bytes, and
            // the remaining 72 bytes of the block stay zero.
            byte[] bytes = Encoding.Unicode.GetBytes(BackGround);
            byte[] block = new byte[80];
            // Anything past 80 bytes is dropped, and exactly 80 bytes are written whatever the
            // input length.
            Array.Copy(bytes, block, Math.Min(bytes.Length, 80));
            fs.Write(block, 0, 80);
        }

        /// <summary>
        /// Section layout: an int flag (0 for no grids, 1 for grids), then, only when the flag is
        /// 1, the grid count and each grid in turn. `ReadExcelGrid` stops after reading a 0 flag.
        /// </summary>
        public static void SaveExcelGrid(FileStream fs, List<ExcelGrid> excelGrid)
        {
            byte[] bytes = null;

            if (excelGrid.Count == 0)
            {
                bytes = BitConverter.GetBytes(0);
                fs.Write(bytes, 0, 4);
            }
            else
            {
                bytes = BitConverter.GetBytes(1);
                fs.Write(bytes, 0, 4);

                bytes = BitConverter.GetBytes(excelGrid.Count);
                fs.Write(bytes, 0, 4);

                for (int i = 0; i < excelGrid.Count; i++)
                {
                    SaveExcelGrid(fs, excelGrid[i]);
                }
            }
        }

        /// <summary>
        /// One grid is written as five length-prefixed blocks, in order: the grid JSON (position,
        /// size, colour, border width), the row heights, the column widths, the stroke metadata and
        /// the ink. An empty block is a lone 0 length. `ReadExcelGridEach` reads these blocks in
        /// the same order.
        /// </summary>
        private static void SaveExcelGrid(FileStream fs, ExcelGrid excelGrid)
        {
            ExcelGridTool tool = new ExcelGridTool(excelGrid.Left_top,
                excelGrid.MWidth, excelGrid.MHeight, excelGrid.MColor, excelGrid.MBoardWidth);
            string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(tool);
            byte[] bytes = Encoding.Unicode.GetBytes(json);
            // The prefix counts bytes, not characters. For example the JSON {"a":1} is 7
            // characters, so the prefix is 14.
            byte[] headerByte = BitConverter.GetBytes(bytes.Length);
            fs.Write(headerByte, 0, 4);
            fs.Write(bytes, 0, bytes.Length);

            byte[] t;

            //保存行高信息
            if (excelGrid.rowHeightList.Count > 0)
            {
                // Row heights are a JSON list of doubles. On load, entry 0 resizes the first row
                // and each later entry inserts a row.
                string json_t = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(excelGrid.rowHeightList);
                byte[] bytes_t = Encoding.Unicode.GetBytes(json_t);
                byte[] headerByte_t = BitConverter.GetBytes(bytes_t.Length);
                fs.Write(headerByte_t, 0, 4);
                fs.Write(bytes_t, 0, bytes_t.Length);
            }
            else
            {
                // A zero length stands for an empty list, so the reader skips this block.
                t = BitConverter.GetBytes(0);
                fs.Write(t, 0, 4);
            }

            //保存列宽信息
            if (excelGrid.colWidthList.Count > 0)
            {
                string json_t = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(excelGrid.colWidthList);
                byte[] bytes_t = Encoding.Unicode.GetBytes(json_t);
                byte[] headerByte_t = BitConverter.GetBytes(bytes_t.Length);
                fs.Write(headerByte_t, 0, 4);
                fs.Write(bytes_t, 0, bytes_t.Length);
            }
            else
            {
                t = BitConverter.GetBytes(0);
                fs.Write(t, 0, 4);
            }
            
            //保存笔迹信息
            SaveExcelGridStroke(fs, excelGrid.strokes);
        }

        /// <summary>
        /// Writes two blocks: the per-stroke metadata (touch sizes, row index, column index) as
        /// JSON, then the ink as a base64 string. The reader pairs the nth stroke of the ink with
        /// metadata key "n".
        /// </summary>
        private static void SaveExcelGridStroke(FileStream fs, StrokeCollection strokes)
        {
            byte[] bytes = null;

            if (strokes.Count > 0)
            {
                Dictionary<string, ExcelStrokeTool> exceStrokeList = new Dictionary<string, ExcelStrokeTool>();
                // `i` counts every stroke, including non-`MyStroke` ones, so keys keep each
                // stroke's position. For example a collection of [MyStroke, other, MyStroke] gives
                // the keys "0" and "2".
                int i = 0;
                foreach (Stroke stroke in strokes)
                {
                    if (stroke is MyStroke)
                    {
                        MyStroke tempStroke = stroke as MyStroke;
                        ExcelStrokeTool excelStrokeTool = new ExcelStrokeTool(tempStroke.tpSizeList, tempStroke.RowIndex, tempStroke.ColIndex);
                        exceStrokeList.Add(i.ToString(), excelStrokeTool);
                    }

                    i++;

                }

                // If no stroke is a `MyStroke`, the dictionary is empty but is still written as
                // "{}" with a nonzero length.
                string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(exceStrokeList);
                byte[] bytes_t = Encoding.Unicode.GetBytes(json);
                byte[] headerByte_t = BitConverter.GetBytes(bytes_t.Length);
                fs.Write(headerByte_t, 0, 4);
                fs.Write(bytes_t, 0, bytes_t.Length);
            }
            else
            {
                bytes = BitConverter.GetBytes(0);
                fs.Write(bytes, 0, 4);
            }

            //保存笔迹
            if (strokes.Count > 0)
            {
                //序列化
                StrokeCollectionConverter converter = new StrokeCollectionConverter();
                // `StrokeCollectionConverter` turns the whole collection into base64 text of its
                // ink data. The reader turns it back with `ConvertFrom` on the same converter
                // type.
                string base64string = (string)converter.ConvertTo(strokes, typeof(string));

                //转换为二进制字节
                byte[] bytes_t = Encoding.Unicode.GetBytes(base64string);

                //写入字节流
                byte[] headerByte = BitConverter.GetBytes(bytes_t.Length);
                fs.Write(headerByte, 0, 4);
                fs.Write(bytes_t, 0, bytes_t.Length);

            }
            else
            {
                bytes = BitConverter.GetBytes(0);
                fs.Write(bytes, 0, 4);
            }
        }

        /// <summary>
        /// Image section: a flag and a count, then for each image four ints (left, top, width,
        /// height), six doubles of the render-transform matrix and a length-prefixed encoded image.
        /// That is 16 + 48 = 64 bytes before each image's length prefix. `ReadImg` reads the fields
        /// in this order.
        /// </summary>
        public static void SaveImg(FileStream fs, List<ImgClass> imglist)
        {
            try
            {
                byte[] bytes = null;

                if (imglist == null || imglist.Count == 0)
                {
                    bytes = BitConverter.GetBytes(0);
                    fs.Write(bytes, 0, 4);
                }
                else
                {
                    bytes = BitConverter.GetBytes(1);
                    fs.Write(bytes, 0, 4);

                    bytes = BitConverter.GetBytes(imglist.Count);
                    fs.Write(bytes, 0, 4);

                    for (int i = 0; i < imglist.Count; i++)
                    {
                        // Margins and sizes are cast to int, which drops fractions. For example a
                        // left margin of 12.7 is saved as 12.
                        bytes = BitConverter.GetBytes((int)imglist[i].Img.Margin.Left);
                        fs.Write(bytes, 0, 4);

                        bytes = BitConverter.GetBytes((int)imglist[i].Img.Margin.Top);
                        fs.Write(bytes, 0, 4);

                        bytes = BitConverter.GetBytes((int)imglist[i].Img.Width);
                        fs.Write(bytes, 0, 4);

                        bytes = BitConverter.GetBytes((int)imglist[i].Img.Height);
                        fs.Write(bytes, 0, 4);

                        // These six values are the full affine matrix from
                        // `RenderTransform.Value`. `ReadImg` rebuilds a `MatrixTransform` from
                        // them in the same order.
                        bytes = BitConverter.GetBytes(imglist[i].Img.RenderTransform.Value.M11);
                        fs.Write(bytes, 0, 8);

                        bytes = BitConverter.GetBytes(imglist[i].Img.RenderTransform.Value.M12);
                        fs.Write(bytes, 0, 8);

                        bytes = BitConverter.GetBytes(imglist[i].Img.RenderTransform.Value.M21);
                        fs.Write(bytes, 0, 8);

                        bytes = BitConverter.GetBytes(imglist[i].Img.RenderTransform.Value.M22);
                        fs.Write(bytes, 0, 8);

                        bytes = BitConverter.GetBytes(imglist[i].Img.RenderTransform.Value.OffsetX);
                        fs.Write(bytes, 0, 8);

                        bytes = BitConverter.GetBytes(imglist[i].Img.RenderTransform.Value.OffsetY);
                        fs.Write(bytes, 0, 8);

                        byte[] imgByte = ImageSourceToBytes(imglist[i].Bi);

                        if (imgByte != null)
                        {
                            byte[] headerByte = BitConverter.GetBytes(imgByte.Length);
                            fs.Write(headerByte, 0, 4);
                            fs.Write(imgByte, 0, imgByte.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller carries on to its next
                // section.
                LogHelper.Exception(ex);
            }
        }

        /// <summary>
        /// Re-encodes the bitmap and returns the bytes, or null when the source is not a
        /// `BitmapSource`. The encoder is picked from the extension of `UriSource`: "png" gives
        /// PNG, "jpg" or "jpeg" gives JPEG, anything else gives BMP. The match is case-sensitive,
        /// so "JPG" takes the BMP branch.
        /// </summary>
        public static byte[] ImageSourceToBytes(BitmapImage imageSource)
        {
            string ext = "png";

            try
            {
                // For example `C:\img\photo.jpeg` splits to "photo.jpeg" and then to "jpeg". A
                // missing `UriSource` throws, which is caught, and the extension stays "png".
                ext = imageSource.UriSource.ToString().Split('\\').Last().Split('.').Last();
            }
            catch
            {
                //无需处理
            }

            BitmapEncoder encoder = null;
            if (ext == "png")
            {
                encoder = new PngBitmapEncoder();
            }
            else if (ext == "jpg" || ext == "jpeg")
            {
                encoder = new JpegBitmapEncoder();
            }
            else
            {
                encoder = new BmpBitmapEncoder();
            }

            byte[] bytes = null;
            var bitmapSource = imageSource as BitmapSource;
            if (bitmapSource != null)
            {
                // The pixels are re-encoded from a single frame, so the output is a fresh
                // encoding, not the bytes of the original file.
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    bytes = stream.ToArray();
                }
            }
            return bytes;
        }

        /// <summary>
        /// Copies the raw bytes of the image's `StreamSource`, rewound to the start. Returns null
        /// when there is no stream, when the stream is empty or when reading fails. Disposing the
        /// `BinaryReader` also closes that stream.
        /// </summary>
        public static byte[] imageToByte(BitmapImage bi)
        {
            byte[] bytes = null;

            try
            {
                Stream stream = bi.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    stream.Position = 0;
                    using (BinaryReader br = new BinaryReader(stream))
                    {
                        bytes = br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
            }
            return bytes;
        }

        /// <summary>
        /// Builds a dictionary keyed by stroke position. A `MyStroke` maps to its touch-size list,
        /// or to the tag "myStroke" when it has none. A `FigureStroke` maps to a `FigureTool` for a
        /// circle, or to the tag "line", "arrow" or "figureStroke". Strokes of other types get no
        /// entry, and `ReadStroke` skips them.
        /// </summary>
        public static void SaveMyStrokeInfo(FileStream fs, StrokeCollection strokes)
        {
            Dictionary<string, object> dicStrokeInfo = new Dictionary<string, object>();

            // The index advances for every stroke, so keys line up with positions in the
            // collection that `ReadStroke` loads.
            int i = 0;
            foreach (Stroke stroke in strokes)
            {
                if (stroke is MyStroke)
                {
                    MyStroke myStroke = stroke as MyStroke;

                    if (myStroke.tpSizeList != null && myStroke.tpSizeList.Count > 0)
                    {
                        dicStrokeInfo.Add(i.ToString(), myStroke.tpSizeList);
                    }
                    else
                    {
                        dicStrokeInfo.Add(i.ToString(), "myStroke");
                    }
                }
                else if (stroke is FigureStroke)
                {
                    FigureStroke figure = stroke as FigureStroke;

                    // A circle keeps its centre, radii and matrix because the loader redraws it
                    // through `draw_circle_load` from these values instead of from stylus points.
                    if (figure.FigureType == FigureStroke.FIGURE_TYPE.CIRCLE)
                        dicStrokeInfo.Add(i.ToString(), new FigureTool(figure.CenterPoint, figure.XRadius, figure.YRadius, figure.currMatrix));
                    else if (figure.FigureType == FigureStroke.FIGURE_TYPE.LINE)
                        dicStrokeInfo.Add(i.ToString(), "line");
                    else if (figure.FigureType == FigureStroke.FIGURE_TYPE.ARROW)
                        dicStrokeInfo.Add(i.ToString(), "arrow");
                    else
                        dicStrokeInfo.Add(i.ToString(), "figureStroke");
                }

                i++;
            }

            // The block is the length-prefixed JSON, or a lone 0 when no stroke produced an entry.
            // `ReadMyStrokeInfo` returns an empty dictionary for that 0.
            if (dicStrokeInfo.Count > 0)
            {
                string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(dicStrokeInfo);
                byte[] bytes = Encoding.Unicode.GetBytes(json);
                byte[] headerByte = BitConverter.GetBytes(bytes.Length);
                fs.Write(headerByte, 0, 4);
                fs.Write(bytes, 0, bytes.Length);
            }
            else
            {
                byte[] bytes = BitConverter.GetBytes(0);
                fs.Write(bytes, 0, 4);
            }
        }

        /// <summary>
        /// Reads the 80-byte block written by `SaveBackGround`, decodes it as 40 UTF-16 characters
        /// and keeps the text before the first NUL. For example "Grid" followed by zero bytes
        /// returns "Grid".
        /// </summary>
        public static string ReadBackGround(FileStream fs, PathGrid grid)
        {
            byte[] bytes = new byte[80];

            fs.Read(bytes, 0, 80);
            string str = Encoding.Unicode.GetString(bytes);
            int intLocation = str.IndexOf("\0");
            str = str.Substring(0, intLocation);

            return str;
        }

        /// <summary>
        /// Returns the raw JSON dictionary, keyed by stroke position. `ReadStroke` tells the
        /// entries apart by the runtime type the serializer returns for each value: an `ArrayList`
        /// for a touch-size list, a string for a tag, and anything else for a circle.
        /// </summary>
        public static Dictionary<string, object> ReadMyStrokeInfo(FileStream fs, PathGrid grid)
        {
            byte[] bytes = new byte[4];
            fs.Read(bytes, 0, 4);
            int length = BitConverter.ToInt32(bytes, 0);
            string str = "";
            Dictionary<string, object> dicStrokeInfo = new Dictionary<string, object>();

            if (length != 0)
            {
                // The length is checked against the bytes left in the file before the buffer is
                // allocated.
                CheckLength(fs, length);
                byte[] headerbytes = new byte[length];
                fs.Read(headerbytes, 0, length);
                str = Encoding.Unicode.GetString(headerbytes);
                var s = new System.Web.Script.Serialization.JavaScriptSerializer();
                dicStrokeInfo = s.Deserialize<Dictionary<string, object>>(str);
            }

            return dicStrokeInfo;
        }

        /// <summary>
        /// Reads the layout written by the public `SaveExcelGrid`: a flag, then the count, then
        /// each grid.
        /// </summary>
        public static void ReadExcelGrid(FileStream fs, PathGrid pathGrid)
        {
            byte[] bytes = new byte[4];
            fs.Read(bytes, 0, 4);
            int length = BitConverter.ToInt32(bytes, 0);
            if (length == 0)
            {
                return;
            }

            fs.Read(bytes, 0, 4);
            int number = BitConverter.ToInt32(bytes, 0);
            // A negative count, or a count larger than the bytes left in the file, throws before
            // the loop starts.
            CheckLength(fs, number);
            for (int i = 0; i < number; i++)
            {
                ReadExcelGridEach(fs, pathGrid);
            }
        }

        /// <summary>
        /// Rebuilds one grid from the five blocks `SaveExcelGrid` writes. It creates the grid from
        /// the stored size and style, resizes rows and columns, redraws the strokes into their
        /// cells, and finally adds the grid to the board.
        /// </summary>
        public static void ReadExcelGridEach(FileStream fs, PathGrid pathGrid)
        {
            byte[] bytes = new byte[4];

            fs.Read(bytes, 0, 4);
            int length = BitConverter.ToInt32(bytes, 0);
            CheckLength(fs, length);
            byte[] headerbytes = new byte[length];
            fs.Read(headerbytes, 0, length);
            string str = Encoding.Unicode.GetString(headerbytes);
            var s = new System.Web.Script.Serialization.JavaScriptSerializer();
            ExcelGridTool excelGridTool = s.Deserialize<ExcelGridTool>(str);
            // The saved colour and border width travel into the new grid through these drawing
            // attributes.
            DrawingAttributes attributes = new DrawingAttributes();
            attributes.Color = excelGridTool.mColor;
            attributes.Width = excelGridTool.mBoardWidth;
            ExcelGrid expression = new ExcelGrid(excelGridTool.left_top, excelGridTool.mWidth, excelGridTool.MHeight,
                attributes, attributes.Width);

            int t;
            //行高信息
            fs.Read(bytes, 0, 4);
            length = BitConverter.ToInt32(bytes, 0);
            if (length != 0)
            {
                CheckLength(fs, length);
                byte[] headerbytes_t = new byte[length];
                fs.Read(headerbytes_t, 0, length);
                string str_t = Encoding.Unicode.GetString(headerbytes_t);
                var s_t = new System.Web.Script.Serialization.JavaScriptSerializer();
                List<double> rowHeightList = s_t.Deserialize<List<double>>(str_t);
                // Entry 0 resizes the existing first row by the difference, and each later entry
                // inserts a row at that index. For example with MHeight 40 and a list of [50, 30],
                // the first row grows by 10 and row 1 is inserted with height 30.
                for (t = 0; t < rowHeightList.Count; t++)
                {
                    if (t == 0)
                    {
                        if (rowHeightList[t] != excelGridTool.MHeight)
                        {
                            expression.extend_grid_height(0, rowHeightList[t] - excelGridTool.MHeight);
                        }
                    }
                    else
                    {
                        expression.insert_rows(t, rowHeightList[t]);
                    }
                }
            }

            //列宽信息
            fs.Read(bytes, 0, 4);
            length = BitConverter.ToInt32(bytes, 0);
            if (length != 0)
            {
                CheckLength(fs, length);
                byte[] headerbytes_t = new byte[length];
                fs.Read(headerbytes_t, 0, length);
                string str_t = Encoding.Unicode.GetString(headerbytes_t);
                var s_t = new System.Web.Script.Serialization.JavaScriptSerializer();
                List<double> colWidthList = s_t.Deserialize<List<double>>(str_t);
                // Same scheme for columns. With mWidth 80 and a list of [80, 60], the first column
                // is unchanged and column 1 is inserted with width 60.
                for (t = 0; t < colWidthList.Count; t++)
                {
                    if (t == 0)
                    {
                        if (colWidthList[t] != excelGridTool.mWidth)
                        {
                            expression.extend_grid_width(0, colWidthList[t] - excelGridTool.mWidth);
                        }
                    }
                    else
                    {
                        expression.insert_cols(t, colWidthList[t]);
                    }
                }
            }
            
            //笔迹信息
            Dictionary<string, ExcelStrokeTool> exceStrokeList = new Dictionary<string, ExcelStrokeTool>();
            fs.Read(bytes, 0, 4);
            length = BitConverter.ToInt32(bytes, 0);
            if (length != 0)
            {
                CheckLength(fs, length);
                byte[] headerbytes_t = new byte[length];
                fs.Read(headerbytes_t, 0, length);
                string str_t = Encoding.Unicode.GetString(headerbytes_t);
                var s_t = new System.Web.Script.Serialization.JavaScriptSerializer();
                exceStrokeList = s_t.Deserialize<Dictionary<string, ExcelStrokeTool>>(str_t);
            }

            //笔迹
            fs.Read(bytes, 0, 4);
            length = BitConverter.ToInt32(bytes, 0);
            if (length != 0)
            {
                //先读取二进制流，得到字符串做反序列化
                CheckLength(fs, length);
                byte[] bytes_t = new byte[length];
                fs.Read(bytes_t, 0, length);
                string buff = Encoding.Unicode.GetString(bytes_t);

                StrokeCollectionConverter converter = new StrokeCollectionConverter();

                //得到数据
                if (converter.CanConvertFrom(typeof(string)))
                {
                    // Decodes the base64 block back into strokes, in the order they were saved.
                    StrokeCollection collection_temp
                        = (StrokeCollection)converter.ConvertFrom(null, null, buff);

                    // `n` is the stroke's position, which matches the metadata key written by
                    // `SaveExcelGridStroke`.
                    int n = 0;
                    foreach (Stroke stroke in collection_temp)
                    {
                        ExcelStrokeTool excelStrokeTool = exceStrokeList[n.ToString()];
                        MyStroke newStroke = null;
                        // With no touch sizes, the stroke is rebuilt from its points alone.
                        if (excelStrokeTool.tpSizeList.Count > 0)
                        {
                            newStroke = new MyStroke(stroke.StylusPoints, excelStrokeTool.tpSizeList);
                        }
                        else
                        {
                            newStroke = new MyStroke(stroke.StylusPoints);
                        }
                        
                        // The ink's own drawing attributes are kept, so colour and width survive
                        // the round trip.
                        newStroke.DrawingAttributes = stroke.DrawingAttributes;
                        // Each stroke goes back into its saved row and column, drawn with the
                        // canvas's current `penStat`.
                        expression.drawPath(newStroke, GardeFenInkCanvas.penStat, excelStrokeTool.RowIndex, excelStrokeTool.ColIndex);
                        
                        n++;
                    }
                }
            }

            // The grid is added both as a visual child and to `excel_grids`, which is the list
            // `SaveExcelGrid` is given a list of grids from.
            pathGrid.Children.Add(expression);
            pathGrid.excel_grids.Add(expression);
        }

        /// <summary>
        /// Reads the image section in the field order `SaveImg` writes it: a flag, a count, then a
        /// 64-byte placement record and a length-prefixed image for each image.
        /// </summary>
        public static void ReadImg(FileStream fs, GardeFenInkCanvas currentInkCanvas)
        {
            byte[] bytes = new byte[4];
            fs.Read(bytes, 0, 4);
            int length = BitConverter.ToInt32(bytes, 0);
            if (length == 0)
                return;

            fs.Read(bytes, 0, 4);
            int number = BitConverter.ToInt32(bytes, 0);
            CheckLength(fs, number);
            for (int i = 0; i < number; i++)
            {
                fs.Read(bytes, 0, 4);
                int left = BitConverter.ToInt32(bytes, 0);

                fs.Read(bytes, 0, 4);
                int top = BitConverter.ToInt32(bytes, 0);

                fs.Read(bytes, 0, 4);
                int width = BitConverter.ToInt32(bytes, 0);

                fs.Read(bytes, 0, 4);
                int height = BitConverter.ToInt32(bytes, 0);

                byte[] doubleByte = new byte[8];

                fs.Read(doubleByte, 0, 8);
                double m11 = BitConverter.ToDouble(doubleByte, 0);

                fs.Read(doubleByte, 0, 8);
                double m12 = BitConverter.ToDouble(doubleByte, 0);

                fs.Read(doubleByte, 0, 8);
                double m21 = BitConverter.ToDouble(doubleByte, 0);

                fs.Read(doubleByte, 0, 8);
                double m22 = BitConverter.ToDouble(doubleByte, 0);

                fs.Read(doubleByte, 0, 8);
                double offsetX = BitConverter.ToDouble(doubleByte, 0);

                fs.Read(doubleByte, 0, 8);
                double offsetY = BitConverter.ToDouble(doubleByte, 0);

                MatrixTransform matrix = new MatrixTransform();
                Matrix matrixTemp = new Matrix()
                {
                    M11 = m11,
                    M12 = m12,
                    M21 = m21,
                    M22 = m22,
                    OffsetX = offsetX,
                    OffsetY = offsetY
                };
                matrix.Matrix = matrixTemp;

                fs.Read(bytes, 0, 4);
                int picLength = BitConverter.ToInt32(bytes, 0);
                // `byteToImage` consumes all `picLength` bytes before it decodes them. A picture
                // that fails to decode therefore still leaves the stream at the next record.
                var bi = byteToImage(fs, picLength);

                // Images that fail to decode are skipped, and the remaining images still load.
                if (bi != null)
                {
                    currentInkCanvas.AddImg(null, left, top, width, height, bi, matrix);
                }
            }
        }

        /// <summary>
        /// Accepts lengths from 0 up to the bytes left in the file and throws
        /// `InvalidDataException` otherwise. For example with a 1000-byte file at position 900, 100
        /// passes and 101 throws.
        /// </summary>
        private static void CheckLength(FileStream fs, int length)
        {
            if (length < 0 || length > fs.Length - fs.Position)
            {
                throw new InvalidDataException();
            }
        }

        /// <summary>
        /// Reads `length` image bytes and decodes them into a `BitmapImage` backed by an in-memory
        /// stream. It returns null and logs when decoding fails.
        /// </summary>
        public static BitmapImage byteToImage(FileStream fs, int length)
        {
            CheckLength(fs, length);
            byte[] bytes = new byte[length];
            fs.Read(bytes, 0, length);

            BitmapImage res = null;
            try
            {
                res = new BitmapImage();
                res.BeginInit();
                res.StreamSource = new MemoryStream(bytes);
                res.EndInit();
            }
            catch (Exception ex)
            {
                LogHelper.Exception(ex);
                res = null;
            }

            return res;
        }

        /// <summary>
        /// Loads the ink from the stream's current position, then walks it by position and looks up
        /// each stroke's metadata key. It rebuilds a touch-size stroke, a tagged hard, highlighter
        /// or figure stroke, or a circle. Strokes with no metadata entry are not drawn.
        /// </summary>
        public static void ReadStroke(FileStream fs, PathGrid grid
            , Dictionary<string, object> strokeInfo, GardeFenInkCanvas currentInkCanvas)
        {
            StrokeCollection collection = new StrokeCollection(fs);

            int i = 0;
            foreach (Stroke stroke in collection)
            {
                if (strokeInfo.ContainsKey(i.ToString()))
                {
                    if (strokeInfo[i.ToString()] is System.Collections.ArrayList)
                    {
                        // The generic `ArrayList` is serialized back to JSON and read again as
                        // `List<TouchPonitSize>`, which turns the untyped values into typed sizes.
                        string ss = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(strokeInfo[i.ToString()]);
                        var temp = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<List<TouchPonitSize>>(ss);
                        MyStroke myStroke = new MyStroke(collection[i].StylusPoints, temp);
                        // Only the colour is copied from the saved ink. The other attributes keep
                        // the values `MyStroke` starts with.
                        myStroke.DrawingAttributes.Color = collection[i].DrawingAttributes.Color;
                        currentInkCanvas.drawPath(myStroke, -1);
                    }
                    else if (strokeInfo[i.ToString()] is string)
                    {
                        string s = (string)strokeInfo[i.ToString()];

                        if (s == "figureStroke")
                        {
                            FigureStroke figure = new FigureStroke(collection[i].StylusPoints, FigureStroke.FIGURE_TYPE.OTHER);
                            figure.DrawingAttributes.Color = collection[i].DrawingAttributes.Color;
                            currentInkCanvas.redraw_Figure(figure);
                        }
                        else if (s == "myStroke")
                        {
                            // Strokes without touch sizes (hard pen, highlighter, emphasis, ruler and
                            // compass lines) come back with the drawing attributes the ink data kept.
                            if (collection[i].DrawingAttributes.IsHighlighter)
                                currentInkCanvas.DrawHighlighterPath(new CustomStorke.HighlighterStroke(collection[i].StylusPoints, collection[i].DrawingAttributes));
                            else
                                currentInkCanvas.DrawHardPath(new CustomStorke.HardStroke(collection[i].StylusPoints, collection[i].DrawingAttributes), false);
                        }
                        else if (s == "line")
                        {
                            FigureStroke figure = new FigureStroke(collection[i].StylusPoints, FigureStroke.FIGURE_TYPE.LINE);
                            figure.DrawingAttributes.Color = collection[i].DrawingAttributes.Color;
                            currentInkCanvas.redraw_line(figure);
                        }
                        else if (s == "arrow")
                        {
                            FigureStroke figure = new FigureStroke(collection[i].StylusPoints, FigureStroke.FIGURE_TYPE.ARROW);
                            figure.DrawingAttributes.Color = collection[i].DrawingAttributes.Color;
                            currentInkCanvas.redraw_arrow(figure);
                        }
                    }
                    else
                    {
                        // Any other value is the circle's `FigureTool`. The same JSON round trip
                        // converts it from the untyped dictionary.
                        string ss = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(strokeInfo[i.ToString()]);
                        FigureTool tool = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<FigureTool>(ss);
                        currentInkCanvas.draw_circle_load(tool.point, tool.XRadius, tool.YRadius, tool.currMatrix);
                    }
                }
                // The index advances for every stroke, whether or not it had an entry, so
                // positions stay aligned with the saved keys.
                i++;
            }
        }
    }
}
