/*
 * Adds an image part and an editable text part to a combo box template and keeps them in step with
 * the EditableImage and EditableText properties. TextCangedManual works as an editing flag:
 * focusing the text part sets it, and losing focus copies the typed text into EditableText and
 * clears it. While the flag is set, text pushed in from outside focuses the text part and puts the
 * caret at the end. Setting or clearing the flag from code moves focus into or out of the text
 * part.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Dravoto.CustomControls
{
    public class ComboBoxEditWithImg : ComboBox
    {
        #region Fields
        public static readonly DependencyProperty EditableImageProperty =
            DependencyProperty.Register("EditableImage", typeof(BitmapSource), typeof(ComboBoxEditWithImg), new PropertyMetadata(null, OnEditableImagePropertyChanged));

        /// <summary>
        /// EditableText defaults to empty and reaches the text part through its callback or
        /// OnApplyTemplate. Typed text flows back into it only on LostFocus.
        /// </summary>
        public static readonly DependencyProperty EditableTextProperty =
            DependencyProperty.Register("EditableText", typeof(string), typeof(ComboBoxEditWithImg), new PropertyMetadata(string.Empty, OnEditableTextPropertyChanged));

         public static readonly DependencyProperty TextCangedManualProperty =
            DependencyProperty.Register("TextCangedManual", typeof(bool), typeof(ComboBoxEditWithImg), new PropertyMetadata(false, OnTextCangedManualPropertyChanged));

        private const string PART_EditableImage = "PART_EditableImage";
        private const string PART_EditableText = "PART_EditableText";
        #endregion

        #region Protected Properties
        /// <summary>
        /// Template parts, null until OnApplyTemplate finds them. The EditableImage and
        /// EditableText callbacks skip their work until then.
        /// </summary>
        internal TextBox EditableTextPart { get; set; }
              
        internal Image EditableImagePart { get; set; }
        #endregion

        #region Dependency Propertyes

        public BitmapSource EditableImage
        {
            get { return (BitmapSource)GetValue(EditableImageProperty); }
            set { SetValue(EditableImageProperty, value); }
        }

        private static void OnEditableImagePropertyChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            ComboBoxEditWithImg wnd = c as ComboBoxEditWithImg;
            if (wnd != null && wnd.EditableImagePart != null)
            {
                wnd.EditableImagePart.Source = (BitmapSource)e.NewValue;
            }
        }

        public string EditableText
        {
            get { return (string)GetValue(EditableTextProperty); }
            set { SetValue(EditableTextProperty, value); }
        }

        private static void OnEditableTextPropertyChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            ComboBoxEditWithImg wnd = c as ComboBoxEditWithImg;
            if (wnd != null && wnd.EditableTextPart != null)
            {
                // Writing only when the text differs stops the round trip from LostFocus, which
                // sets EditableText from the box, from rewriting the box with the same text.
                if (wnd.EditableTextPart.Text != (string)e.NewValue )
                {
                    wnd.EditableTextPart.Text = (string)e.NewValue;
                    if (wnd.TextCangedManual)
                    {
                        if (!wnd.EditableTextPart.IsFocused)
                        {
                            wnd.EditableTextPart.Focus();
                            // Example: for the text "abc", SelectionStart becomes 3, which leaves
                            // the caret after the last character.
                            wnd.EditableTextPart.SelectionStart = wnd.EditableTextPart.Text.Length;
                        }
                    }
                }
            }
        }

        public bool TextCangedManual
        {
            get { return (bool)GetValue(TextCangedManualProperty); }
            set { SetValue(TextCangedManualProperty, value); }
        }

        private static void OnTextCangedManualPropertyChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            ComboBoxEditWithImg wnd = c as ComboBoxEditWithImg;
            if (wnd != null)
            {
                // If the flag is cleared while the text part has focus, focus moves to the image
                // part. If it is set while the text part lacks focus, the text part takes focus
                // with the caret at the end, and its GotFocus handler then finds the flag already
                // set.
                if (!(bool)e.NewValue)
                {
                    if (wnd.EditableTextPart != null)
                    {
                        if (wnd.EditableTextPart.IsFocused)
                        {
                            wnd.EditableImagePart.Focus();
                        }
                    }
                }
                else
                {
                    if (wnd.EditableTextPart != null)
                    {
                        if (!wnd.EditableTextPart.IsFocused)
                        {
                            wnd.EditableTextPart.Focus();
                            wnd.EditableTextPart.SelectionStart = wnd.EditableTextPart.Text.Length;
                        }
                    }
                }
            }
        }
        #endregion

        #region Construction

        public override void OnApplyTemplate()
        {
            // Parts are read after the base template is applied. The image source is set only when
            // EditableImage is non-null, so a null value leaves the part's own source in place.
            base.OnApplyTemplate();

            EditableTextPart = GetTemplateChild(PART_EditableText) as TextBox;
            EditableImagePart = GetTemplateChild(PART_EditableImage) as Image;
            if (EditableImage != null)
            {
                EditableImagePart.BeginInit();
                EditableImagePart.Source = EditableImage;
                EditableImagePart.EndInit();
            }
            if (EditableTextPart != null)
            {
                EditableTextPart.Text = EditableText;
                EditableTextPart.GotFocus += EditableTextPart_GotFocus;
                EditableTextPart.LostFocus += EditableTextPart_LostFocus;
            }
        }

        /// <summary>
        /// Commits typed text to EditableText, whose callback then finds the box already equal and
        /// does nothing, and then clears the editing flag.
        /// </summary>
        private void EditableTextPart_LostFocus(object sender, RoutedEventArgs e)
        {
            if (EditableText != EditableTextPart.Text)
            {
                EditableText = EditableTextPart.Text;
            }
            if (TextCangedManual)
            {
                TextCangedManual = false;
            }
        }

        /// <summary>
        /// Any focus, whether by mouse, keyboard or code, marks the text as being edited by hand.
        /// </summary>
        private void EditableTextPart_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!TextCangedManual)
            {
                TextCangedManual = true;
            }
        }
        #endregion
    }
}
