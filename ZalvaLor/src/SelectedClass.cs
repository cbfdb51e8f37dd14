/*
 * Static geometry helpers for selecting images and table grids with a lasso stroke or a tap. The
 * GetSelectRect family folds the chosen items' extents into one bounding Rect, optionally seeded
 * from an existing rect. The CanRotate variants take image extents from RenderTransform instead of
 * Margin. Lasso hit tests try three checks in order: any stylus point inside the item, overlap
 * with the lasso rect, then at least 0.6 area coverage. Rotated images are tested as
 * quadrilaterals built from corners mapped by getPoint, using the GetCross half-plane test.
 */
using Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using ZalvaLor.Util;
using System;

namespace ZalvaLor
{
    /// <summary>
    /// Holds no state; every member is static.
    /// </summary>
    public class SelectedClass
    {
        /// <summary>
        /// 获取选中的矩形大小
        /// 由于选中矩形是由画布上若干矩形组合而成的，故所有矩形均可能在画布内容外部
        /// 默认值为MAXVALUE 0
        /// </summary>
        /// <param name="list">矩形数组</param>
        /// <returns></returns>
        public static Rect GetSelectRect(List<ImgClass> list, List<ExcelGrid> excelGridList)
        {
            // 1000000 serves as the starting minimum, while width and height hold the largest
            // right and bottom edges, turned into a size on return. Tables get 10 extra units on
            // the right and bottom. An image at (100, 50) sized 200×100 and a table at (400, 300)
            // sized 100×50 give Rect(100, 50, 410, 310). With both lists empty the width is
            // -1000000, and WPF's Rect constructor throws ArgumentException for a negative size.
            double xStart = 1000000, yStart = 1000000, width = 0, height = 0;
            foreach (ImgClass img in list)
            {
                xStart = xStart > img.Img.Margin.Left ? img.Img.Margin.Left : xStart;
                yStart = yStart > img.Img.Margin.Top ? img.Img.Margin.Top : yStart;

                width = width < img.Img.Margin.Left + img.Img.Width ? img.Img.Margin.Left + img.Img.Width : width;
                height = height < img.Img.Margin.Top + img.Img.Height ? img.Img.Margin.Top + img.Img.Height : height;
            }

            foreach (ExcelGrid eg in excelGridList)
            {
                xStart = xStart > eg.Margin.Left ? eg.Margin.Left : xStart;
                yStart = yStart > eg.Margin.Top ? eg.Margin.Top : yStart;

                width = width < eg.Margin.Left + eg.Width + 10 ? eg.Margin.Left + eg.Width + 10 : width;
                height = height < eg.Margin.Top + eg.Height + 10 ? eg.Margin.Top + eg.Height + 10 : height;
            }
            return new Rect(xStart, yStart, width - xStart, height - yStart);
        }

        /// <summary>
        /// 重载方法，正常情况下采用的方法 因为一般内容不会超过画布范围
        /// </summary>
        /// <returns></returns>
        public static Rect GetSelectRect(List<ImgClass> list, Rect rect, List<ExcelGrid> excelGridList)
        {
            // Min and max start from rect and can only grow outward, so the result always contains
            // rect, and empty lists return rect unchanged.
            double xStart = rect.X, yStart = rect.Y, width = rect.X + rect.Width, height = rect.Y + rect.Height;
            foreach (ImgClass img in list)
            {
                xStart = xStart > img.Img.Margin.Left ? img.Img.Margin.Left : xStart;
                yStart = yStart > img.Img.Margin.Top ? img.Img.Margin.Top : yStart;

                width = width < img.Img.Margin.Left + img.Img.Width ? img.Img.Margin.Left + img.Img.Width : width;
                height = height < img.Img.Margin.Top + img.Img.Height ? img.Img.Margin.Top + img.Img.Height : height;
            }
            foreach (ExcelGrid eg in excelGridList)
            {
                xStart = xStart > eg.Margin.Left ? eg.Margin.Left : xStart;
                yStart = yStart > eg.Margin.Top ? eg.Margin.Top : yStart;

                width = width < eg.Margin.Left + eg.Width + 10 ? eg.Margin.Left + eg.Width + 10 : width;
                height = height < eg.Margin.Top + eg.Height + 10 ? eg.Margin.Top + eg.Height + 10 : height;
            }
            return new Rect(xStart, yStart, width - xStart, height - yStart);
        }

