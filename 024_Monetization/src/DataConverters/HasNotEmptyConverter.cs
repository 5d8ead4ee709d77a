using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Monetization.DataConverters
{
    /// <summary>
    /// True when the text is not empty and every flag after it is true: a filled field shown as an error.
    /// </summary>
    public class HasNotEmptyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(values.FirstOrDefault() as string) && values.Skip(1).All(x => x is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
