/*
 * A user control whose code only loads its XAML-defined layout, nothing more.
 */
using System.Windows.Controls;


namespace Monetization.Views.CustomControls
{
    public partial class DiscountOfferWithTimerControl : UserControl
	{
		public DiscountOfferWithTimerControl()
		{
			this.InitializeComponent();
		}
	}
}
