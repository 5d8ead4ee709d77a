/*
 * Code-behind for the super-sale install view; it only loads its markup.
 */
using Dravoto.CustomControls;

namespace Monetization.Views
{
    public partial class InstallSuperSalePackMainView
    {
        public InstallSuperSalePackMainView()
        {
            InitializeComponent();
        }
    }
}
