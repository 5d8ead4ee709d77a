using System.Collections.ObjectModel;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public partial class ChooseFormatPropertiesViewModel
    {
        private readonly SizeEstimator _sizeEstimator;
        private readonly SettingsProvider _settingsProvider;
        private readonly Track _track;
        private ObservableCollection<IFullInfoPresetModel> _presetList;
        private string _videoName;
        private int _selectedPresetIndex;
        private FormatSettings _formatSettings;
        private string _selectedFormat;
    }
}
