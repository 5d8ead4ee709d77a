using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class ExitOfferStateControl : UserControl
    {
        public ExitOfferStateControl()
        {
            InitializeComponent();
        }
    }
}
