/*
 * A binding converter that rounds a numeric value for display; converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace JalteLor
{
    /// <summary>
    /// 继承IValueConverter类，转换数值为int类型
    /// </summary>
    public class ThumbTagToInt : IValueConverter
    {
        public object Convert(object value, Type targetType,    //转换数据
            object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if value is null or not a boxed double.
            double num = (double)value;
            // Math.Round rounds halves to even, so 2.5 gives 2, and it returns a double.
            return Math.Round(num);     //返回小数取整结果
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
