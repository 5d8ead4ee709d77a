/*
 * Gold pack install window: applies a style resource, closes on request, passes only digit keys to
 * the custom price box, and trims the key box text on each change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dravoto.CustomControls;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.Views.Packs
{
	public partial class InstallGoldPackView : NonRectWindow
	{
		/// <summary>
		/// Numeric keypad keys have names like "NumPad5", whose first character is not a digit, so
		/// they are allowed through this list.
		/// </summary>
		private readonly List<Key> NumPadDigitKeys = new List<Key>
		{
			Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4, Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9
		};

		public InstallGoldPackView()
		{
			InitializeComponent();
			Style = (Style)TryFindResource("MyWindowStyle");
		}


		public void OnCloseRequest(object sender, EventArgs args)
		{
			Close();
		}

		private void tbCustomPrice_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Back)
				return;
			KeyConverter converter = new KeyConverter();
			string str = converter.ConvertToInvariantString(e.Key);
			char ch = str[0];
			// Only the first character of the key's name is tested, so any key whose name begins
			// with a digit passes.
			if(!Char.IsDigit(ch) && !NumPadDigitKeys.Contains(e.Key))
				e.Handled = true;
		}



		private void tbKey_TextChanged(object sender, TextChangedEventArgs e)
		{
			tbKey.Text = tbKey.Text.Trim();
		}
	}
}
