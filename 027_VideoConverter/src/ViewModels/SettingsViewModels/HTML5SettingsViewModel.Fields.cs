using System.Windows.Input;
using VideoConverter.Models;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class HTML5SettingsViewModel
    {
        private new HTML5Settings _settings;
        private ICommand _okLimitFileSizeCommand;
    }
}