        /// <summary>
        /// 选择多个元素
        /// 判断需要根据图片真实的起始点是哪里进行判断
        /// 使用图片上的点为中心点判断情况下会存在两张图片已经相交但是因为中心点超过了套索矩形的情况
        /// 这样的情况下松开会导致的情况是两张图片会同时变大
        /// 考虑将矩形的覆盖率大于80%作为判断的条件，65%的覆盖率情况下，如果第二张副本为了功能需要在粘贴后可以紧挨着第一张的情况会导致
        /// 两张图片放在一起的按住移动会导致同时选中两张图片问题
        /// 可旋转的状态下新增旋转判定，RenderTransform没有height与width这些数值的影响，因此可以直接获取Matrix
        /// 由于存在放大效果，需要获取当前图片的width与height这些数据的内容
        /// </summary>
        /// <param name="list"></param>
        /// <param name="excelGridList"></param>
        /// <returns></returns>
        public static Rect GetSelectRectCanRotate(List<ImgClass> list, List<ExcelGrid> excelGridList)
        {
            //1000000 相当于设置max值
            double xStart = 1000000, yStart = 1000000, width = 0, height = 0;
            foreach (ImgClass img in list)
            {
                //transform是图片的偏移情况
                System.Windows.Media.Transform transform = img.Img.RenderTransform;
                // TransformBounds gives the axis-aligned box around the image after its
                // RenderTransform, so a rotated image counts by its full rotated extent; Margin is
                // not read for images here. Images get the 10-unit padding as well: a 100×50 image
                // translated by (300, 200) contributes left 300, top 200, right 410, bottom 260.
                Rect curRect = transform.TransformBounds(new Rect(0, 0, img.Img.Width, img.Img.Height));
                double tmpStartX = curRect.TopLeft.X;//左上点比较
                double tmpStartY = curRect.TopLeft.Y;//左上点比较
                double tmpWidth = curRect.Width + 10;
                double tmpHeight = curRect.Height + 10;
                xStart = xStart > tmpStartX ? tmpStartX : xStart;
                yStart = yStart > tmpStartY ? tmpStartY : yStart;

                width = width < tmpStartX + tmpWidth ? tmpStartX + tmpWidth : width;
                height = height < tmpStartY + tmpHeight ? tmpStartY + tmpHeight : height;
            }

            foreach (ExcelGrid eg in excelGridList)
            {
                xStart = xStart > eg.Margin.Left ? eg.Margin.Left : xStart;
                yStart = yStart > eg.Margin.Top ? eg.Margin.Top : yStart;

                width = width < eg.Margin.Left + eg.Width + 10 ? eg.Margin.Left + eg.Width + 10 : width;
                height = height < eg.Margin.Top + eg.Height + 10 ? eg.Margin.Top + eg.Height + 10 : height;
            }

            return new Rect(xStart, yStart, width - xStart, height - yStart);
        }


        /// <summary>
        /// 重载方法，正常情况下采用的方法 因为一般内容不会超过画布范围
        /// </summary>
        /// <returns></returns>
        public static Rect GetSelectRectCanRotate(List<ImgClass> list, Rect rect, List<ExcelGrid> excelGridList)
        {
            // Same as the overload above, but seeded from rect so the result always contains it.
            double xStart = rect.X, yStart = rect.Y, width = rect.X + rect.Width, height = rect.Y + rect.Height;
            foreach (ImgClass img in list)
            {
                System.Windows.Media.Transform transform = img.Img.RenderTransform;
                Rect curRect = transform.TransformBounds(new Rect(0, 0, img.Img.Width, img.Img.Height));
                double tmpStartX = curRect.TopLeft.X;
                double tmpStartY = curRect.TopLeft.Y;
                double tmpWidth = curRect.Width + 10;
                double tmpHeight = curRect.Height + 10;
                xStart = xStart > tmpStartX ? tmpStartX : xStart;
                yStart = yStart > tmpStartY ? tmpStartY : yStart;

                width = width < tmpStartX + tmpWidth ? tmpStartX + tmpWidth : width;
                height = height < tmpStartY + tmpHeight ? tmpStartY + tmpHeight : height;
            }

            foreach (ExcelGrid eg in excelGridList)
            {
                xStart = xStart > eg.Margin.Left ? eg.Margin.Left : xStart;
                yStart = yStart > eg.Margin.Top ? eg.Margin.Top : yStart;

                width = width < eg.Margin.Left + eg.Width + 10 ? eg.Margin.Left + eg.Width + 10 : width;
                height = height < eg.Margin.Top + eg.Height + 10 ? eg.Margin.Top + eg.Height + 10 : height;
            }

            return new Rect(xStart, yStart, width - xStart, height - yStart);
        }

