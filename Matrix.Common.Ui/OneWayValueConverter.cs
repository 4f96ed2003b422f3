using System;
using System.Globalization;
using System.Windows.Data;

namespace Matrix
{
    /// <summary>
    /// A converter of a binding that goes one way, from the source to the view: a subclass gives
    /// Convert only.
    /// </summary>
    public abstract class OneWayValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
