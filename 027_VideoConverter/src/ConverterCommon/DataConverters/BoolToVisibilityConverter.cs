using System.Windows;

namespace ConverterCommon.DataConverters
{
    public static class BoolToVisibilityConverter
    {
        /// <summary>
        /// True shows, false collapses.
        /// </summary>
        public static Visibility Convert(bool value)
        {
            return value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
