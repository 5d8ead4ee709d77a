/*
 * Code-behind for the exit offer container view; it only loads its markup.
 */
using Dravoto.CustomControls;

namespace Monetization.Views
{
    public partial class ExitOfferContainerView
    {
        public ExitOfferContainerView()
        {
            InitializeComponent();
        }
    }
}
