using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class WaitingKeyStateControl : UserControl
    {
        public WaitingKeyStateControl()
        {
            InitializeComponent();
        }
    }
}
