/*
 * Code-behind for the up-sale offer user control, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoConverter.Views.UpSaleOffer
{
    /// <summary>
    /// Interaction logic for UpSaleOfferControl.xaml
    /// </summary>
    public partial class UpSaleOfferControl : UserControl
    {
        public UpSaleOfferControl()
        {
            InitializeComponent();
        }
    }
}
