using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class EnterKeyStateControl : UserControl
    {
        public EnterKeyStateControl()
        {
            InitializeComponent();
        }
    }
}
