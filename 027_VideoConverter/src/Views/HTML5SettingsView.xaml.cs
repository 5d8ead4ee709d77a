using Dravoto.CustomControls;

namespace VideoConverter.Views
{
    /// <summary>
    /// The dialog of the phone and HTML5 formats (CellPhonePropertiesViewModel, HTML5SettingsViewModel).
    /// </summary>
    public partial class HTML5SettingsView : NonRectWindow
    {
        public HTML5SettingsView()
        {
            InitializeComponent();
        }
    }
}
