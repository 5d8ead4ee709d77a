/*
 * Restricts typing in the hint text box by blocking the Insert key and, while IgnoreSpace is true,
 * the space key; it does this by marking the preview key-down as handled.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Monetization.Views.CustomControls
{
    public class CardTextBoxWithHint : TextBoxWithHint
    {
        /// <summary>
        /// Defaults to true, so space stays blocked unless a caller sets this to false.
        /// </summary>
        public bool IgnoreSpace { get; set; } = true;

        public CardTextBoxWithHint()
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Insert || (e.Key == Key.Space && IgnoreSpace))
            {
                // Do not allow key
                e.Handled = true;
            }
            // The base handler still runs, but it sees Handled already set for blocked keys.
            base.OnPreviewKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
			this.UpdateTextField(() => base.OnTextChanged(e));
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
			this.UpdateTextField(() => base.OnTextInput(e));
        }

        private void UpdateTextField(Action action)
        {
            
        }
    }
}
