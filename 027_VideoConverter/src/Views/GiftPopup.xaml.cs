/*
 * Popup window, styled from the "MyWindowStyle" resource, that closes when its OK button is
 * clicked.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Dravoto.CustomControls;

namespace VideoConverter.Views
{
    public partial class GiftPopup : NonRectWindow
    {
        public GiftPopup()
        {
            InitializeComponent();
            // If the resource is missing, TryFindResource yields null and Style stays unset.
            Style = (Style) TryFindResource("MyWindowStyle");
        }

        private void BtnOK_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
