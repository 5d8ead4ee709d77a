/*
 * WPF one-way binding converter that turns a Currency value into its currency sign for display;
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Monetization.Payments;

namespace Monetization.DataConverters
{
    [ValueConversion( typeof( Currency ), typeof( string ) )]
    public class CurrencyToCurrencySignConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // Any value that is not a Currency, including null, falls back to the USD sign instead
            // of failing the binding.
            return !( value is Currency ) ? Currency.USD.ToCurrencySign() : ( (Currency) value ).ToCurrencySign();
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // One-way only, so a two-way binding on this converter throws here.
            throw new NotSupportedException();
        }
    }
}
