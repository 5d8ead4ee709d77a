/*
 * Decides whether a placeholder hint over a text input is shown, from two bound booleans. The hint
 * is Visible only when the first value is true and the second is false, or when either value is
 * not a bool; any other combination gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Feedback.Converters
{
    public class TextInputToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects at least two values. A binding that has not yet produced a bool, such as an
            // unset value, skips this block and falls through to Visible.
            if (values[0] is bool && values[1] is bool)
            {
                bool elementNotInFocus = !(bool) values[0];
                bool hasText = (bool) values[1];

                if (elementNotInFocus || hasText)
                {
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter is one-way, so a two-way binding on it fails here.
            throw new NotSupportedException();
        }
    }
}
