/*
 * Maps a bool to Visibility the opposite way: true collapses the element and false shows it.
 * Paired with the plain converter, one flag can show one element while hiding another. Null or
 * non-bool input gives null.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace VideoConverter.Converters
{
  [ValueConversion(typeof(bool), typeof(Visibility))]
  public class InverseVisibilityConverter : IValueConverter
  {


    public object Convert(object value, Type targetType, object parameter,
    System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;

      if (value is bool)
      {
        if ((bool)value)
          return Visibility.Collapsed;
        else
          return Visibility.Visible;
      }
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
