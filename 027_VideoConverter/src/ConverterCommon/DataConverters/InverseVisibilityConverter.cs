using System.Windows;

namespace ConverterCommon.DataConverters
{
    public static class InverseVisibilityConverter
    {
        /// <summary>
        /// Back from a Visibility to the bool BoolToVisibilityConverter takes: only Visible is true.
        /// </summary>
        public static bool Convert(Visibility value)
        {
            return value == Visibility.Visible;
        }
    }
}
