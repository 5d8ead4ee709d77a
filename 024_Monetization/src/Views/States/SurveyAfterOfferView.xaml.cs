using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class SurveyAfterOfferView : UserControl
    {
        public SurveyAfterOfferView()
        {
            InitializeComponent();
        }
    }
}
