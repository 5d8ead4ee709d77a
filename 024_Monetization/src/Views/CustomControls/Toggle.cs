/*
 * A ToggleButton that adds only a ButtonWidth dependency property, defaulting to 0, for its style
 * or template to bind to; it has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Monetization.Views.CustomControls
{
    public class Toggle : ToggleButton
    {
        public double ButtonWidth
        {
            get { return (double) GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth", typeof(double), typeof(Toggle), new PropertyMetadata(0D));
    }
}