        /// <summary>
        /// 根据矩阵变换获取点
        /// </summary>       
        /// <param name="point">单点</param>
        /// <returns></returns>
        private static System.Windows.Point getPoint(Point point, System.Windows.Media.Transform tf)
        {
            // Applies the transform's affine matrix by hand, point as row vector times matrix. A
            // 90° rotation (M11 0, M12 1, M21 -1, M22 0) with no offset maps (10, 0) to (0, 10).
            return new System.Windows.Point
            {
                X = point.X * tf.Value.M11 + point.Y * tf.Value.M21 + tf.Value.OffsetX,
                Y = point.X * tf.Value.M12 + point.Y * tf.Value.M22 + tf.Value.OffsetY
            };
        }

        /// <summary>
        /// 重载判断图片是否被选中的方法来解决一个笔迹单位上有多个图片的情况也能被修改
        /// 算法具有不确定性，因此有些情况下可能会无法选择上元素
        /// </summary>
        /// <param name="img"></param>
        /// <param name="spc"></param>
        /// <returns></returns>
        public static bool IsImgSelected(Image img, StylusPointCollection spc, Rect rect)
        {
            //从image获取图片是否在矩形内
            double count = 0;
            //从rect获取图片是否在矩形内
            Transform rotateTransform = img.RenderTransform;
            // The corners of the image's own 0..width by 0..height box are mapped through
            // RenderTransform, giving the rotated quadrilateral used below.
            double width = img.Width;
            double height = img.Height;
            //red
            Point topLeftPoint = getPoint(new Point(0, 0), rotateTransform);
            //green
            Point topRightPoint = getPoint(new Point(width, 0), rotateTransform);
            //blue
            Point bottomLeftPoint = getPoint(new Point(0, height), rotateTransform);
            //gray
            Point bottomRightPoint = getPoint(new Point(width, height), rotateTransform);

            // The first stylus point inside the quadrilateral selects the image. A point is inside
            // when, for both pairs of opposite edges traversed in opposite directions, its
            // GetCross values have the same sign, so their product is at least 0. Points on an
            // edge therefore count as inside.
            foreach (StylusPoint stylusPoint in spc)
            {
                Point point = (Point)stylusPoint;
                //不相交则点在矩形外边
                if (GetCross(topLeftPoint, bottomLeftPoint, point) * GetCross(bottomRightPoint, topRightPoint, point) >= 0 &&
                    GetCross(bottomLeftPoint, bottomRightPoint, point) * GetCross(topRightPoint, topLeftPoint, point) >= 0)
                    count += 1;
                if (count >= 1)
                    return true;
            }

            // Next, the transformed image's bounding box is tested against the lasso rect;
            // isOverlap needs strict overlap, so boxes that only touch fail.
            Rect curRect = new Rect(0, 0, width, height);
            curRect.Transform(new Matrix() { M11 = rotateTransform.Value.M11, M12 = rotateTransform.Value.M12, M21 = rotateTransform.Value.M21, M22 = rotateTransform.Value.M22, OffsetX = rotateTransform.Value.OffsetX, OffsetY = rotateTransform.Value.OffsetY });
            if (isOverlap(rect, curRect))
            {
                return true;
            }

            //防止出现当只有四个角的四个点划动掠过矩形时出现无法框选上的情况，但是目前会存在一个问题就是当画布上笔迹过多的情况下可以会导致特定几个点可以框选上对应的图片资源
            //每个image均会有四个点的绘制，检测是否会有检测到的几个点和按下的点在同一半平面上，从而可以故意造成多选的问题
            if (spc.Count == 5)
            {
                // A five-point stroke is read as a drawn rectangle with its first four points in
                // top-left, bottom-left, bottom-right, top-right order. Points of the image mapped
                // by getPoint are then tested against that quadrilateral with the same half-plane
                // rule.
                topLeftPoint = new Point(spc[0].X, spc[0].Y);
                bottomLeftPoint = new Point(spc[1].X, spc[1].Y);
                bottomRightPoint = new Point(spc[2].X, spc[2].Y);
                topRightPoint = new Point(spc[3].X, spc[3].Y);

                Point point = getPoint(new Point(0, 0), rotateTransform);
                if (GetCross(topLeftPoint, bottomLeftPoint, point) * GetCross(bottomRightPoint, topRightPoint, point) >= 0 &&
                    GetCross(bottomLeftPoint, bottomRightPoint, point) * GetCross(topRightPoint, topLeftPoint, point) >= 0)
                    return true;
                point = getPoint(new Point(0, 0), rotateTransform);
                if (GetCross(topLeftPoint, bottomLeftPoint, point) * GetCross(bottomRightPoint, topRightPoint, point) >= 0 &&
                    GetCross(bottomLeftPoint, bottomRightPoint, point) * GetCross(topRightPoint, topLeftPoint, point) >= 0)
                    return true;
                point = getPoint(new Point(0, height), rotateTransform);
                if (GetCross(topLeftPoint, bottomLeftPoint, point) * GetCross(bottomRightPoint, topRightPoint, point) >= 0 &&
                    GetCross(bottomLeftPoint, bottomRightPoint, point) * GetCross(topRightPoint, topLeftPoint, point) >= 0)
                    return true;
                point = getPoint(new Point(width, height), rotateTransform);
                if (GetCross(topLeftPoint, bottomLeftPoint, point) * GetCross(bottomRightPoint, topRightPoint, point) >= 0 &&
                    GetCross(bottomLeftPoint, bottomRightPoint, point) * GetCross(topRightPoint, topLeftPoint, point) >= 0)
                    return true;
            }

            //判断图片和矩形是否存在相交的关系，相交则返回真，要么全在矩形内，要么全部不在矩形内。
            //判断图片的起始点以及长宽是否出界
            if (img.Margin.Left > rect.X + rect.Width)
                return false;
            if (img.Margin.Top > rect.Y + rect.Height)
                return false;
            if (img.Margin.Left + img.Width < rect.X)
                return false;
            if (img.Margin.Top + img.Height < rect.Y)
                return false;

            // The last check uses Margin and size and ignores RenderTransform. The four tests
            // above return false when the boxes are apart on an axis; otherwise the overlap area
            // divided by the image area must reach 0.6. An image at (0, 0) sized 100×100 against
            // rect (40, 0, 100, 100) overlaps 60×100, a ratio of 0.6, so it is selected.
            double x = Math.Min(img.Margin.Left + img.Width, rect.X + rect.Width) - Math.Max(img.Margin.Left, rect.X);
            double y = Math.Min(img.Margin.Top + img.Height, rect.Y + rect.Height) - Math.Max(img.Margin.Top, rect.Y);
            double z = x * y;
            double c = img.Width * img.Height;
            //可调
            if (z / c >= 0.6)
                return true;
            else
                return false;
        }


