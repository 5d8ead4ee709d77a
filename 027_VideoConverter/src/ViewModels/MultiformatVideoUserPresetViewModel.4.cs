using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Common;
using Common.Presets;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.Presets;
using GAnalytics;

namespace VideoConverter.ViewModels
{
    class MultiformatVideoUserPresetViewModel : VideoUserPresetViewModel
    {
        public MultiformatVideoUserPresetViewModel(bool isEdit, bool formatByExtension, AnalyticsCollectorBase presetAnalyticsCollector, IOptions options, INavigator navigator)
            : base(isEdit, formatByExtension, presetAnalyticsCollector, options, navigator)
        {
            VideoFormatTypeTabCollection = new ObservableCollection<TabItem>();
        }

        /// <summary>
        /// Setting the index to -1 only stores it; any other value switches the preset to that
        /// tab's format and throws if out of range.
        /// </summary>
        public int VideoFormatIndex
        {
            get
            {
                return _videoFormatIndex;
            }
            set
            {
                _videoFormatIndex = value;
                if (value != -1)
                {
                    // Tab headers are upper-cased extensions, so lower-casing gives back the
                    // extension, e.g. "MP4" becomes "mp4".
                    Update(VideoFormatTypeTabCollection[value].Header.ToString().ToLower());
                }
            }
        }

        private void Update(string format)
        {
            // The preset is replaced by a copy before editing.
            Preset tPreset = new Preset(_userPreset);
            _userPreset = tPreset;
            try
            {
                // If Height or Width cannot be converted, the catch below sets both sizes to 0.
                _userPreset.Video.FrameRect.Height.Value = Convert.ToInt32(Height);
                _userPreset.Video.FrameRect.Width.Value = Convert.ToInt32(Width);
                // Only the "up to" custom size keeps a maximum equal to the entered size; every
                // other choice clears the maximum to 0.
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
            // Format and extension are both set to the lower-cased tab header.
            _userPreset.FormatFile.Format = format;
            _userPreset.FormatFile.Extension = format;
            // HasAudio is saved and restored because LoadPresetForEdit would overwrite it.
            var tHasAudio = HasAudio;
            LoadPresetForEdit(_userPreset, Edit);
            HasAudio = tHasAudio;
            VideoBitrateTypeIndex = 0;
        }

        protected override void SetVideoCodecCollection(Preset preset)
        {
            GroupProfile groupProfile = GroupProfiles.GroupProfile(preset.GroupName);
            VideoCodecCollection.Clear();
            ClearVideoCodecs();
            if (groupProfile != null)
                foreach (CodecProfileInGroup codecProfile in groupProfile.CodecProfiles)
                {
                    // Only codecs allowed in user presets and matching the current file extension
                    // are listed.
                    if (!codecProfile.UserPresetEnable || codecProfile.Extension != preset.FormatFile.Extension)
                        continue;

                    // A codec name is added to the list once, but AddVideoCodec is still called
                    // for every matching profile, duplicates included.
                    if (!VideoCodecCollection.Contains(codecProfile.Name))
                        VideoCodecCollection.Add(codecProfile.Name);

                    AddVideoCodec(codecProfile.CUID, codecProfile.Name);
                }
        }

        private bool ContainsTab(string header)
        {
            return VideoFormatTypeTabCollection.Any(tab => string.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns the zero-based position of the first tab whose header matches ignoring case, or
        /// -1 if none does.
        /// </summary>
        private int IndexOfTab(string header)
        {
            int index = -1;
            bool found = false;
            foreach (TabItem item in VideoFormatTypeTabCollection)
            {
                index++;
                if (string.Equals(item.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return -1;
            }
            
            return index;
        }

        protected override void SetFormatTypeCollection(string groupName)
        {
            // The groupName argument is not used; the group comes from the current user preset.
            foreach (CodecProfileInGroup codecProfile in GroupProfiles.GroupProfile(_userPreset.GroupName).CodecProfiles)
            {
                if(string.IsNullOrWhiteSpace(codecProfile.Extension))
                    continue;

                var codecName = codecProfile.Extension;

                TabItem tabCodec = new TabItem
                {
                    Header = codecName.ToUpperInvariant(), 
                    MinWidth = 95
                };

                // Several profiles share an extension, so each format gets a single tab.
                if (! ContainsTab(tabCodec.Header.ToString()))
                    VideoFormatTypeTabCollection.Add(tabCodec);
            }
            
            // Set through the field, not the property, so no Update runs while tabs are being
            // built; -1 if the extension has no tab.
            _videoFormatIndex = IndexOfTab(_userPreset.FormatFile.Extension);
        }
    }
}
