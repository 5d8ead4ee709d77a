/*
 * A user control whose code does nothing beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;


namespace Monetization.Views.CustomControls
{
    public partial class PriceSelectThreeButtonsTurquoiseControl : UserControl
	{
		public PriceSelectThreeButtonsTurquoiseControl()
		{
			this.InitializeComponent();
		}
	}
}
