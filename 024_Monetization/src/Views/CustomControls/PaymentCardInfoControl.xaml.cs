/*
 * A payment card entry control that cancels copy and paste anywhere inside it. It runs the
 * inherited InputFieldGotFocusCommand whenever the card number, month, year or CVC box gains
 * focus.
 */
using System.Windows;

namespace Monetization.Views.CustomControls
{
    public partial class PaymentCardInfoControl : PaymentCardInfoControlBase
    {
        public PaymentCardInfoControl()
        {
            this.InitializeComponent();

			// Handling Ctrl+V is not avaliable from XAML!
            DataObject.AddPastingHandler(this, this.RejectPaste);
            // The handlers are attached to the control itself, so copy and paste events that
            // bubble up from any child text box are caught.
            DataObject.AddCopyingHandler(this, this.RejectCopy);

            this.CardNumberTextBox.GotFocus += this.OnInputFieldGotFocus;
            this.MonthTextBox.GotFocus += this.OnInputFieldGotFocus;
            this.YearTextBox.GotFocus += this.OnInputFieldGotFocus;
            this.CvcTextBox.GotFocus += this.OnInputFieldGotFocus;
        }

        private void OnInputFieldGotFocus(object sender, RoutedEventArgs e)
        {
            this.InputFieldGotFocusCommand?.Execute(null);
        }

        private void RejectCopy(object sender, DataObjectCopyingEventArgs e)
        {
            // Cancelling stops the copy command, so the selected text does not reach the
            // clipboard.
            e.CancelCommand();
        }

        private void RejectPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Cancelling stops the paste, so clipboard text is not inserted.
            e.CancelCommand();
        }

    }
}