        /// <summary>
        /// 重载判断图片是否被选中的方法来解决一个笔迹单位上有多个图片的情况也能被修改
        /// </summary>
        /// <param name="excelGrid"></param>
        /// <param name="spc"></param>
        /// <returns></returns>
        public static bool IsExcelGridSelected(ExcelGrid excelGrid, StylusPointCollection spc, Rect rect)
        {
            //改进多选的判断逻辑，该方法会对点数计数，当有多个点位于矩形内部时将会判断为选中
            int count = 0;
            // Tables are tested as axis-aligned boxes from Margin, Width and Height; the check is
            // inclusive, and the first point inside selects the table.
            foreach (StylusPoint stylusPoint in spc)
            {
                Point point = (Point)stylusPoint;
                if (point.X >= excelGrid.Margin.Left && point.X <= excelGrid.Margin.Left + excelGrid.Width &&
                    point.Y >= excelGrid.Margin.Top && point.Y <= excelGrid.Margin.Top + excelGrid.Height)
                    count++;
                if (count >= 1)
                    return true;
            }


            // Then comes overlap with the lasso rect, and failing that the same 0.6 coverage rule
            // as images, measured against the table's own area without the 10-unit padding used by
            // GetSelectRect.
            Rect curRect = new Rect(excelGrid.Margin.Left, excelGrid.Margin.Top, excelGrid.Width, excelGrid.Height);
            if (isOverlap(rect, curRect))
            {
                return true;
            }
            //判断图片和矩形是否存在相交的关系，相交则返回真，要么全在矩形内，要么全部不在矩形内。
            if (excelGrid.Margin.Left > rect.X + rect.Width)
                return false;
            if (excelGrid.Margin.Top > rect.Y + rect.Height)
                return false;
            if (excelGrid.Margin.Left + excelGrid.Width < rect.X)
                return false;
            if (excelGrid.Margin.Top + excelGrid.Height < rect.Y)
                return false;
            double x = Math.Min(excelGrid.Margin.Left + excelGrid.Width, rect.X + rect.Width) - Math.Max(excelGrid.Margin.Left, rect.X);
            double y = Math.Min(excelGrid.Margin.Top + excelGrid.Height, rect.Y + rect.Height) - Math.Max(excelGrid.Margin.Top, rect.Y);
            double z = x * y;
            double c = excelGrid.Width * excelGrid.Height;
            //可调
            if (z / c >= 0.6)
                return true;
            else
                return false;
        }


