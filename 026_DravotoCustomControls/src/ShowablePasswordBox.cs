/*
 * Pairs a masked PasswordBox and a plain TextBox from the template, showing one of them according
 * to ShowPassword and keeping Password in step with the visible one. When the user types in a
 * part, Password is written with PasswordChangedByInput set, so the property callback does not
 * write back. When code writes into a part, PasswordChangedManually is set, so the part's change
 * handler does not write Password back. Flipping ShowPassword loads the newly visible part from
 * Password. Class-wide handlers pass focus to the visible part, select all on focus or
 * double-click, and swallow the first click on an unfocused control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
    public class ShowablePasswordBox : Control
    {
        #region Template Constants

        private const string PART_passwordText = "PART_Text";
        private const string PART_passwordAsterisk = "PART_Asterisk";

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
           "Password",
           typeof(string),
           typeof(ShowablePasswordBox),
           new PropertyMetadata(
               string.Empty,
               OnPasswordChanged));

        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        /// <summary>
        /// Pushes an outside change of Password into the visible part only; the hidden part is
        /// filled when ShowPassword flips.
        /// </summary>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShowablePasswordBox thisForm = (ShowablePasswordBox)d;

            if (thisForm == null)
            {
                return;
            }

            // The change came from typing in a part, which already holds the value; the flag is
            // consumed here.
            if (thisForm.PasswordChangedByInput)
            {
                thisForm.PasswordChangedByInput = false;
                return;
            }

            if (thisForm.ShowPassword)
            {
                if (thisForm.TextBox != null)
                {
                    // Raised around the write so the part's change handler ignores the resulting
                    // event.
                    thisForm.PasswordChangedManually = true;
                    thisForm.TextBox.Text = (string)e.NewValue;
                    thisForm.PasswordChangedManually = false;
                }
            }
            else
            {
                if (thisForm.PasswordBox != null)
                {
                    thisForm.PasswordChangedManually = true;
                    thisForm.PasswordBox.Password = (string)e.NewValue;
                    thisForm.PasswordChangedManually = false;
                }
            }
        }

        public static DependencyProperty ShowPasswordProperty =
            DependencyProperty.Register(
                "ShowPassword",
                typeof(bool),
                typeof(ShowablePasswordBox),
                new PropertyMetadata(
                    false,
                    OnShowPasswordChanged));

        public bool ShowPassword
        {
            get
            {
                return (bool)GetValue(ShowPasswordProperty);
            }
            set
            {
                SetValue(ShowPasswordProperty, value);
            }
        }

        /// <summary>
        /// Shows one part and hides the other, then copies Password into the part being shown so it
        /// is current.
        /// </summary>
        private static void OnShowPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShowablePasswordBox thisform = (ShowablePasswordBox)d;
            if ((bool)e.NewValue)
            {
                if (thisform.PasswordBox != null)
                {
                    thisform.PasswordBox.Visibility = Visibility.Collapsed;
                }

                if (thisform.TextBox != null)
                {
                    thisform.TextBox.Visibility = Visibility.Visible;
                    thisform.PasswordChangedManually = true;
                    thisform.TextBox.Text = thisform.Password;
                    thisform.PasswordChangedManually = false;
                }
            }
            else
            {
                if (thisform.PasswordBox != null)
                {
                    thisform.PasswordBox.Visibility = Visibility.Visible;
                    thisform.PasswordChangedManually = true;
                    thisform.PasswordBox.Password = thisform.Password;
                    thisform.PasswordChangedManually = false;
                }

                if (thisform.TextBox != null)
                {
                    thisform.TextBox.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region Constructor

        public ShowablePasswordBox()
        {
            // Makes the control pick up the default style keyed by this type, which supplies the
            // two template parts.
            DefaultStyleKey = typeof(ShowablePasswordBox);
            // Passing true attaches the handlers even to events already marked handled by inner
            // elements.
            AddHandler(PreviewMouseLeftButtonDownEvent,
               new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent,
               new RoutedEventHandler(SelectAllText), true);
            AddHandler(MouseDoubleClickEvent,
               new RoutedEventHandler(SelectAllText), true);
            AddHandler(GotFocusEvent,
                new RoutedEventHandler(ShowablePasswordBox_GotFocus), true);
        }

        #endregion

        #region Template Parts

        System.Windows.Controls.PasswordBox PasswordBox { get; set; }
        System.Windows.Controls.TextBox TextBox { get; set; }

        #endregion

        #region Private Fields

        private bool PasswordChangedByInput { get; set; }
        private bool PasswordChangedManually { get; set; }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Old parts are unsubscribed before being replaced. The stored password is pushed into the
        /// new visible part before subscribing, so that write raises no change back into Password.
        /// </summary>
        public override void OnApplyTemplate()
        {
            UnsubscribeFromTemplatePartEvents();
            base.OnApplyTemplate();

            PasswordBox = GetTemplateChild(PART_passwordAsterisk) as System.Windows.Controls.PasswordBox;
            if (PasswordBox != null)
            {
                if (this.ShowPassword)
                {
                    PasswordBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PasswordBox.Visibility = Visibility.Visible;
                }
            }

            TextBox = GetTemplateChild(PART_passwordText) as System.Windows.Controls.TextBox;
            if (TextBox != null)
            {
                if (this.ShowPassword)
                {
                    TextBox.Visibility = Visibility.Visible;
                }
                else
                {
                    TextBox.Visibility = Visibility.Collapsed;
                }
            }

            if (!string.IsNullOrWhiteSpace(Password))
            {
                // Calls the callback directly with equal old and new values, because setting an
                // unchanged property would not raise it.
                OnPasswordChanged(this, new DependencyPropertyChangedEventArgs(PasswordProperty, Password, Password));
            }

            SubscribeToTemplatePartEvents();
        }
        
        private void UnsubscribeFromTemplatePartEvents()
        {
            if (this.PasswordBox != null)
            {
                PasswordBox.PasswordChanged -= this.PasswordBoxPasswordChanged;
            }

            if (this.TextBox != null)
            {
                TextBox.TextChanged -= this.TextBoxTextChanged;
            }
        }
        
        private void SubscribeToTemplatePartEvents()
        {
            if (this.PasswordBox != null)
            {
                PasswordBox.PasswordChanged += this.PasswordBoxPasswordChanged;
            }

            if (this.TextBox != null)
            {
                TextBox.TextChanged += this.TextBoxTextChanged;
            }
        }

        /// <summary>
        /// Sets PasswordChangedByInput before assigning Password, so OnPasswordChanged returns
        /// without rewriting the TextBox.
        /// </summary>
        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;

            if (tb == null)
            {
                return;
            }

            if (this.PasswordChangedManually)
            {
                return;
            }

            this.PasswordChangedByInput = true;
            this.Password = tb.Text;
        }

        /// <summary>
        /// Same pattern as TextBoxTextChanged, for the masked box.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (System.Windows.Controls.PasswordBox)sender;

            if (passwordBox == null)
            {
                return;
            }

            if (this.PasswordChangedManually)
            {
                return;
            }

            this.PasswordChangedByInput = true;
            this.Password = passwordBox.Password;
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Acts only when the event's original source is this control itself, and selects in
        /// whichever part is visible.
        /// </summary>
        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            var showablePasswordBox = e.OriginalSource as ShowablePasswordBox;

            if (showablePasswordBox != null)
            {
                if (showablePasswordBox.ShowPassword)
                {
                    showablePasswordBox.TextBox.SelectAll();   
                }
                else
                {
                    showablePasswordBox.PasswordBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Walks up from the clicked element to the enclosing ShowablePasswordBox.
        /// </summary>
        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the ShowablePasswordBox
            DependencyObject parent = e.OriginalSource as UIElement;

            while (parent != null && !(parent is ShowablePasswordBox))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
            {
                var showablePasswordBox = (ShowablePasswordBox)parent;
                if (!showablePasswordBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and
                    // stop further processing of this click event.
                    showablePasswordBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Focus given to the control itself is passed on to whichever part is visible, so typing
        /// goes into it.
        /// </summary>
        private void ShowablePasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var thisForm = (ShowablePasswordBox)sender;

            if (this.ShowPassword)
            {
                if (thisForm.TextBox != null)
                {
                    thisForm.TextBox.Focus();
                }
            }
            else
            {
                if (thisForm.PasswordBox != null)
                {
                    thisForm.PasswordBox.Focus();
                }
            }
        }

        #endregion
    }
}
