/*
 * A user control whose code only loads its XAML-defined layout, nothing more.
 */
using System.Windows.Controls;


namespace Monetization.Views.CustomControls
{
    public partial class PriceSelectThreeButtonsTrialControl : UserControl
	{
		public PriceSelectThreeButtonsTrialControl()
		{
			this.InitializeComponent();
		}
	}
}
