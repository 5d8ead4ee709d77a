/*
 * A user control that only loads its XAML layout. Its attribute names the
 * FVCImprovedOffersWS608SplitTest type.
 */
using System.Windows.Controls;
using Common.Attributes;
using SplitTesting;
using SplitTesting.New.Service;
using SplitTesting.Tests;

namespace Monetization.Views.CustomControls
{
    [ShouldBeRemovedWithExperiment(typeof(FVCImprovedOffersWS608SplitTest))]
    public partial class PriceSelectThreeButtonsTrialControl_old : UserControl
    {
		public PriceSelectThreeButtonsTrialControl_old()
		{
			this.InitializeComponent();
		}
	}
}
