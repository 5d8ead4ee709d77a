using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install.PacksStartingViews
{
	/// <summary>
	/// Interaction logic for PacksTitleView.xaml
	/// </summary>
	public partial class PacksTitleView : UserControl
	{
		/// <summary>
		/// Only loads the XAML; nothing here sets PackNameLabel's content.
		/// </summary>
		public PacksTitleView()
		{
			InitializeComponent();
		}
	}
}
