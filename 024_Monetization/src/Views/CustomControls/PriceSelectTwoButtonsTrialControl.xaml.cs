/*
 * A user control that only loads its XAML layout and carries the FVC attribute.
 */
using System.Windows.Controls;


namespace Monetization.Views.CustomControls
{
    using Common.Attributes;

    [FVC]
	public partial class PriceSelectTwoButtonsTrialControl : UserControl
	{
		public PriceSelectTwoButtonsTrialControl()
		{
			this.InitializeComponent();
		}
	}
}
