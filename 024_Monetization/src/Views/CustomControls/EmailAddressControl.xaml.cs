/*
 * An email entry control that runs the inherited InputFieldGotFocusCommand, if one is bound, each
 * time its email text box gains focus.
 */
using System.Windows;

namespace Monetization.Views.CustomControls
{
    public partial class EmailAddressControl : EmailAddressControlBase
    {
        public EmailAddressControl()
        {
            this.InitializeComponent();
            
            this.EmailTextBox.GotFocus += this.OnInputFieldGotFocus;
        }

        private void OnInputFieldGotFocus(object sender, RoutedEventArgs e)
        {
            this.InputFieldGotFocusCommand?.Execute(null);
        }
    }
}
