using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install.PacksPaymentInfo
{
    /// <summary>
    /// Interaction logic for GoldPackPaymentInfo.xaml
    /// </summary>
    public partial class GoldPackPaymentInfo
    {
        /// <summary>
        /// Payment information panel for the gold pack; it has no logic here.
        /// </summary>
        public GoldPackPaymentInfo()
        {
            InitializeComponent();
        }
    }
}
