using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Common;
using Common.Presets;
using ConverterCommon.Models;
using static ConverterCommon.Models.Presets;
using GAnalytics;

namespace VideoConverter.ViewModels
{
    internal partial class MultiformatVideoUserPresetViewModel : VideoUserPresetViewModel
    {
        public MultiformatVideoUserPresetViewModel(bool isEdit, bool formatByExtension, AnalyticsCollectorBase presetAnalyticsCollector, IOptions options, Common.Services.INavigator navigator)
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
                // -1 means no tab is selected; any other value must be a valid index into
                // VideoFormatTypeTabCollection.
                if (value != -1)
                    Update(VideoFormatTypeTabCollection[value].Header.ToString().ToLower());
            }
        }
        private void Update(string format)
        {
            // Works on a copy of the current preset so LoadPresetForEdit below receives a separate
            // instance from the one it was edited from.
            var oldPreset = new Preset(_userPreset);

            _userPreset = oldPreset;
            try
            {
                _userPreset.Video.FrameRect.Height.Value = System.Convert.ToInt32(Height);
                _userPreset.Video.FrameRect.Width.Value = System.Convert.ToInt32(Width);

                // Only the "up to" size choice keeps the entered size as a ceiling; every other
                // choice clears Max to 0.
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
            catch (System.Exception)
            {
                _userPreset.Video.FrameRect.Height.Value = 0;
                _userPreset.Video.FrameRect.Width.Value = 0;
            }

            // The tab header, lowercased, serves as both format name and file extension, e.g. tab
            // "MP4" gives "mp4".
            _userPreset.FormatFile.Format = format;
            _userPreset.FormatFile.Extension = format;

            // LoadPresetForEdit can change HasAudio, so the user's current choice is saved here
            // and put back after it.
            var currentState = HasAudio;

            LoadPresetForEdit(_userPreset, Edit);
            HasAudio = currentState;

            VideoBitrateTypeIndex = 0;

        }
        protected override void SetVideoCodecCollection(Preset preset)
        {
            GroupProfile gp = GroupProfiles.GroupProfile(preset.GroupName);
            VideoCodecCollection.Clear();
            ClearVideoCodecs();

            if (gp != null)
                foreach (CodecProfileInGroup cprof in gp.CodecProfiles)
                {
                    if (cprof.UserPresetEnable)
                    {
                        if (cprof.Extension == preset.FormatFile.Extension)
                        {
                            // Several profiles can share a codec name, so the name is listed once
                            // while AddVideoCodec still runs for every matching profile.
                            if(!VideoCodecCollection.Contains(cprof.Name))
                                VideoCodecCollection.Add(cprof.Name);

                            AddVideoCodec(cprof.CUID, cprof.Name);
                        }
                    }
                }
        }

        private bool ContainsTab(string header)
        {
            return VideoFormatTypeTabCollection.Any(tab => string.Equals(tab.Header.ToString(), header, System.StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Case-insensitive match on the tab header; returns -1 when no tab matches.
        /// </summary>
        private int IndexOfTab(string header)
        {
            int index = -1;
            bool isContains = false;

            foreach (var tab in VideoFormatTypeTabCollection)
            {
                index++;
                if (string.Equals(tab.Header.ToString(), header, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    isContains = true;
                    break;
                }
                
            }

            return isContains ? index : -1;
            
        }
        /// <summary>
        /// Builds one tab per distinct non-blank extension in the preset's group, upper-cased, so
        /// "mp4" and "MP4" share a tab.
        /// </summary>
        protected override void SetFormatTypeCollection(string groupName)
        {
            var groupProfile = GroupProfiles.GroupProfile(_userPreset.GroupName);
            foreach (var cprof in groupProfile.CodecProfiles)
            {
                if(string.IsNullOrWhiteSpace(cprof.Extension)) continue;

                var format = cprof.Extension;

                var videoFormatTab = new TabItem
                {
                    Header = format.ToUpperInvariant(),
                    MinWidth = 95
                };

                if (!ContainsTab(videoFormatTab.Header.ToString()))
                    VideoFormatTypeTabCollection.Add(videoFormatTab);
            }

            // Sets the backing field rather than VideoFormatIndex so that Update is not triggered
            // while the tabs are being built.
            _videoFormatIndex = IndexOfTab(_userPreset.FormatFile.Extension);
        }

    }
}
