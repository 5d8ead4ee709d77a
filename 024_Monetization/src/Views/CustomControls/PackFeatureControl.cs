using System.Windows;
using System.Windows.Controls;

namespace Monetization.Views.CustomControls
{
    /// <summary>
    /// One line of a pack's feature list: a marker and the feature's text.
    /// </summary>
    public class PackFeatureControl : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(PackFeatureControl),
                new PropertyMetadata(null, (d, e) => ((PackFeatureControl)d).Content = e.NewValue));

        public static readonly DependencyProperty MarkerStyleProperty =
            DependencyProperty.Register("MarkerStyle", typeof(Style), typeof(PackFeatureControl));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Style MarkerStyle
        {
            get { return (Style)GetValue(MarkerStyleProperty); }
            set { SetValue(MarkerStyleProperty, value); }
        }
    }
}
