/*
 * Sets up the remove-branding title view and, under the Japanese culture setting, shows its
 * advanced label in normal font style.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install.PacksStartingViews
{
	/// <summary>
	/// Interaction logic for RemoveBrandingTitleView.xaml
	/// </summary>
	public partial class RemoveBrandingTitleView : UserControl
	{
		public RemoveBrandingTitleView()
		{
			InitializeComponent();
			// ToLower makes the check case-insensitive, so "ja-JP" also matches.
			if (Common.ApplicationSettings.Instance.Culture.ToLower() == "ja-jp")
			{
				LblAdvancedRemoveBrandingText.FontStyle = FontStyles.Normal;
			}
		}
	}
}
