using Dravoto.CustomControls;

namespace VideoConverter.Views.UpSaleOffer
{
    /// <summary>
    /// Interaction logic for OkWindow.xaml
    /// </summary>
    public partial class OkWindow : NonRectWindow
    {
        /// <summary>
        /// Only loads the XAML. The window has no code-behind logic.
        /// </summary>
        public OkWindow()
        {
            InitializeComponent();
        }
    }
}
