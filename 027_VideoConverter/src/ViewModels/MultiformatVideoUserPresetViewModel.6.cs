using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Common;
using Common.Presets;
using ConverterCommon;
using ConverterCommon.Models.Presets;
using VideoConverter.Views;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Preset editor with one tab per container extension of the preset's group; picking a tab
    /// rebuilds the preset for that format.
    /// </summary>
    internal class MultiformatVideoUserPresetViewModel : VideoUserPresetViewModel
    {
        private int _videoFormatIndex;

        public ObservableCollection<TabItem> VideoFormatTypeTabCollection { get; set; }

        public MultiformatVideoUserPresetViewModel(bool edit, bool formatByExtension)
            : base(edit, formatByExtension)
        {
            VideoFormatTypeTabCollection = new ObservableCollection<TabItem>();
        }

        public int VideoFormatIndex
        {
            get { return _videoFormatIndex; }
            set
            {
                // Stored before the -1 check so a cleared selection is kept without touching the
                // preset.
                _videoFormatIndex = value;
                if (value != -1)
                {
                    // The tab header is the upper-cased extension, so lower-casing it gives the
                    // format name, e.g. "MP4" becomes "mp4".
                    update(VideoFormatTypeTabCollection[value].Header.ToString().ToLower());
                }
            }
        }

        private void update(string format)
        {
            // Works on a fresh copy of the preset built from the current one before the new format
            // is written into it.
            Preset preset = new Preset(_userPreset);
            _userPreset = preset;
            try
            {
                _userPreset.Video.FrameRect.Height.Value = Convert.ToInt32(Height);
                _userPreset.Video.FrameRect.Width.Value = Convert.ToInt32(Width);
                // Only the "up to" size choice keeps the typed size as a maximum; every other
                // choice sets both maxima to 0.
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
            // Format and extension are set to the same string, the lower-cased tab header.
            _userPreset.FormatFile.Extension = format;

            // Reloading the preset resets HasAudio, so the user's choice is saved first and put
            // back afterwards.
            bool hasAudio = HasAudio;
            LoadPresetForEdit(_userPreset, Edit);
            HasAudio = hasAudio;
            VideoBitrateTypeIndex = 0;
        }

        protected override void setVideoCodecCollection(Preset preset)
        {
            GroupProfile currentGroupProfile = GroupProfiles.GroupProfile(preset.GroupName);
            VideoCodecCollection.Clear();
            ClearVideoCodecs();

            if (currentGroupProfile != null)
            {
                foreach (CodecProfileInGroup gp in currentGroupProfile.CodecProfiles)
                {
                    // Only codecs enabled for user presets and matching the current extension are
                    // offered, so the codec list follows the selected tab.
                    if (gp.UserPresetEnable && gp.Extension == preset.FormatFile.Extension)
                    {
                        // The same codec name can come from several profiles; the name is listed
                        // once, while every CUID is still registered.
                        if (!VideoCodecCollection.Contains(gp.Name))
                        {
                            VideoCodecCollection.Add(gp.Name);
                        }
                        AddVideoCodec(gp.CUID, gp.Name);
                    }
                }
            }
        }

        private bool ContainsTab(string header)
        {
            bool result = false;

            foreach (TabItem tabItem in VideoFormatTypeTabCollection)
            {
                if (String.Equals(tabItem.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the zero-based position of the tab whose header matches ignoring case, or -1
        /// when none does.
        /// </summary>
        private int indexOfTab(string header)
        {
            int index = -1;
            bool hasValue = false;

            foreach (TabItem tabItem in VideoFormatTypeTabCollection)
            {
                index++;
                if (String.Equals(tabItem.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase))
                {
                    hasValue = true;
                    break;
                }
            }

            if (!hasValue)
            {
                return -1;
            }

            return index;
        }

        protected override void SetFormatTypeCollection(string groupName)
        {
            GroupProfile currentGroupProfile = GroupProfiles.GroupProfile(_userPreset.GroupName);

            foreach (CodecProfileInGroup gp in currentGroupProfile.CodecProfiles)
            {
                // Profiles with no extension get no tab, and headers already present are skipped,
                // so each extension has exactly one tab.
                if (!String.IsNullOrWhiteSpace(gp.Extension))
                {
                    string extension = gp.Extension;
                    var tabItem = new TabItem();
                    tabItem.Header = extension.ToUpperInvariant();
                    tabItem.MinWidth = 95;

                    if (!ContainsTab(tabItem.Header.ToString()))
                    {
                        VideoFormatTypeTabCollection.Add(tabItem);
                    }
                }
            }

            // Written to the field rather than the property so that selecting the initial tab does
            // not run update and rebuild the preset.
            _videoFormatIndex = indexOfTab(_userPreset.FormatFile.Extension);
        }

        public override IBaseUserPresetView CreatePresetView()
        {
            return new MultiformatUserPresetView();
        }
    }
}
