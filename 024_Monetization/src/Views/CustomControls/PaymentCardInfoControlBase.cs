/*
 * A base user control that exposes InputFieldGotFocusCommand as a bindable dependency property,
 * defaulting to null, which the payment card control runs when any of its input fields gains
 * focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Monetization.Views.CustomControls
{
    public class PaymentCardInfoControlBase : UserControl
    {
        public static readonly DependencyProperty InputFieldGotFocusCommandProperty =
            DependencyProperty.Register("InputFieldGotFocusCommand", typeof(ICommand),
                typeof(PaymentCardInfoControlBase), new PropertyMetadata(null));

        public ICommand InputFieldGotFocusCommand
        {
            get => (ICommand)GetValue(InputFieldGotFocusCommandProperty);
            set => SetValue(InputFieldGotFocusCommandProperty, value);
        }
    }
}
