/*
 * A user control whose code only loads its XAML-defined layout.
 */
using System.Windows.Controls;


namespace Monetization.Views.CustomControls
{
    public partial class DiscountOfferControl : UserControl
	{
		public DiscountOfferControl()
		{
			this.InitializeComponent();
		}
	}
}
