/*
 * Code-behind for the gold pack install window: it applies a window style, closes when the view
 * model asks, restricts the price box to digits and trims the key box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.Views
{
    public partial class InstallGoldPackView
    {
        private List<Key> NumPadDigitKeys = new List
            <Key>
        {
            Key.NumPad0,
            Key.NumPad1,
            Key.NumPad2,
            Key.NumPad3,
            Key.NumPad4,
            Key.NumPad5,
            Key.NumPad6,
            Key.NumPad7,
            Key.NumPad8,
            Key.NumPad9
        };

        public InstallGoldPackView()
        {
            InitializeComponent();
            // TryFindResource returns null when no "MyWindowStyle" resource is found, which leaves
            // the window with no explicit style.
            Style = (System.Windows.Style)TryFindResource("MyWindowStyle");
        }

        public void OnCloseRequest(object sender, EventArgs args)
        {
            Close();
        }

        private void tbCustomPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Backspace passes. Any other key passes only if its invariant name starts with a
            // digit or it is a number-pad digit, so keys such as Delete, Tab or the arrows are
            // marked handled and suppressed.
            if (e.Key == Key.Back) return;
            var kc = new KeyConverter();
            var str = kc.ConvertToInvariantString(e.Key);
            var c = str[0];
            if (!Char.IsDigit(c) && !NumPadDigitKeys.Contains(e.Key))
            {
                e.Handled = true;
            }
        }

        private void tbKey_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Removes leading and trailing whitespace after every edit, including pasted text.
            tbKey.Text = tbKey.Text.Trim();
        }
    }
}
