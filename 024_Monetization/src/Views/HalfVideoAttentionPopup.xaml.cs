/*
 * Code-behind for an attention popup that loads its markup and then applies the MyWindowStyle
 * resource.
 */
using System.Windows;
using Dravoto.CustomControls;
using Common.Views;

namespace Monetization.Views
{
    public partial class HalfVideoAttentionPopup
    {
        public HalfVideoAttentionPopup()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }
    }
}
