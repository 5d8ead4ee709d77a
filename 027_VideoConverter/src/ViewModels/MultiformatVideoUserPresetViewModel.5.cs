using System;
using System.Linq;
using System.Windows.Controls;
using Common;
using Common.Presets;
using ConverterCommon.Models;
using ConverterCommon.Models.Presets;
using GAnalytics;
using Common.Services;

namespace VideoConverter.ViewModels
{
    internal class MultiformatVideoUserPresetViewModel : VideoUserPresetViewModel
    {
        public MultiformatVideoUserPresetViewModel(bool isEdit, bool formatByExtension, AnalyticsCollectorBase presetAnalyticsCollector, IOptions options, INavigator navigator) : base(isEdit, formatByExtension, presetAnalyticsCollector, options, navigator)
        {
            VideoFormatTypeTabCollection = new System.Collections.ObjectModel.ObservableCollection<TabItem>();
        }

        public int VideoFormatIndex
        {
            get { return _videoFormatIndex; }
            set
            {
                _videoFormatIndex = value;
                if (value != -1)
                {
                    // The tab header is the container extension in upper case; lowering it gives
                    // the format and extension the preset stores. An index of -1 means no tab is
                    // selected and is skipped.
                    Update(VideoFormatTypeTabCollection[value].Header.ToString().ToLower());
                }
            }
        }

        private void Update(string format)
        {
            // A new Preset built from the current one replaces it before editing, so the original
            // object passed in is not changed by this edit.
            var preset = new Preset(_userPreset);
            _userPreset = preset;
            try
            {
                _userPreset.Video.FrameRect.Height.Value = Convert.ToInt32(Height);
                _userPreset.Video.FrameRect.Width.Value = Convert.ToInt32(Width);

                // Max of 0 means the frame size is exact; only the "up to" size option copies
                // width and height into Max so they act as upper limits.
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
            catch (Exception)
            {
                _userPreset.Video.FrameRect.Height.Value = 0;
                _userPreset.Video.FrameRect.Width.Value = 0;
            }

            _userPreset.FormatFile.Format = format;
            _userPreset.FormatFile.Extension = format;
            // Reloading the preset resets audio settings, so HasAudio is saved before and restored
            // after; bitrate type goes back to the first entry.
            var lastHasAudio = HasAudio;

            LoadPresetForEdit(_userPreset, Edit);
            HasAudio = lastHasAudio;
            VideoBitrateTypeIndex = 0;
        }

        protected override void SetVideoCodecCollection(Preset preset)
        {
            var current = GroupProfiles.GroupProfile(preset.GroupName);

            VideoCodecCollection.Clear();
            ClearVideoCodecs();

            if (current != null)
            {
                foreach (var codecProfileInGroup in current.CodecProfiles)
                {
                    // Only codecs that allow user presets and use the chosen container extension
                    // are listed; a codec name appears once even if several profiles share it,
                    // while each profile ID is still added.
                    if (codecProfileInGroup.UserPresetEnable && codecProfileInGroup.Extension == preset.FormatFile.Extension)
                    {
                        if (!VideoCodecCollection.Contains(codecProfileInGroup.Name))
                        {
                            VideoCodecCollection.Add(codecProfileInGroup.Name);
                        }
                        AddVideoCodec(codecProfileInGroup.CUID, codecProfileInGroup.Name);
                    }
                }
            }
        }

        private bool ContainsTab(string header)
        {
            return VideoFormatTypeTabCollection.Any(tab => string.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase));
        }

        private int IndexOfTab(string header)
        {
            var index = -1;
            var found = false;
            foreach (var tab in VideoFormatTypeTabCollection)
            {
                index++;
                if (string.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase))
                {
                    found = true;
                    break;
                }
            }
            // Returns -1 when no tab matches, which the VideoFormatIndex setter treats as no
            // selection.
            return found ? index : -1;
        }

        protected override void SetFormatTypeCollection(string groupName)
        {
            var currentGroup = GroupProfiles.GroupProfile(_userPreset.GroupName);
            foreach (var codecProfileInGroup in currentGroup.CodecProfiles)
            {
                if (!string.IsNullOrWhiteSpace(codecProfileInGroup.Extension))
                {
                    var header = codecProfileInGroup.Extension;
                    var tab = new TabItem
                    {
                        Header = header.ToUpperInvariant(),
                        MinWidth = 95
                    };
                    // Several codec profiles can share one extension, so the tab is added once per
                    // extension, compared without regard to case.
                    if (!ContainsTab(tab.Header.ToString()))
                    {
                        VideoFormatTypeTabCollection.Add(tab);
                    }
                }
            }
            // The backing field is set directly so the selected tab is restored without running
            // Update and rebuilding the preset.
            _videoFormatIndex = IndexOfTab(_userPreset.FormatFile.Extension);
        }
    }
}
