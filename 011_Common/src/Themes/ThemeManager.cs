using System;
using System.Windows;
using System.Windows.Controls;

namespace Dravoto.Themes
{
    /// <summary>
    /// Puts a named theme (Themes/&lt;name&gt;.xaml of this assembly) into a control's resources.
    /// </summary>
    public static class ThemeManager
    {
        public static void ApplyTheme(ContentControl control, string themeName)
        {
            var theme = new ResourceDictionary
            {
                Source = new Uri("/QuavaLia;component/src/Themes/" + themeName + ".xaml", UriKind.Relative)
            };
            control.Resources.MergedDictionaries.Add(theme);
        }
    }
}
