using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using GAnalytics;
using Common.Presets;
using Common.Services;
using ConverterCommon;
using ConverterCommon.Models;
using ConverterCommon.Models.Presets;

namespace VideoConverter.ViewModels
{
	class MultiformatVideoUserPresetViewModel : VideoUserPresetViewModel
	{
		public MultiformatVideoUserPresetViewModel(bool isEdit, bool formatByExtension, 
			AnalyticsCollectorBase presetAnalyticsCollector, 
			IOptions options, INavigator navigator) : 
			base(isEdit, formatByExtension, presetAnalyticsCollector, options, navigator)
		{
			VideoFormatTypeTabCollection = new ObservableCollection<TabItem>();
		}

		public int VideoFormatIndex
		{
			get { return _videoFormatIndex; }
			// -1 means no tab is selected and skips the update; any other value must be a valid
			// tab index.
			set
			{
				_videoFormatIndex = value;
				if (value != -1)
				{
					Update(VideoFormatTypeTabCollection[value].Header.ToString().ToLower());
				}
			}
		}

		/// <summary>
		/// Works on a copy of the preset so edits do not change the preset instance held before the
		/// switch.
		/// </summary>
		private void Update(string format)
		{
			Preset oldUserPreset = new Preset(_userPreset);
			_userPreset = oldUserPreset;
			try
			{
				// Non-numeric or overflowing sizes fall into the catch, which sets both dimensions
				// to 0.
				_userPreset.Video.FrameRect.Height.Value = Convert.ToInt32(Height);
				_userPreset.Video.FrameRect.Width.Value = Convert.ToInt32(Width);

				// Max stays 0 for fixed sizes; only the "up to" custom size makes the entered size
				// a ceiling.
				if (FrameSizeIndex != FrameSizeCollection.IndexOf(Common.QuavaLia.CustomPresetSizeUpTo))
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
			// The lowercased tab header serves as both the format and the extension.
			_userPreset.FormatFile.Extension = format;

			// Reloading the preset would reset HasAudio, so the user's choice is kept around the
			// load.
			bool hasAudio = HasAudio;
			LoadPresetForEdit(_userPreset, Edit);
			HasAudio = hasAudio;
			VideoBitrateTypeIndex = 0;
		}

		/// <summary>
		/// Lists only codecs enabled for user presets whose extension matches the preset's, with no
		/// duplicate names.
		/// </summary>
		protected override void SetVideoCodecCollection(Preset preset)
		{
			GroupProfile groupProfile = GroupProfiles.GroupProfile(preset.GroupName);
			VideoCodecCollection.Clear();
			ClearVideoCodecs();

			if (groupProfile != null)
			{
				foreach (CodecProfileInGroup codecProfile in groupProfile.CodecProfiles)
				{
					if (codecProfile.UserPresetEnable && codecProfile.Extension == preset.FormatFile.Extension)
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

		private bool ContainsTab(string header)
		{
			return VideoFormatTypeTabCollection.Any(tab => 
				String.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Case-insensitive search; returns -1 when no tab matches.
		/// </summary>
		private int IndexOfTab(string header)
		{
			var index = -1;
			bool found = false;
			foreach (var tab in VideoFormatTypeTabCollection)
			{
				index++;
				if (String.Equals(tab.Header.ToString(), header, StringComparison.InvariantCultureIgnoreCase))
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

		/// <summary>
		/// Adds one uppercase tab per distinct non-blank extension; the backing field is set
		/// directly so the setter's Update is not triggered.
		/// </summary>
		protected override void SetFormatTypeCollection(string groupName)
		{
			GroupProfile profile = GroupProfiles.GroupProfile(_userPreset.GroupName);

			foreach (CodecProfileInGroup codecProfile in profile.CodecProfiles)
			{
				if (!String.IsNullOrWhiteSpace(codecProfile.Extension))
				{
					string format = codecProfile.Extension;
					var tab = new TabItem { Header = format.ToUpperInvariant(), MinWidth = 95 };
					if (!ContainsTab(tab.Header.ToString()))
					{
						VideoFormatTypeTabCollection.Add(tab);
					}
				}
			}

			_videoFormatIndex = IndexOfTab(_userPreset.FormatFile.Extension);
		}
	}
}
