using Dravoto.CustomControls;

namespace VideoConverter.Views
{
    /// <summary>
    /// The dialog of the HTML5 format (HTML5SettingsViewModel).
    /// </summary>
    public partial class HTML5SettingsView : NonRectWindow
    {
        public HTML5SettingsView()
        {
            InitializeComponent();
        }
    }
}
