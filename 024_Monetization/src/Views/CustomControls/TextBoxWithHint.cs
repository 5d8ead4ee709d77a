/*
 * A TextBox with two extra dependency properties: Hint, a string defaulting to null, and Error, a
 * flag defaulting to false. The class itself reads neither of them, so both are left for styles,
 * templates or bindings to use.
 */
using System.Windows;
using System.Windows.Controls;

namespace Monetization.Views.CustomControls
{
    public class TextBoxWithHint : TextBox
    {
        /// <summary>
        /// nameof keeps the registered name in step with the Hint property if it is renamed.
        /// </summary>
        public static readonly DependencyProperty HintProperty = 
            DependencyProperty.Register(
                nameof(Hint), typeof(string), typeof(TextBoxWithHint), new PropertyMetadata(null));
        public string Hint
        {
            get { return (string) GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public static readonly DependencyProperty ErrorProperty =
            DependencyProperty.Register(
                nameof(Error), typeof(bool), typeof(TextBoxWithHint), new PropertyMetadata(false));
        public bool Error
        {
            get { return (bool) GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }
    }
}
