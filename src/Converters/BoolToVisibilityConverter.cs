/*
 * Turns a bound value into WPF visibility: only a boolean true gives Visible, anything else
 * including null gives Collapsed, and Invert swaps the two. Converting back returns whether the
 * value is Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lanlanex.WPF.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = value is bool b && b;
            if (Invert) result = !result;
            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility v && v == Visibility.Visible;
        }
    }
}
