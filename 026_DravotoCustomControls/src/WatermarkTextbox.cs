using System.Windows;
using System.Windows.Controls;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// Text box that shows Watermark while it is empty.
    /// </summary>
    public class WatermarkTextbox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark",
                typeof(string), typeof(WatermarkTextbox), new PropertyMetadata(string.Empty));

        static WatermarkTextbox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextbox), new FrameworkPropertyMetadata(typeof(WatermarkTextbox)));
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
    }
}
