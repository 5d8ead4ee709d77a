/*
 * Code-behind whose input handlers let only digits be typed and stop the space key.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoConverter.Views.Packs.Install.PacksPaymentInfo
{
	public partial class SubtitilesPackPaymentInfo : UserControl
	{
		public SubtitilesPackPaymentInfo()
		{
			InitializeComponent();
		}

		private void PassDigitsOnly(object sender, TextCompositionEventArgs e)
		{
			var regex = new Regex("[^0-9]+");
			// The pattern matches any non-digit run, so text such as "a1" is rejected whole;
			// setting Handled stops that input.
			e.Handled = regex.IsMatch(e.Text);
		}

		private void ForbidSpaces(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
				e.Handled = true;
		}
	}
}
