using ConverterCommon.Models;
using VideoConverter.Models;
using VideoConverter.Models.Manager;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class BDPropertiesViewModel
    {
        private static readonly string BDSize;
        private static readonly string DlBDSize;

        private readonly BDSettings _settings;
        private readonly BDBurnManager _manager;
        private readonly OutputBDPropertiesCalc _outputBdPropertiesCalc;
        private readonly WorkingProject _workingProject;
        private readonly ITempFolderManager _tempFolderManager;

        public override bool IsCalculatingFormatProperties => _outputBdPropertiesCalc.IsBusy;
    }
}