        /// <summary>
        /// 单击状态下判断选中图片
        /// </summary>
        /// <param name="img"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool IsImgSelectedBySingleClick(Image img, double x, double y)
        {
            // The comparisons are strict, so a tap exactly on the edge misses, and position comes
            // from Margin, so RenderTransform is not considered.
            if (x > img.Margin.Left && x < img.Margin.Left + img.Width &&
                y > img.Margin.Top && y < img.Margin.Top + img.Height)
            {
                return true;
            }
            return false;
        }

        public static bool IsImgSelectedBySingleClickCanRotate(Image img, double x, double y)
        {
            //获取点击位置与被选中图片的位置坐标的关系进行判断
            Transform rotateTransform = img.RenderTransform;
            double width = img.Width;
            double height = img.Height;
            //red
            Point topLeftPoint = getPoint(new Point(0, 0), rotateTransform);
            //green
            Point topRightPoint = getPoint(new Point(width, 0), rotateTransform);
            //blue
            Point bottomLeftPoint = getPoint(new Point(0, height), rotateTransform);
            //gray
            Point bottomRightPoint = getPoint(new Point(width, height), rotateTransform);


            // Uses the same quadrilateral test as IsImgSelected with a single point, so a tap on
            // an edge of the rotated image counts as a hit.
            Point point = new Point(x, y);
            if (GetCross(topLeftPoint, bottomLeftPoint, point) * GetCross(bottomRightPoint, topRightPoint, point) >= 0 &&
                GetCross(bottomLeftPoint, bottomRightPoint, point) * GetCross(topRightPoint, topLeftPoint, point) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断点p在向量p1p2的哪个方向
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static double GetCross(Point p1, Point p2, Point p)
        {
            // Z component of the cross product (p2 − p1) × (p − p1): zero when p lies on the line
            // through p1 and p2, with opposite signs on its two sides. With p1 (0, 0) and p2 (10,
            // 0), p (5, 3) gives 30 and p (5, −3) gives −30.
            return (p2.X - p1.X) * (p.Y - p1.Y) - (p.X - p1.X) * (p2.Y - p1.Y);
        }

        /// <summary>
        /// 判断两个矩形是否相交
        /// </summary>
        /// <param name="rc1"></param>
        /// <param name="rc2"></param>
        /// <returns></returns>
        public static bool isOverlap(Rect rc1, Rect rc2)
        {
            // Strict inequalities mean rectangles that only share an edge do not overlap: (0, 0,
            // 10, 10) and (10, 0, 5, 5) fail because 0 + 10 > 10 is false.
            if ((rc1.X + rc1.Width > rc2.X) &&
                (rc2.X + rc2.Width > rc1.X) &&
                (rc1.Y + rc1.Height > rc2.Y) &&
                (rc2.Y + rc2.Height > rc1.Y)) return true; else return false;
        }
    }
}
