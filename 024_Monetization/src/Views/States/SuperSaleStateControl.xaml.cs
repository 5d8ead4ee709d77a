using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class SuperSaleStateControl : UserControl
    {
        public SuperSaleStateControl()
        {
            InitializeComponent();
        }
    }
}
