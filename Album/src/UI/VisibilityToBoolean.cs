/*
 * Converts between Visibility and bool for two-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Album.UI
{
    /// <summary>
    /// Visible 与 true 互转
    /// </summary>
    public class VisibilityToBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible gives true; Hidden and Collapsed both give false.
            return (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and false both give Collapsed, never Hidden, so Hidden converted and back
            // returns as Collapsed.
            return (bool?)value == true ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
