using System;
using System.Globalization;
using Xamarin.Forms;

namespace Caldeno.Converters
{
    public class BoolInverseConverter : IValueConverter
    {
        public BoolInverseConverter()
        {
        }

        /// <summary>
        /// Throws if value is null or not a bool.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }

        /// <summary>
        /// Returns the inverted value. Throws if value is null or not a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }
    }
}
