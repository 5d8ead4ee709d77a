using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class DiscountOfferStateControl : UserControl
    {
        public DiscountOfferStateControl()
        {
            InitializeComponent();
        }
    }
}
