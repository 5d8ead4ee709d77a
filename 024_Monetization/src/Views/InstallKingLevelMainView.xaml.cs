/*
 * Code-behind for the king-level install view; it only loads its markup.
 */
using Dravoto.CustomControls;

namespace Monetization.Views
{
    
    public partial class InstallKingLevelMainView
    {
        public InstallKingLevelMainView()
        {
            InitializeComponent();
        }
    }
}
