/*
 * Turns a TimeSpan into a count of microseconds by dividing its 100-nanosecond ticks by 10. For
 * example, 1.5 s is 15,000,000 ticks, which gives 1,500,000. It can be called through the
 * object-based Convert or the static overload, and converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Globalization;
using VideoConverter.Models;

namespace VideoConverter.DataConverters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class TimeSpanToMicroSecsConverter
    {
        public object Convert(object value, Type targetType,
                                object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (value is TimeSpan)
            {
                // Integer division drops any leftover tick: 15 ticks gives 1 µs. Any value that is
                // not a TimeSpan gives null.
                return ((TimeSpan) value).Ticks/10;
            }
            return null;
        }

        public static long Convert(TimeSpan time)
        {
            return time.Ticks/10;
        }

        public object ConvertBack(object value, Type targetType,
                                    object parameter, CultureInfo culture)
        {
            // Only the forward direction exists; a two-way binding that writes back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
