/*
 * Holds one whiteboard page as a WPF Grid. Ink is kept twice: strokes hold the data and named Path
 * children draw it, paired by the stroke's strokeNum and the Path's Name. The Grid also keeps the
 * page's inserted images, table grids and background settings. Add, Remove and the Discard and
 * RemoveDuplication methods keep strokes, the paths dictionary and Children agreeing on those
 * names. Image insertion loads files through InitImage, sizes them in SetBitmapImageSize, keeps
 * all images at the bottom of Children through ReAddImages, then records one undo step for the
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.IO;
using System;
using Common;
using System.Windows.Interop;
using RecFigureLib;
using log4net;
using ZalvaLor.Util;
using System.Web.Script.Serialization;
using Path = System.Windows.Shapes.Path;

namespace ZalvaLor
{
    public class PathGrid : Grid
    {
        /// <summary>
        /// Fraction of the screen an inserted image may fill before SetBitmapImageSize shrinks it;
        /// on a 1920×1080 screen the limits are 1536×864.
        /// </summary>
        private const double sizeRate = 0.8;

        /// <summary>
        /// Background choices for a page; each name assigned with = below is an alias that shares
        /// its target's numeric value.
        /// </summary>
        public enum SelectedBackgroundManage
        {
            defaultImage,
            /// <summary>灰色</summary>
            gray,
            /// <summary>蓝色</summary>
            blue,
            /// <summary>绿色</summary>
            green,
            /// <summary>紫色</summary>
            purple,
            /// <summary>米黄</summary>
            rice,
            /// <summary>黑板</summary>
            black,
            /// <summary>田字格背景图片</summary>
            tianzige,
            /// <summary>拼音本背景图片</summary>
            pinyin,
            /// <summary>数轴背景图片</summary>
            shuzhou,
            /// <summary>透明</summary>
            Transparent,
            /// <summary>A colour of the board's choice (currBackgroundColor)</summary>
            COLOR,
            /// <summary>A picture of the user's choice (currBackImagePath)</summary>
            CUSTOMIMG,
            None,
            Left,
            // Names the whiteboard's pickers use for the backgrounds above.
            DEFAULT = defaultImage,
            First = defaultImage,
            Second = CUSTOMIMG,
            Third = COLOR,
            NONE_BACKGROUND = None
        }

        /// <summary>
        /// The field is public and the property setter stores the value unchecked, so writing
        /// either one has the same effect.
        /// </summary>
        public SelectedBackgroundManage _selectedBackgroundManage;
        /// <summary>
        /// 选中的背景样式
        /// </summary>
        public SelectedBackgroundManage BackgroundManage
        {
            get { return _selectedBackgroundManage; }
            set
            {
                _selectedBackgroundManage = value;
            }
        }


        #region 存储内容
        public bool useOriginalFlag = true;
        /// <summary>
        /// 保存笔迹，添加和删除笔迹的时候对其进行同步
        /// </summary>
        public StrokeCollection strokes = new StrokeCollection();

        /// <summary>
        /// 保存笔迹，添加和删除笔迹的时候对其进行同步
        /// </summary>
        public Dictionary<string, Path> paths = new Dictionary<string, Path>();

        /// <summary>
        /// 笔迹计数，方便生成笔迹编号
        /// </summary>
        public int num = 1;

        /// <summary>
        /// 保存插入的图片
        /// </summary>
        public List<ImgClass> imgList = new List<ImgClass>();

        /// <summary>
        /// 保存插入表格内容
        /// </summary>
        public List<ExcelGrid> excel_grids = new List<ExcelGrid>();

        /// <summary>
        /// Prints of the texture brush, one list per texture stroke
        /// </summary>
        public List<List<WenLiImage>> wenLiList = new List<List<WenLiImage>>();

        /// <summary>
        /// Stock figures put on the page from the shape tool
        /// </summary>
        public List<ControlFigure> figureList = new List<ControlFigure>();

        /// <summary>
        /// Background as the board's config names it: type ("color", "defaultImage",
        /// "customImage"), colour and picture path. Saved beside each page by SaveBackConfig.
        /// </summary>
        public string currBackgroundType = string.Empty;
        public string currBackgroundColor = string.Empty;
        public string currBackImagePath = string.Empty;

        public int rindex = -1;

        public int cindex = -1;

        /// <summary>
        /// tablet当前是否正在处理录入数据的标记
        /// </summary>
        public bool isGridContent = false;

        public int whichGridContent = -1;

        public int pageIndex = 0;

        #endregion //存储内容

        public PathGrid()
        {


        }

        /// <summary>
        /// 象征性的清空画布
        /// </summary>
        public void ClearAll()
        {
            //清空画布
            RemoveAllElement();
            //清空笔迹中已经有编号了，重置就好了。
            num = 1;

        }

        /// <summary>
        /// 移除所有的元素
        /// </summary>
        private void RemoveAllElement()
        {
            //实际在画布上删除笔迹
            this.Children.Clear();
            // Children.Clear above drops every visual, including images and tables, so the
            // bookkeeping collections here are emptied to match; ClearAll then restarts stroke
            // numbering at 1.
            strokes.Clear();
            paths.Clear();
            imgList.Clear();
            excel_grids.Clear();


        }

        /// <summary>
        /// 将笔划添加到集合中
        /// </summary>
        /// <param name="path"></param>
        public void Add(Path path)
        {
            // A null path is ignored and nothing changes.
            if (null == path)
            {
                return;
            }
            // Remove and the Discard methods look Paths up by the stroke's strokeNum, so path.Name
            // must equal that strokeNum for a stroke and its Path to pair up.
            HiDictUtil.RemoveAndAdd(paths, path.Name, path);
            // WPF elements may only be changed on their owning thread, so Children is updated
            // through the dispatcher while the dictionary above is not.
            UIUtil.OnDispatcher(() =>
            {
                Children.Add(path);
            });
        }

        /// <summary>
        /// 将MyStroke进行删除
        /// </summary>
        /// <param name="stroke"></param>
        /// <returns></returns>
        public bool Remove(Stroke stroke)
        {
            if (null == stroke)
            {
                return false;
            }
            // Only MyStroke and FigureStroke carry a name; any other stroke type gives an empty
            // string, returns false and stays in strokes.
            string name = GetNameByStroke(stroke);
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            if (!this.paths.ContainsKey(name))
            {
                return false;
            }
            // paths.Remove comes after this call because the lambda looks up paths[name] to find
            // the element to take out of Children.
            UIUtil.OnDispatcher(() =>
            {
                Children.Remove(this.paths[name]);
            });
            paths.Remove(name);
            strokes.Remove(stroke);
            return true;
        }

        public void RemoveDuplication()
        {
            UIUtil.OnDispatcher(() =>
            {
                RemoveDuplicationImpl();
            });
        }

        private void RemoveDuplicationImpl()
        {
            #region 去掉不存在path仅存在stroke
            /*------去掉不存在path的stroke-*/
            int count = this.strokes.Count;
            string name;
            for (int i = count - 1; i >= 0; i--)
            {
                name = GetNameByStroke(this.strokes[i]);
                if (!paths.ContainsKey(name))//没有对应的path时
                {
                    this.strokes.RemoveAt(i);
                    continue;
                }
            }
            /*-------去掉不存在stroke的path--------*/
            for (int i = 0; i < paths.Values.Count; i++)
            {
                Path path = paths.Values.ElementAt(i);
                if (null == path)
                {
                    continue;
                }

                int cnt = this.strokes.Count;
                bool findFlag = false;
                for (int j = 0; j < cnt; j++)
                {
                    name = GetNameByStroke(this.strokes[j]);
                    if (path.Name == name)
                    {
                        findFlag = true;
                        break;
                    }
                }
                if (!findFlag)
                {
                    if (null != this.paths[path.Name])
                    {
                        this.Children.Remove(this.paths[path.Name]);
                    }
                    this.paths.Remove(path.Name);
                    i--;
                }
            }
            #endregion
        }

        /// <summary>
        /// Maps a stroke to its key in paths: strokeNum for MyStroke or FigureStroke, otherwise the
        /// empty string.
        /// </summary>
        private static string GetNameByStroke(Stroke stroke)
        {
            MyStroke mStroke = stroke as MyStroke;
            if (null != mStroke)
            {
                return mStroke.strokeNum;
            }
            FigureStroke fStroke = stroke as FigureStroke;
            if (null != fStroke)
            {
                return fStroke.strokeNum;
            }
            return "";
        }

        /// <summary>
        /// 根据路径上的Path是否存在对应的笔划，来删除Path
        /// </summary>
        public void DiscardPathByStroke()
        {
            // Does the same work as the second pass of RemoveDuplicationImpl, but runs on the
            // calling thread and only goes through the dispatcher to read path.Name and to change
            // Children. p is stepped back after each removal for the same index-shift reason.
            for (int p = 0; p < paths.Values.Count; p++)
            {
                Path path = paths.Values.ElementAt(p);
                if (null == path)
                {
                    continue;
                }
                string name = "";
                UIUtil.OnDispatcher(() =>
                {
                    name = path.Name;
                });
                bool exist = IsStrokeExist(name);

                if (!exist)
                {
                    UIUtil.OnDispatcher(() =>
                    {
                        Children.Remove(this.paths[path.Name]);
                    });
                    this.paths.Remove(name);
                    p--;
                }
            }

        }

        /// <summary>
        /// 根据笔划是否存在对应的路径，来删除笔划
        /// </summary>
        public void DiscardStrokeByPath()
        {
            // Walks backwards so RemoveAt is safe. Unlike the first pass of RemoveDuplicationImpl,
            // this skips strokes with a blank name, so plain Strokes are kept.
            int count = this.strokes.Count;
            string name;
            for (int i = count - 1; i >= 0; i--)
            {
                name = GetNameByStroke(this.strokes[i]);
                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }
                if (!paths.ContainsKey(name))
                {
                    this.strokes.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// 判断名称为name的笔划是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsStrokeExist(string name)
        {
            // Linear search by name; an empty name matches any stroke that is neither MyStroke nor
            // FigureStroke.
            int count = this.strokes.Count;
            for (int j = 0; j < count; j++)
            {
                string strokename = GetNameByStroke(this.strokes[j]);
                if (name == strokename)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 添加图片到grid
        /// 参数中的三个double均采用默认值的方式处理代码，为了后台加载方法的时候不会类型不匹配
        /// 建议如果有重载方法可以继续重载不适用默认值的方法
        /// </summary>
        /// <param name="imageList">图片地址列表</param>
        /// <param name="l">左边距</param>
        /// <param name="t">上边距</param>
        /// <param name="w">前提是存在图片地址列表</param>
        /// <param name="h">前提是存在图片地址列表</param>
        /// <param name="b"></param>
        /// <returns></returns>
        public bool AddImg(List<string> imageList, double l, double t, double w = 0d, double h = 0d, BitmapImage b = null)
        {
            // Works in two modes. When b is given, that bitmap is centred at w×h and the method
            // returns without recording undo. Otherwise each file in imageList is loaded, sized
            // and placed, and one undo step for the whole batch is recorded at the end. Only
            // NotSupportedException is caught and turned into false; other exceptions, such as a
            // failed file read in InitImage, reach the caller.
            Image image;
            image = new Image();

            try
            {
                if (b != null)
                {
                    BitmapImage bi = b;
                    image.Width = w;
                    image.Height = h;

                    image.VerticalAlignment = VerticalAlignment.Top;
                    image.HorizontalAlignment = HorizontalAlignment.Left;
                    // Centres the image on the screen: a 600×400 image on 1920×1080 gets margin
                    // (660, 340).
                    var marginLeft = (Common.GlobalConst.screenWidth - image.Width) / 2;
                    var marginTop = (Common.GlobalConst.screenHeight - image.Height) / 2;
                    image.Margin = new Thickness(marginLeft, marginTop, 0, 0);
                    image.Source = bi;
                    image.Stretch = Stretch.Uniform;
                    Point imgCenter = new Point(image.Margin.Left + image.Width / 2, image.Margin.Top + image.Height / 2);
                    ReAddImages(imgCenter, image, bi);

                    return true;
                }

                for (int i = 0; i < imageList.Count; i++)
                {
                    image = new Image();
                    string imgName = imageList[i];
                    BitmapImage bi = SetBitmapImageSize(imgName, ref image);
                    // When l and t are both -1 there is no drop point. Each image is centred, then
                    // moved up and left by 20 per position, so two 800×600 images on 1920×1080,
                    // centred at (560, 240), land at (540, 220) and (520, 200).
                    if (l == -1 && t == -1)
                    {
                        var marginLeft = (Common.GlobalConst.screenWidth - image.Width) / 2;
                        var marginTop = (Common.GlobalConst.screenHeight - image.Height) / 2;
                        //确保第一张图片在第0的位置上
                        image.Margin = new Thickness(marginLeft - (i + 1) * 20, marginTop - (i + 1) * 20, 0, 0);
                    }
                    else
                    {
                        image.Margin = new Thickness(l, t, 0, 0);
                    }
                    image.Source = bi;
                    image.Stretch = Stretch.Uniform;
                    // The centre stored in ImgClass is derived from Margin, so it has to be
                    // computed after the margin is set.
                    Point imgCenter = new Point(image.Margin.Left + image.Width / 2, image.Margin.Top + image.Height / 2);
                    ReAddImages(imgCenter, image, bi);
                }
                // Dispatcher.Invoke runs the undo snapshot on the grid's thread and waits for it;
                // being after the loop, one step covers every image added.
                Dispatcher.Invoke(() =>
                {
                    OperationClass.toolDef.AddUndo(this.strokes, this.imgList, this.excel_grids, this);
                    OperationClass.toolDef.CleanRedo(this.pageIndex);
                });
                return true;
            }
            catch (NotSupportedException ex)
            {
                LogHelper.Error("AddImg Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 将原始的图片从画布移除，添加最新加载进来的图片后重新将全部图片插入到最底层
        /// </summary>
        /// <param name="imgCenter"></param>
        /// <param name="image"></param>
        /// <param name="bi"></param>
        private void ReAddImages(Point imgCenter, Image image, BitmapImage bi)
        {
            // Keeps images beneath all ink. Every stored image is taken out of Children and the
            // new one is appended to imgList. The list is then inserted back at index 0 from last
            // to first, so imgList order becomes Children order. With A and B stored and C added,
            // inserting C, then B, then A at 0 leaves A, B, C at the bottom with strokes above
            // them.
            foreach (ImgClass imgClass in imgList)
            {
                this.Children.Remove(imgClass.Img);
            }
            imgList.Add(new ImgClass(imgCenter, image, bi));
            int imglistCnt = imgList.Count;
            for (int i = imglistCnt - 1; i >= 0; i--)
            {
                this.Children.Insert(0, imgList[i].Img);
            }
        }

        /// <summary>
        /// 添加图片 且带有旋转操作
        /// </summary>
        /// <param name="imageList"></param>
        /// <param name="l"></param>
        /// <param name="t"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public bool AddImgCanRotate(List<string> imageList, double l, double t, double w = 0, double h = 0, BitmapImage b = null, MatrixTransform transform = null)
        {
            // Positions images through a MatrixTransform in RenderTransform instead of Margin,
            // which stays at zero. Undo and exception handling match AddImg.
            Image image;

            image = new Image();

            try
            {
                if (b != null)
                {
                    BitmapImage bi = b;
                    image.Width = w;
                    image.Height = h;

                    image.VerticalAlignment = VerticalAlignment.Top;
                    image.HorizontalAlignment = HorizontalAlignment.Left;
                    double x = (Common.GlobalConst.screenWidth - image.Width) / 2;
                    double y = (Common.GlobalConst.screenHeight - image.Height) / 2;
                    // Here the caller's transform alone sets the on-screen position; x and y only
                    // feed the stored centre.
                    image.RenderTransform = transform;
                    image.Source = bi;
                    image.Stretch = Stretch.Uniform;
                    Point imgCenter = new Point(x + image.Width / 2, y + image.Height / 2);
                    ReAddImages(imgCenter, image, bi);
                    return true;
                }

                for (int i = 0; i < imageList.Count; i++)
                {
                    image = new Image();
                    string imgName = imageList[i];
                    BitmapImage bi = SetBitmapImageSize(imgName, ref image);
                    if (l == -1 && t == -1)
                    {
                        double x = (Common.GlobalConst.screenWidth - image.Width) / 2;
                        double y = (Common.GlobalConst.screenHeight - image.Height) / 2;
                        // A matrix with only offsets is a pure translation, giving the same
                        // centring and 20-per-image stagger as AddImg through OffsetX and OffsetY.
                        Matrix nowMatrix = new Matrix();
                        nowMatrix.OffsetX = x - (i + 1) * 20;
                        nowMatrix.OffsetY = y - (i + 1) * 20;
                        MatrixTransform temp = new MatrixTransform();
                        temp.Matrix = nowMatrix;
                        image.RenderTransform = temp;
                    }
                    else
                    {
                        Matrix nowMatrix = new Matrix();
                        nowMatrix.OffsetX = l;
                        nowMatrix.OffsetY = t;
                        MatrixTransform temp = new MatrixTransform();
                        temp.Matrix = nowMatrix;
                        image.RenderTransform = temp;
                    }
                    image.Source = bi;
                    image.Stretch = Stretch.Uniform;
                    // Margin is zero in this method, so the stored centre is half the width and
                    // height in the image's own coordinates, not its place on the page.
                    Point imgCenter = new Point(image.Margin.Left + image.Width / 2, image.Margin.Top + image.Height / 2);
                    ReAddImages(imgCenter, image, bi);
                }
                Dispatcher.Invoke(() =>
                {
                    OperationClass.toolDef.AddUndo(this.strokes, this.imgList, this.excel_grids, this);
                    OperationClass.toolDef.CleanRedo(this.pageIndex);
                });
                return true;
            }
            catch (NotSupportedException ex)
            {
                LogHelper.Error("AddImgCanRotate Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 根据文件获取BitmapImage对象
        /// 修复发行版本下无法加载图片的问题
        /// </summary>
        /// <param name="imgName"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        private BitmapImage SetBitmapImageSize(string imgName, ref Image image)
        {
            BitmapImage bi = null;

            bi = InitImage(imgName);

            // Fits the display size inside 80% of the screen. If both sides are too large, the box
            // becomes exactly limitWidth by limitHeight, and the Stretch.Uniform set by the
            // callers keeps the picture's aspect inside it. If one side is too large, that side
            // takes its limit and the other is divided by the same factor: limitHeight 864 and a
            // 960×1920 bitmap give factor 2.22 and 432×864. Otherwise the pixel size is used.
            double limitWidth = Common.GlobalConst.screenWidth * sizeRate;
            double limitHeight = Common.GlobalConst.screenHeight * sizeRate;

            if (bi.PixelWidth > limitWidth || bi.PixelHeight > limitHeight)
            {
                double scaleByParent = -1;
                if (bi.PixelWidth > limitWidth && bi.PixelHeight > limitHeight)
                {
                    image.Width = limitWidth;
                    image.Height = limitHeight;

                }
                else if (bi.PixelWidth > limitWidth)
                {
                    // InitImage decodes at most 960 pixels wide, so this branch only runs when
                    // limitWidth is under 960, meaning a screen narrower than 1200.
                    scaleByParent = bi.PixelWidth / limitWidth;
                    image.Width = limitWidth;
                    image.Height = (bi.PixelHeight / scaleByParent);
                }
                else if (bi.PixelHeight > limitHeight)
                {
                    scaleByParent = bi.PixelHeight / limitHeight;
                    image.Width = (bi.PixelWidth / scaleByParent);
                    image.Height = limitHeight;
                }
            }
            else
            {
                image.Width = bi.PixelWidth;
                image.Height = bi.PixelHeight;
            }

            image.VerticalAlignment = VerticalAlignment.Top;
            image.HorizontalAlignment = HorizontalAlignment.Left;

            return bi;
        }

        /// <summary>
        /// 对图片资源进行加载
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private BitmapImage InitImage(string filePath)
        {
            // Reads the whole file into memory and decodes from a MemoryStream, so the bitmap
            // holds no open file. Freeze makes the bitmap read-only and usable from other threads.
            BitmapImage bi;
            bi = new BitmapImage();
            bi.BeginInit();
            byte[] bytes = File.ReadAllBytes(filePath);
            Stream stream = new MemoryStream(bytes);
            bi.StreamSource = stream;
            bi.EndInit();
            bi.Freeze();
            // Bitmaps wider than 960 pixels are decoded again from the same bytes with
            // DecodePixelWidth 960. No DecodePixelHeight is set, so the height scales to match:
            // 1920×1080 becomes 960×540.
            if (bi.PixelWidth > 960)
            {
                bi = null;
                bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = new MemoryStream(bytes);
                bi.DecodePixelWidth = 960;
                bi.EndInit();
                bi.Freeze();
            }

            return bi;
        }

        /// <summary>
        /// Builds a new Path for each MyStroke and FigureStroke in strokes, named by its strokeNum.
        /// It replaces any entry with that name in paths and adds the Path to Children; other
        /// stroke types are skipped.
        /// </summary>
        public void unDoReDoAddPath(DrawingAttributes InkDrawingAttribute)
        {
            for (int i = 0; i < strokes.Count; i++)
            {

                if (strokes[i] is MyStroke)
                {
                    MyStroke tempStroke = strokes[i] as MyStroke;
                    Path path = new Path();
                    // MyStroke geometry is both stroked and filled with the stroke colour, while
                    // the FigureStroke branch below only strokes its outline, with round joins and
                    // caps.
                    path.Data = tempStroke.getPathGeometry();
                    path.StrokeThickness = tempStroke.DrawingAttributes.Width;
                    path.Stroke = Util.ColorUtil.Brush.GetBrush(tempStroke.DrawingAttributes.Color);
                    path.Fill = Util.ColorUtil.Brush.GetBrush(tempStroke.DrawingAttributes.Color);
                    path.Name = tempStroke.strokeNum;
                    if (this.paths.ContainsKey(path.Name))
                    {
                        this.paths.Remove(path.Name);
                    }
                    this.paths.Add(path.Name, path);
                    this.Children.Add(path);
                }
                else if (strokes[i] is FigureStroke)
                {
                    FigureStroke tempStroke = strokes[i] as FigureStroke;
                    Path path = new Path();
                    path.StrokeLineJoin = PenLineJoin.Round;
                    path.StrokeStartLineCap = PenLineCap.Round;
                    path.StrokeEndLineCap = PenLineCap.Round;
                    path.Data = tempStroke.getGeometry();
                    path.StrokeThickness = tempStroke.DrawingAttributes.Width;
                    path.Stroke = Util.ColorUtil.Brush.GetBrush(tempStroke.DrawingAttributes.Color);
                    path.Name = tempStroke.strokeNum;
                    if (this.paths.ContainsKey(path.Name))
                    {
                        this.paths.Remove(path.Name);
                    }
                    this.paths.Add(path.Name, path);
                    this.Children.Add(path);
                }
            }
        }
    }
}
