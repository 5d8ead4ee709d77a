using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Common.Presets;
using Common.Services;
using GAnalytics;

namespace ConverterCommon.ViewModels
{
    /// <summary>
    /// Base of the user preset editor: the preset being edited, its name and audio choice, and the video block's lists and limits
    /// that the format's editor fills.
    /// </summary>
    public abstract class UserPresetViewModel : INotifyPropertyChanged
    {
        protected const string WidthString = "Width";
        protected const string HeightString = "Height";
        protected const string VideoBitrateString = "VideoBitrate";
        protected const string VideoCodecIndexString = "VideoCodecIndex";
        protected const string FrameRateIndexString = "FrameRateIndex";
        protected const string FrameRateCollectionString = "FrameRateCollection";
        protected const string FrameSizeIndexString = "FrameSizeIndex";
        protected const string VideoBitrateTypeIndexString = "VideoBitrateTypeIndex";
        protected const string VideoBitrateEnabledString = "VideoBitrateEnabled";
        protected const string SizeVideoEnabledString = "SizeVideoEnabled";
        protected const string StretchVideoEnabledString = "StretchVideoEnabled";
        protected const string StretchVideoButtonContentString = "StretchVideoButtonContent";
        protected const string DropOutStretchVisibleString = "DropOutStretchVisible";

        protected bool _isEdit;
        protected bool _formatByExtension;
        protected Models.IOptions _options;
        protected Preset _userPreset;
        protected string _groupName;
        protected bool _hasVideo;
        protected bool _loadOriginalChannals;
        protected Dictionary<string, string> _videoCodec;
        protected int _videoCodecIndex;
        protected Dictionary<FrameRateStruct, string> _frameRate;
        protected Dictionary<List<int>, string> _frameSize;
        protected int _frameSizeIndex;
        protected int _videoFormatIndex;
        protected int _width;
        protected int _height;
        protected int _videoBitrate;
        protected int _bitrateTypeIndex;
        protected Stretch _currentStretchVideo;
        protected ICommand _dropOutStretchOpenCommand;

        protected UserPresetViewModel(bool isEdit, bool formatByExtension, AnalyticsCollectorBase presetAnalyticsCollector, INavigator navigator)
        {
            _isEdit = isEdit;
            _formatByExtension = formatByExtension;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Edit => _isEdit;

        public string PresetName { get; set; }

        public bool HasAudio { get; set; }

        public int AudioCodecIndex { get; set; }

        public virtual bool AudioCodecVisibility => false;

        public ObservableCollection<string> VideoCodecCollection { get; set; }

        public ObservableCollection<string> FrameRateCollection { get; set; }

        public int FrameRateIndex { get; set; }

        public ObservableCollection<string> FrameSizeCollection { get; set; }

        public ObservableCollection<string> VideoBitrateTypeCollection { get; set; }

        public int MinWidthVideo { get; set; }

        public int MinHeightVideo { get; set; }

        public int MaxWidthVideo { get; set; }

        public int MaxHeightVideo { get; set; }

        public int MaxBitrateVideo { get; set; }

        public bool SizeVideoEnabled { get; set; }

        public bool StretchVideoEnabled { get; set; }

        public bool VideoBitrateEnabled { get; set; }

        public bool DropOutIconVisible { get; private set; }

        public bool DropOutStretchVisible { get; set; }

        public void SetDropOutIconVisible(bool isVisible)
        {
            DropOutIconVisible = isVisible;
            OnPropertyChanged("DropOutIconVisible");
        }

        /// <summary>
        /// The editor's copy of the preset, loaded for editing; the subclass fills its own blocks.
        /// </summary>
        public virtual Preset CreateUserPreset(Preset editingPreset, bool loadOriginalChannal = false)
        {
            _userPreset = new Preset(editingPreset);
            if (_isEdit)
                PresetName = editingPreset.Name;
            _loadOriginalChannals = loadOriginalChannal;
            LoadPresetForEdit(editingPreset, _isEdit);
            return _userPreset;
        }

        protected virtual void LoadPresetForEdit(Preset preset, bool edit)
        {
            _groupName = preset.GroupName;
            HasAudio = preset.Audio != null;
        }

        protected virtual void SaveInternal()
        {
            _userPreset.Name = PresetName;
            _userPreset.GroupName = _groupName;
            if (!HasAudio)
                _userPreset.Audio = null;
        }

        protected virtual void CancelInternal()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
