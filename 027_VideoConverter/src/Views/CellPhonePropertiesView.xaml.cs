using Dravoto.CustomControls;

namespace VideoConverter.Views
{
    /// <summary>
    /// The dialog of the phone and device formats (CellPhonePropertiesViewModel).
    /// </summary>
    public partial class CellPhonePropertiesView : NonRectWindow
    {
        public CellPhonePropertiesView()
        {
            InitializeComponent();
        }
    }
}
