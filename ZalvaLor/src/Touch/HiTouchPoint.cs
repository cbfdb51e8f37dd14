/*
 * Records the size and position of a touch contact and decides whether the contact is large enough
 * to count as an eraser. Values read from WPF touch data or passed as doubles are rounded to three
 * decimal places through DoubleUtil.
 */
using System;
using System.Windows.Input;
using System.Windows;
using ZalvaLor.Util;

namespace ZalvaLor.Touch
{
    public sealed class HiTouchPoint
    {
        private Size size;
        private Point position;

        #region 构造方法

        public HiTouchPoint()
        {
        }

        /// <summary>
        /// Null event args leave size and position at their zero defaults; otherwise the point is
        /// read relative to element.
        /// </summary>
        public HiTouchPoint(TouchEventArgs e, IInputElement element)
        {
            if (null == e) return;

            var point = e.GetTouchPoint(element) as TouchPoint;
            Init(point);
        }

        public HiTouchPoint(TouchPoint point)
        {
            Init(point);
        }

        /// <summary>
        /// Rounds double inputs to three decimals, so 12.34567 becomes 12.346; the int overload
        /// below stores its values as given.
        /// </summary>
        public HiTouchPoint(double width, double height, double x, double y)
        {
            size.Width = DoubleUtil.ChangeDoubleValue(width);
            size.Height = DoubleUtil.ChangeDoubleValue(height);
            position.X = DoubleUtil.ChangeDoubleValue(x);
            position.Y = DoubleUtil.ChangeDoubleValue(y);
        }

        public HiTouchPoint(int width, int height, int x, int y)
        {
            size.Width = width;
            size.Height = height;
            position.X = x;
            position.Y = y;
        }

        #endregion

        #region 属性

        public Size Size
        {
            get { return size; }
            set { size = value; }
        }

        public Point Position
        {
            get { return position; }
            set { position = value; }
        }

        #endregion

        #region 公开的方法

        /// <summary>
        /// Truncates the contact size to whole numbers and scales it by widthRatio. The result is
        /// true when the scaled contact exceeds the eraser in both dimensions, in either
        /// orientation. Example: size 30.7 × 20.2 with ratio 2 gives height 40 and width 60; an
        /// eraser of 35 × 50 passes the first test because 40 &gt; 35 and 60 &gt; 50.
        /// </summary>
        public bool IsEraseMode(double widthRatio, Size eraseSize)
        {
            double height = (int)size.Height * widthRatio;
            double width = (int)size.Width * widthRatio;

            // 必须同时满足它们的宽高大于橡皮擦的宽高
            bool result = ((height > eraseSize.Width && width > eraseSize.Height) ||
                (height > eraseSize.Height && width > eraseSize.Width));

            return result;
        }

        /// <summary>
        /// Values are assigned through System.Windows.Size, so a negative width or height throws
        /// ArgumentException.
        /// </summary>
        public void SetSize(int width, int height)
        {
            this.size.Width = width;
            this.size.Height = height;
        }

        public void SetPosition(int x, int y)
        {
            this.position.X = x;
            this.position.Y = y;
        }

        #endregion

        #region 私有的方法

        private void Init(TouchPoint point)
        {
            if (null == point) return;
            size.Width = DoubleUtil.ChangeDoubleValue(point.Size.Width);
            size.Height = DoubleUtil.ChangeDoubleValue(point.Size.Height);
            position.X = DoubleUtil.ChangeDoubleValue(point.Position.X);
            position.Y = DoubleUtil.ChangeDoubleValue(point.Position.Y);
        }

        private static double ChangeDoubleValue(double val)
        {
            return Math.Round(val, 3);
        }

        #endregion
    }
}
