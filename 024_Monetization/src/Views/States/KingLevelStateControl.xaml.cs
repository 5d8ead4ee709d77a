using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class KingLevelStateControl : UserControl
    {
        public KingLevelStateControl()
        {
            InitializeComponent();
        }
    }
}
