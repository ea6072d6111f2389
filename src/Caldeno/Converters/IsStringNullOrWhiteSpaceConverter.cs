/*
 * Three value converters, each also a markup extension whose ProvideValue returns the instance
 * itself, so XAML can create them inline without a resource entry. Only Convert does real work.
 * The ConvertBack methods return fixed constants and ignore their input.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Converters
{
    public class IsStringNullOrWhiteSpaceConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value casts fine and yields true. A non-string value throws
            // InvalidCastException.
            return string.IsNullOrWhiteSpace((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class IsValueGreaterThanOrEqualToBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueToCompare = 0;
            // A string is parsed with int.Parse, which throws on non-numeric text. Null or any
            // type other than string and int compares as 0.
            if (value is String stringValue)
            {
                valueToCompare = int.Parse(stringValue);
            }
            else if (value is int integer)
            {
                valueToCompare = integer;
            }

            // The parameter must be an integer in string form. For example, value "7" with
            // parameter "5" gives true, and null with "1" gives false.
            var parameterInt = int.Parse((string)parameter);

            return valueToCompare >= parameterInt;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class IsValueGThan0ToBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            // Unboxing needs a boxed int: 3 gives true, 0 gives false, and null or a string
            // throws.
            return ((int)value) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }


}
