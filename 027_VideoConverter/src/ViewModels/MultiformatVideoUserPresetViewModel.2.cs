using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Common;
using Common.Presets;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.Presets;
using GAnalytics;


namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Preset editor that shows one tab per output extension of the preset's group and rebuilds the
    /// preset whenever the selected tab changes.
    /// </summary>
    class MultiformatVideoUserPresetViewModel : VideoUserPresetViewModel
    {
        public MultiformatVideoUserPresetViewModel(bool isEdit, bool formatByExtension,
            AnalyticsCollectorBase presetAnalyticsCollector, IOptions options, INavigator navigator)
            : base(isEdit, formatByExtension, presetAnalyticsCollector, options, navigator)
        {
            VideoFormatTypeTabCollection = new ObservableCollection<TabItem>();
        }

        public int VideoFormatIndex
        {
            get { return _videoFormatIndex; }
            set
            {
                _videoFormatIndex = value;
                // Minus one means no tab is selected, so the preset is left untouched; any other
                // value must be a valid tab index.
                if (value != -1)
                {
                    Update(VideoFormatTypeTabCollection[value].Header.ToString().ToLower());
                }
            }
        }

        void Update(string format)
        {
            // Works on a fresh copy of the current preset, so the copy, not the earlier object,
            // becomes the edited one.
            Preset preset = new Preset(_userPreset);
            _userPreset = preset;

            try
            {
                _userPreset.Video.FrameRect.Height.Value = Convert.ToInt32(Height);
                _userPreset.Video.FrameRect.Width.Value = Convert.ToInt32(Width);
                // Only the "up to" size choice keeps the entered size as a maximum; every other
                // choice sets the maximums to zero.
                if (FrameSizeIndex != FrameSizeCollection.IndexOf(QuavaLia.CustomPresetSizeUpTo))
                {
                    _userPreset.Video.FrameRect.Width.Max = 0;
                    _userPreset.Video.FrameRect.Height.Max = 0;
                }
                else
                {
                    _userPreset.Video.FrameRect.Width.Max = _userPreset.Video.FrameRect.Width.Value;
                    _userPreset.Video.FrameRect.Height.Max = _userPreset.Video.FrameRect.Height.Value;
                }
            }
            catch (Exception ex)
            {
                _userPreset.Video.FrameRect.Height.Value = 0;
                _userPreset.Video.FrameRect.Width.Value = 0;
            }
            _userPreset.FormatFile.Format = format;
            _userPreset.FormatFile.Extension = format;
            // Loading the preset overwrites the audio toggle, so the user's choice is saved first
            // and put back after.
            var hasAudio = HasAudio;
            LoadPresetForEdit(_userPreset, Edit);
            HasAudio = hasAudio;
            VideoBitrateTypeIndex = 0;
        }

        /// <summary>
        /// Lists only the codecs that allow user presets and match the preset's extension. The name
        /// list skips duplicates, but every matching profile is still registered by its CUID.
        /// </summary>
        protected override void SetVideoCodecCollection(Preset preset)
        {
            var groupProfile = GroupProfiles.GroupProfile(preset.GroupName);

            VideoCodecCollection.Clear();
            ClearVideoCodecs();
            if (groupProfile != null)
            {
                foreach (CodecProfileInGroup codecProfile in groupProfile.CodecProfiles)
                {
                    if (codecProfile.UserPresetEnable)
                    {
                        if (codecProfile.Extension == preset.FormatFile.Extension)
                        {
                            if (!VideoCodecCollection.Contains(codecProfile.Name))
                            {
                                VideoCodecCollection.Add(codecProfile.Name);
                            }
                            AddVideoCodec(codecProfile.CUID, codecProfile.Name);
                        }
                    }
                }
            }
        }

        bool ContainsTab(string header)
        {
            return VideoFormatTypeTabCollection.Any(tab => string.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Case-insensitive lookup of a tab by header; returns -1 when no tab matches.
        /// </summary>
        int IndexOfTab(string header)
        {
            var index = -1;
            var indexIsFind = false;
            foreach (TabItem tab in VideoFormatTypeTabCollection)
            {
                ++index;
                if (string.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase))
                {
                    indexIsFind = true;
                    break;
                }
            }
            if (!indexIsFind)
            {
                return -1;
            }
            return index;
        }
        /// <summary>
        /// Builds one upper-case tab per distinct non-blank extension in the group, then selects
        /// the tab for the preset's current extension.
        /// </summary>
        protected override void SetFormatTypeCollection(string groupName)
        {
            GroupProfile groupProfile = GroupProfiles.GroupProfile(_userPreset.GroupName);
            foreach (CodecProfileInGroup codecProfile in groupProfile.CodecProfiles)
            {
                if (!string.IsNullOrWhiteSpace(codecProfile.Extension))
                {
                    var str = codecProfile.Extension;
                    TabItem tab = new TabItem
                    {
                        Header = str.ToUpperInvariant(),
                        MinWidth = 95,
                    };
                    if (!ContainsTab(tab.Header.ToString()))
                    {
                        VideoFormatTypeTabCollection.Add(tab);
                    }
                }
            }
            // Sets the backing field directly, so the setter's Update call does not run while the
            // tabs are being built.
            _videoFormatIndex = IndexOfTab(_userPreset.FormatFile.Extension);
        }
    }
}
