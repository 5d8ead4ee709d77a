/*
 * Backs the video half of a user preset editor dialog. CreateUserPreset builds _userPreset from
 * the preset it is given, opens a modal window bound to this object, and LoadPresetForEdit fills
 * the codec, frame-rate and frame-size lists and selects entries from the preset. Selecting a
 * codec through VideoCodecIndex rebuilds the frame-rate list, rebuilds the frame-size list for the
 * 3GP group, and pushes that codec's size and bitrate limits to the view. The combo boxes hold
 * display strings, and the dictionaries _frameRate, _frameSize and _videoCodec map those strings
 * back to values by case-insensitive search over their values. Save writes the selections into
 * _userPreset and closes the dialog with a true result, while Cancel first closes any open
 * drop-out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common;
using Common.CodecProfiles;
using Common.Presets;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using Dravoto.CustomControls;
using FMiTunesLib;
using VideoConverter.Commands;
using VideoConverter.Enums;
using VideoConverter.Models;
using VideoConverter.Views;
using CString = System.String;

namespace VideoConverter.ViewModels
{
	/// <summary>
	/// Video layer over UserPresetViewModel. Width and height are stored as ints but bound as
	/// strings, so that the unset size (both zero) can be shown as SizeOriginalString.
	/// </summary>
	public class VideoUserPresetViewModel : UserPresetViewModel
	{
		#region String for INotifyPropertyChanged

		/// <summary>
		/// Property names passed to OnPropertyChanged; each must match the public property name
		/// exactly, or the bound control will not refresh.
		/// </summary>
		const string StretchVideoEnabledString = "StretchVideoEnabled";
		const string SizeVideoEnabledString = "SizeVideoEnabled";
		const string VideoBitrateEnabledString = "VideoBitrateEnabled";
		const string FrameSizeIndexString = "FrameSizeIndex";
		const string VideoBitrateTypeIndexString = "VideoBitrateTypeIndex";
		const string FrameRateCollectionString = "FrameRateCollection";
		const string FrameRateIndexString = "FrameRateIndex";
		const string WidthString = "Width";
		const string HeightString = "Height";
		const string VideoBitrateString = "VideoBitrate";
		const string StretchVideoButtonContentString = "StretchVideoButtonContent";
		const string DropOutStretchVisibleString = "DropOutStretchVisible";
		const string VideoCodecIndexString = "VideoCodecIndex";
		/// <summary>
		/// Text the Width and Height getters report when both stored sizes are zero; comparisons
		/// against it throughout this class stand for the Original size state.
		/// </summary>
		const string SizeOriginalString = "";
		#endregion String for PropertyChanged

		#region ComboBox Collections

		public ObservableCollection<string> VideoBitrateTypeCollection { get; set; }
		public ObservableCollection<string> FrameSizeCollection { get; set; }
		public ObservableCollection<string> VideoCodecCollection { get; set; }
		public ObservableCollection<string> FrameRateCollection { get; set; }

		#endregion ComboBox Collections

		/// <summary>
		/// Maps each FrameRateStruct to its "&lt;rate&gt; fps" label, with the default
		/// FrameRateStruct keyed to QuavaLia.Original. Lookups run from label back to key by
		/// scanning values case-insensitively.
		/// </summary>
		readonly Dictionary<FrameRateStruct, string> _frameRate;
		/// <summary>
		/// Keys are two-element lists {width, height}. List keys compare by reference, so code here
		/// finds a size by scanning the keys and comparing elements instead of calling ContainsKey
		/// with a new list.
		/// </summary>
		readonly Dictionary<List<int>, string> _frameSize;
		/// <summary>
		/// Codec profile CUID to display name; VideoCodecCollection holds the names and Save maps
		/// the chosen name back to its CUID.
		/// </summary>
		readonly Dictionary<string, string> _videoCodec;

		/// <summary>
		/// Created in CreateUserPreset. SetCodecRestrictions writes limits into it, so it must
		/// exist before VideoCodecIndex is set to a valid index.
		/// </summary>
		IBaseUserPresetView _presetView;

		/// <summary>
		/// Pixel size limits and the bitrate limit used to clamp Width, Height and VideoBitrate.
		/// These starting values hold until CreateUserPreset or SetCodecRestrictions replaces them
		/// from the codec manager.
		/// </summary>
		int _maxWidthVideo = 5112;
		int _maxHeightVideo = 5112;
		int _minWidthVideo = 64;
		int _minHeightVideo = 64;
		int _maxBitrateVideo = 32000;

		/// <summary>
		/// Copied from the constructor; _edit decides whether CreateUserPreset carries over the
		/// preset's name.
		/// </summary>
		bool _edit;
		bool _formatByExtension;

		int _videoCodecIndex;
		int _width;
		int _height;
		int _videoBitrate;

		int _frameSizeIndex;
		int _bitrateTypeIndex;
		Stretch _currentStretchVideo;

		/// <summary>
		/// Created on first read of DropOutStretchOpenCommand.
		/// </summary>
		protected DelegateCommand _dropOutStretchOpenCommand;

		#region Constructor

		/// <summary>
		/// Leaves the codec, frame-rate and frame-size lists empty for LoadPresetForEdit to fill.
		/// The bitrate type list gets two fixed entries, so QuavaLia.Auto sits at index 0 and
		/// QuavaLia.Custom at index 1.
		/// </summary>
		public VideoUserPresetViewModel(bool edit, bool formatByExtension)
			: base(edit, formatByExtension)
		{
			_edit = edit;
			_formatByExtension = formatByExtension;

			_videoBitrate = 0;

			Width = SizeOriginalString;
			Height = SizeOriginalString;

			_frameRate = new Dictionary<FrameRateStruct, string>();
			FrameRateCollection = new ObservableCollection<string>();

			_frameSize = new Dictionary<List<int>, string>();
			FrameSizeCollection = new ObservableCollection<string>();

			_videoCodec = new Dictionary<string, string>();
			VideoCodecCollection = new ObservableCollection<string>();

			VideoBitrateTypeCollection = new ObservableCollection<string>();
			VideoBitrateTypeCollection.Add(QuavaLia.Auto);
			VideoBitrateTypeCollection.Add(QuavaLia.Custom);
		}

		#endregion Constructor

		public override bool AudioCodecVisibility
		{
			get { return true; }
		}

		protected void ClearVideoCodecs()
		{
			_videoCodec.Clear();
		}

		/// <summary>
		/// Skips a CUID that is already present, so the first name registered for a CUID is kept
		/// and Dictionary.Add never throws on a repeat.
		/// </summary>
		protected void AddVideoCodec(string codecCUID, string codecName)
		{
			if (!_videoCodec.ContainsKey(codecCUID))
			{
				_videoCodec.Add(codecCUID, codecName);
			}
		}

		#region Binding

		/// <summary>
		/// A valid index rebuilds the frame rates, rebuilds the 3GP frame sizes, then applies the
		/// codec limits, in that order. The value -1, the no-selection index, is stored without
		/// rebuilding anything or raising a notification.
		/// </summary>
		public int VideoCodecIndex
		{
			get
			{
				return _videoCodecIndex;
			}
			set
			{
				_videoCodecIndex = value;
				if (value != -1) {
					SetFrameRateCollection(value);
					SetFrameSizeCollection();
					// Dereferences _presetView, so a valid index may only be set after
					// CreateUserPreset has created the view.
					SetCodecRestrictions(value);
					OnPropertyChanged(VideoCodecIndexString);
				}
			}
		}

		/// <summary>
		/// The getter clamps the stored width into the current limits, with zero left at zero, and
		/// reports SizeOriginalString when width and height are both zero. For example, with a
		/// maximum of 1920 a stored 4000 becomes 1920 when read. The setter only raises nonzero
		/// values below the minimum, such as 10 to 64, and unparsable text resets to 0. It raises
		/// no notification, so callers raise WidthString themselves.
		/// </summary>
		public string Width
		{
			get
			{
				if (_width == 0 && _height == 0)
					return SizeOriginalString;
				if (_width > _maxWidthVideo) _width = _maxWidthVideo;
				if ((_width < _minWidthVideo) && _width != 0) _width = _minWidthVideo;
				return _width.ToString();
			}
			set
			{
				CString _widthString = value;
				try
				{
					_width = Convert.ToInt32(_widthString);
					if ((_width < _minWidthVideo) && _width != 0) _width = _minWidthVideo;
				}
				catch { _width = 0; }
			}
		}
		/// <summary>
		/// Same rules as Width, applied to height and its limits. The Original check looks at both
		/// fields, so Height reports SizeOriginalString only when the width is zero too.
		/// </summary>
		public string Height
		{
			get
			{
				if (_width == 0 && _height == 0)
					return SizeOriginalString;
				if (_height > _maxHeightVideo) _height = _maxHeightVideo;
				if ((_height < _minHeightVideo) && _height != 0) _height = _minHeightVideo;
				return _height.ToString();
			}
			set
			{
				CString _heightString = value;
				try
				{
					_height = Convert.ToInt32(_heightString);
					if ((_height < _minHeightVideo) && _height != 0) _height = _minHeightVideo;
				}
				catch { _height = 0; }
			}
		}

		/// <summary>
		/// Held in thousands of the preset's unit: Save multiplies by 1000 and LoadPresetForEdit
		/// divides by 1000. Zero means automatic. Values above _maxBitrateVideo are clamped on
		/// write and again on read, because the limit can drop after a codec change.
		/// </summary>
		public int VideoBitrate
		{
			get
			{
				if (_videoBitrate > _maxBitrateVideo)
					_videoBitrate = _maxBitrateVideo;
				return _videoBitrate;
			}
			set
			{
				if (value > _maxBitrateVideo)
				{
					_videoBitrate = _maxBitrateVideo;
					return;
				}
				_videoBitrate = value;
			}
		}
		/// <summary>
		/// Selecting a size decides whether stretching is allowed and the size boxes are enabled,
		/// and reloads Width and Height from the chosen entry.
		/// </summary>
		public int FrameSizeIndex
		{
			get
			{
				return _frameSizeIndex;
			}
			set
			{
				_frameSizeIndex = value;
				OnPropertyChanged(FrameSizeIndexString);

				// -1 arrives while the list is being cleared; indexing FrameSizeCollection with it
				// would throw.
				if (value == -1) return;
				// Stretching stays on for any named size and for QuavaLia.Custom. For
				// QuavaLia.Original and QuavaLia.CustomPresetSizeUpTo it is switched off, and the
				// stretch mode resets to Stretch.Original.
				StretchVideoEnabled = false;

				if (FrameSizeCollection[value] != QuavaLia.Original
					& FrameSizeCollection[value] != QuavaLia.CustomPresetSizeUpTo)
				{
					StretchVideoEnabled = true;
				}
				if (StretchVideoEnabled == false)
				{
					CurrentStretchVideo = Stretch.Original;
					OnPropertyChanged(StretchVideoButtonContentString);
				}
				OnPropertyChanged(StretchVideoEnabledString);

				// Original clears both sizes to the unset state and disables the size boxes.
				if (FrameSizeCollection[value] == QuavaLia.Original)
				{
					Height = SizeOriginalString;
					Width = SizeOriginalString;
					SizeVideoEnabled = false;
					OnPropertyChanged(WidthString);
					OnPropertyChanged(HeightString);
					OnPropertyChanged(SizeVideoEnabledString);
				}
				else
				{
					if (FrameSizeCollection != null)
					{
						SizeVideoEnabled = true;

						// Custom entries keep what the user typed. Only when both sizes are unset
						// are they seeded from the entry at FrameSizeCollection index 1, which is
						// 1920 x 1080 in the lists built here with QuavaLia.Original first.
						if (FrameSizeCollection[value] == QuavaLia.Custom
							|| FrameSizeCollection[value] == QuavaLia.CustomPresetSizeUpTo)
						{
							if (Width == SizeOriginalString &&
								Height == SizeOriginalString)
							{
								List<int> tmp =
									_frameSize
									.Where(k => string.Compare(k.Value, FrameSizeCollection[1], true) == 0)
									.Select(k => k.Key)
									.FirstOrDefault();
								Width = tmp[0].ToString();
								Height = tmp[1].ToString();
								OnPropertyChanged(WidthString);
								OnPropertyChanged(HeightString);
							}
						}
						else
						{
							// A named size is looked up by label to get its {width, height}. A
							// label with no key leaves the sizes unchanged.
							List<int> tmp =
								_frameSize
								.Where(k => string.Compare(k.Value, FrameSizeCollection[value], true) == 0)
								.Select(k => k.Key)
								.FirstOrDefault();

							if (tmp != null)
							{
								Width = tmp[0].ToString();
								Height = tmp[1].ToString();
								OnPropertyChanged(WidthString);
								OnPropertyChanged(HeightString);
							}
						}

						OnPropertyChanged(SizeVideoEnabledString);
					}
				}

				//model for 3GP and Vod
				if (_groupName == "3GP")
				{
					string codecCUID = _videoCodec
						.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex], true) == 0)
						.Select(k => k.Key)
						.FirstOrDefault();

					// CodecSTR is resolved with the CUDA option and profile index 0, the same way
					// as every other lookup in this class.
					string reallyCodec = Presets.CodecProfiles[codecCUID].VideoCodecPreset(Options.Instance.UseCUDA, 0).CodecSTR;

					if (reallyCodec == "h263")
					{
						SizeVideoEnabled = false;
						OnPropertyChanged(SizeVideoEnabledString);
					}
				}
			}
		}

		/// <summary>
		/// Auto forces the bitrate to 0 and disables the bitrate box. Custom enables it and, while
		/// the bitrate is still 0, seeds it with an estimate from
		/// OutputPropertiesCalcBase.OutputVideoBitrate that uses the current size and frame rate.
		/// </summary>
		public int VideoBitrateTypeIndex
		{
			get
			{
				return _bitrateTypeIndex;
			}
			set
			{
				_bitrateTypeIndex = value;

				// Compared through IndexOf, so the check does not rely on the order of entries in
				// VideoBitrateTypeCollection.
				if (value == VideoBitrateTypeCollection.IndexOf(QuavaLia.Auto)) // auto
				{
					VideoBitrate = 0;
					VideoBitrateEnabled = false;
					OnPropertyChanged(VideoBitrateString);
					OnPropertyChanged(VideoBitrateTypeIndexString);
				}
				else
				{
					VideoBitrateEnabled = true;
					if (VideoBitrate == 0)
					{
						int width = _width;
						int height = _height;

						// Original gives no pixel dimensions, so the estimate uses the size at
						// FrameSizeCollection index 1, which is 1920 x 1080 in the non-3GP lists.
						if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.Original)
						{
							List<int> sizeRect =
								_frameSize
								.Where(k => string.Compare(k.Value, FrameSizeCollection[1], true) == 0)
								.Select(k => k.Key)
								.FirstOrDefault();

							if (sizeRect != null)
							{
								width = sizeRect[0];
								height = sizeRect[1];
							}
						}

						FrameRateStruct frameRateCollection;
						// Original gives no rate either, so the estimate uses
						// FrameRateCollection[1], the first real rate after Original in the
						// reversed list that SetFrameRateCollection builds.
						if (FrameRateCollection[FrameRateIndex] == QuavaLia.Original)
						{
							frameRateCollection =
								_frameRate
								.Where(k => string.Compare(k.Value, FrameRateCollection[1], true) == 0)
								.Select(k => k.Key)
								.FirstOrDefault();
						}
						else
						{
							frameRateCollection =
								_frameRate
								.Where(k => string.Compare(k.Value, FrameRateCollection[FrameRateIndex], true) == 0)
								.Select(k => k.Key)
								.FirstOrDefault();
						}

						// The estimate is divided by 1000 with integer division, then rounded to
						// the nearest 100. For example, 2,345,678 becomes 2345, then 23.45, which
						// rounds to 23 and gives 2300. Math.Round sends halves to the even number,
						// so 2250 gives 2200.
						int bitrate = OutputPropertiesCalcBase.OutputVideoBitrate(_userPreset,
																width,
																height,
																frameRateCollection.Quotient) / 1000;
						bitrate = (int)Math.Round(bitrate / 100.0) * 100;
						VideoBitrate = bitrate;
						OnPropertyChanged(VideoBitrateString);
					}
				}

				// Raised on both branches, because the enabled state changes either way.
				OnPropertyChanged(VideoBitrateEnabledString);
			}
		}

		#endregion Binding

		#region Methods

		/// <summary>
		/// Picks the FrameSizeCollection entry for a width and height given as text.
		/// QuavaLia.Custom is chosen first if it exists. An exact preset size overrides it, and
		/// Original overrides that when both values are 0. If nothing is selected yet, the first
		/// preset matching the width (when isWidthEditing) or else the height is used, then index
		/// 0. Each assignment runs the FrameSizeIndex setter, which can rewrite Width and Height.
		/// </summary>
		public void FindFrameSizeVideo(CString widthString, CString heightString, bool isWidthEditing = false)
		{
			// Keeps the current selection when it is Original with both sizes unset, or
			// CustomPresetSizeUpTo with nonzero size text.
			if (FrameSizeIndex != -1)
			{
				if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.Original &&
					Width == SizeOriginalString &&
					Height == SizeOriginalString)
					return;
				if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.CustomPresetSizeUpTo &&
					Width != "0" &&
					Height != "0")
					return;
			}
			int width;
			int height;
			List<List<int>> tmpList;

			try
			{
				width = Convert.ToInt32(widthString);
				height = Convert.ToInt32(heightString);

				// Custom is only a fallback here; the exact-match loop below replaces it when a
				// preset size fits.
				if (FrameSizeCollection.Contains(QuavaLia.Custom))
					FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Custom);
				tmpList = new List<List<int>>(_frameSize.Keys);
				foreach (List<int> j in tmpList)
				{
					if (j[0] == width && j[1] == height)
					{
						FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[j]);
						break;
					}
				}
				if (width == 0 && height == 0 &&
					FrameSizeCollection.Contains(QuavaLia.Original))
					FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Original);

				// Reached only when the list has no Custom entry and no exact match was found, as
				// with the 3GP h263 list.
				if (FrameSizeIndex == -1)
				{
					if (isWidthEditing)
					{
						foreach (List<int> j in tmpList)
						{
							if (j[0] == width)
							{
								FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[j]);
								break;
							}
						}
					}
					else
					{
						foreach (List<int> j in tmpList)
						{
							if (j[1] == height)
							{
								FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[j]);
								break;
							}
						}
					}
					if (FrameSizeIndex == -1)
						FrameSizeIndex = 0;
				}
			}
			catch
			{
				// Parsing failed. Two empty strings mean Original, or index 0 without it.
				// Otherwise Custom is chosen, or, when no Custom entry exists, a partial match on
				// whichever number parses, then index 0.
				if (widthString.Equals(CString.Empty) && heightString.Equals(CString.Empty))
				{
					if (FrameSizeCollection.Contains(QuavaLia.Original))
						FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Original);
					else
						FrameSizeIndex = 0;
				}
				else
				{
					if (FrameSizeCollection.Contains(QuavaLia.Custom))
						FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Custom);
					else
					{
						if (isWidthEditing)
						{
							try
							{
								width = Convert.ToInt32(widthString);
								tmpList = new List<List<int>>(_frameSize.Keys);
								foreach (List<int> j in tmpList)
								{
									if (j[0] == width)
									{
										FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[j]);
										break;
									}
								}
							}
							catch { }
						}
						else
						{
							try
							{
								height = Convert.ToInt32(heightString);
								tmpList = new List<List<int>>(_frameSize.Keys);
								foreach (List<int> j in tmpList)
								{
									if (j[1] == height)
									{
										FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[j]);
										break;
									}
								}
							}
							catch { }
						}
						if (FrameSizeIndex == -1)
							FrameSizeIndex = 0;
					}
				}
			}

			// Raised once more after all selection changes, so the view sees the final index.
			OnPropertyChanged(FrameSizeIndexString);
		}

		/// <summary>
		/// Maps bitrate text to the type selector: "0" selects Auto, and any other number or
		/// unparsable text selects Custom. Selecting Custom while VideoBitrate is 0 makes that
		/// setter compute an estimate.
		/// </summary>
		public void FindVideoBitrate(CString bitrateString)
		{
			try
			{
				if (Convert.ToInt32(bitrateString) == 0)
				{
					VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(QuavaLia.Auto);
				}
				else
				{
					VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(QuavaLia.Custom);
				}
			}
			catch
			{
				VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(QuavaLia.Custom);
			}
			OnPropertyChanged(VideoBitrateTypeIndexString);
		}

		/// <summary>
		/// Removes, in place, every rate whose Quotient exceeds maxRate; a null list is ignored.
		/// </summary>
		void RemoveFrameRates(List<FrameRateStruct> list, double maxRate)
		{
			if (list != null)
			{
				list.RemoveAll(x => x.Quotient > maxRate);
			}
		}

		/// <summary>
		/// Rebuilds the frame rates for the codec at videoCodecIndex and tries to keep the earlier
		/// choice. The codec is found through its CUID, then the profile's CodecSTR, then
		/// VideoCodecManager. The manager's general FrameRates is used when no CUID matches, the
		/// codec gives a null list, or the codec lists only a single all-zero placeholder.
		/// </summary>
		public void SetFrameRateCollection(int videoCodecIndex)
		{
			FrameRateStruct oldSelectedFR = new FrameRateStruct();
			// The old choice is captured as a struct before the lists are cleared. The default
			// struct, with Quotient 0, stands for Original or for no earlier choice.
			if (FrameRateCollection.Count > 0)
			{
				oldSelectedFR = _frameRate
					.Where(k => string.Compare(k.Value, FrameRateCollection[FrameRateIndex], true) == 0)
					.Select(k => k.Key)
					.FirstOrDefault();
			}

			// get video codec string
			CString videoCodecString = null;
			if (0 <= videoCodecIndex && videoCodecIndex < VideoCodecCollection.Count)
			{
				videoCodecString = _videoCodec
					.Where(k => string.Compare(k.Value, VideoCodecCollection[videoCodecIndex], true) == 0)
					.Select(k => k.Key)
					.FirstOrDefault();
			}

			// get codec profile STR
			CString codecProfileString = "";
			List<FrameRateStruct> frameRateList = new List<FrameRateStruct>();

			if (videoCodecString != null)
			{
				if (Presets.CodecProfiles.Keys.Contains(videoCodecString))
				{
					codecProfileString = Presets.CodecProfiles[videoCodecString].VideoCodecPreset(Options.Instance.UseCUDA, 0).CodecSTR;
				}

				if (Presets.VideoCodecManager != null)
				{
					VideoCodec ourCodec = Presets.VideoCodecManager.VideoCodecByCodecSTR(codecProfileString);
					if (ourCodec != null)
					{
						frameRateList = ourCodec.FrameRates;
					}
				}

				if (frameRateList != null)
				{
					// A single entry with TimeNum, TimeDen and Quotient all zero means the codec
					// gives no fixed rates, so the general list takes its place.
					if ((frameRateList.Count == 1) && (frameRateList[0].TimeNum == 0 && frameRateList[0].TimeDen == 0))
					{
						FrameRateStruct ourDangerousFR = frameRateList[0];
						if (ourDangerousFR.Quotient == 0)
						{
							if (Presets.VideoCodecManager != null)
								frameRateList = Presets.VideoCodecManager.FrameRates;
						}
					}
				}
				else
				{
					if (Presets.VideoCodecManager != null)
						frameRateList = Presets.VideoCodecManager.FrameRates;
				}
			}
			else
			{
				if (Presets.VideoCodecManager != null)
					frameRateList = Presets.VideoCodecManager.FrameRates;
			}

			//limit frame rates to 30 fps
			switch (_groupName)
			{
				case "Xbox":
					double maxRate = 30;
					RemoveFrameRates(frameRateList, maxRate);
					break;
			}

			// Sorted by FrameRateStruct's own ordering before labels are built.
			frameRateList.Sort();

			_frameRate.Clear();
			FrameRateCollection.Clear();

			for (int i = 0; i < frameRateList.Count; i++)
			{
				// The label is TimeDen / TimeNum with up to three decimals. For example, 30000 /
				// 1001 = 29.97003, shown as "29.97 fps".
				double fr = ((double)frameRateList[i].TimeDen / (double)frameRateList[i].TimeNum);
				_frameRate.Add(frameRateList[i], string.Format("{0:0.###}", fr) + " fps");
			}

			// Original is added last under the default struct, which also matches earlier choices
			// whose Quotient is 0.
			_frameRate.Add(new FrameRateStruct(), QuavaLia.Original);

			List<string> framerateRevList = _frameRate.Values.ToList();

			// Copied in reverse, so Original comes first and the rates follow in reverse sorted
			// order.
			for (int i = framerateRevList.Count - 1; i >= 0; i--)
			{
				FrameRateCollection.Add(framerateRevList[i]);
			}

			switch (_groupName)
			{
				// In the Xbox group, if any loaded source track runs above 30 fps, Original is
				// removed so that a capped rate has to be chosen.
				case "Xbox":
					bool hasFRmore30 = Track.Tracks.Any(x => x.VideoFormat.FrameRate > 30);
					if (hasFRmore30)
					{
						FrameRateCollection.Remove(QuavaLia.Original);
					}
					break;
			}

			// Restores the choice. A Quotient of 0 selects Original, or index 0 when Original was
			// removed. Otherwise the exact key is selected, or the rate
			// OutputPropertiesCalcBase.OutputFrameRate picks from the new list when the old one is
			// gone. Any failure falls back to index 0.
			try
			{
				if (oldSelectedFR.Quotient == 0.0)
				{
					if (FrameRateCollection.Contains(QuavaLia.Original))
						FrameRateIndex = FrameRateCollection.IndexOf(QuavaLia.Original);
					else
						FrameRateIndex = 0;
				}
				else
				{
					if (!_frameRate.Keys.Contains(oldSelectedFR))
						oldSelectedFR = OutputPropertiesCalcBase.OutputFrameRate(frameRateList, oldSelectedFR);
					FrameRateIndex = FrameRateCollection.IndexOf(_frameRate[oldSelectedFR]);
				}
			}
			catch
			{
				FrameRateIndex = 0;
			}

			OnPropertyChanged(FrameRateIndexString);
			OnPropertyChanged(FrameRateCollectionString);
		}

		/// <summary>
		/// Loads the selected codec's minimum and maximum width and height and its maximum bitrate,
		/// pushes them to the view, then renotifies Width, Height and VideoBitrate so their getters
		/// clamp to the new limits. When no CUID matches, the manager's general limits are used;
		/// when no codec is found, the limits stay as they were.
		/// </summary>
		protected void SetCodecRestrictions(int videoCodecIndex)//User Preset
		{
			// get video codec string
			CString videoCodecString = "";
			if (0 <= videoCodecIndex && videoCodecIndex < VideoCodecCollection.Count)
			{
				videoCodecString = _videoCodec
					.Where(k => string.Compare(k.Value, VideoCodecCollection[videoCodecIndex], true) == 0)
					.Select(k => k.Key)
					.FirstOrDefault();
			}

			// get codec profile STR
			CString codecProfileString = "";
			if (videoCodecString != null)
			{
				if (Presets.CodecProfiles.Keys.Contains(videoCodecString))
				{
					codecProfileString = Presets.CodecProfiles[videoCodecString].VideoCodecPreset(Options.Instance.UseCUDA, 0).CodecSTR;
				}

				if (Presets.VideoCodecManager != null)
				{
					VideoCodec ourCodec = Presets.VideoCodecManager.VideoCodecByCodecSTR(codecProfileString);
					if (ourCodec != null)
					{
						_minHeightVideo = ourCodec.MinHeight;
						_minWidthVideo = ourCodec.MinWidth;

						_maxHeightVideo = ourCodec.MaxHeight;
						_maxWidthVideo = ourCodec.MaxWidth;


						// Divided by 1000 into the same units as VideoBitrate; for example,
						// 20,000,000 becomes 20000.
						_maxBitrateVideo = ourCodec.MaxBitrate / 1000;
					}
				}
			}
			else
			{
				if (Presets.VideoCodecManager != null)
				{
					_minHeightVideo = Presets.VideoCodecManager.MinHeight;
					_minWidthVideo = Presets.VideoCodecManager.MinWidth;

					_maxHeightVideo = Presets.VideoCodecManager.MaxHeight;
					_maxWidthVideo = Presets.VideoCodecManager.MaxWidth;

					_maxBitrateVideo = Presets.VideoCodecManager.MaxBitrate / 1000;
				}
			}

			// MaxWightVideo is the view interface's own member name.
			_presetView.MinWidthVideo = _minWidthVideo;
			_presetView.MinHeightVideo = _minHeightVideo;
			_presetView.MaxWightVideo = _maxWidthVideo;
			_presetView.MaxHeightVideo = _maxHeightVideo;
			_presetView.MaxBitrateVideo = _maxBitrateVideo;

			OnPropertyChanged(WidthString);
			OnPropertyChanged(HeightString);
			OnPropertyChanged(VideoBitrateString);
		}

		/// <summary>
		/// Runs only for 3GP. It rebuilds the size list for the selected codec: h263 gets five
		/// fixed sizes with no Original or custom entries, and other codecs get Original, the
		/// standard sizes, Custom and CustomPresetSizeUpTo. It then reselects through
		/// FindFrameSizeVideo. Here Custom comes before CustomPresetSizeUpTo, the reverse of
		/// LoadPresetForEdit, which is safe because both are found by IndexOf.
		/// </summary>
		void SetFrameSizeCollection()
		{
			// Other groups keep the list built in LoadPresetForEdit.
			if (_groupName != "3GP")
				return;

			// get video codec string
			CString videoCodecString = _videoCodec
				.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex], true) == 0)
				.Select(k => k.Key)
				.FirstOrDefault();

			// get codec profile STR
			string codecProfileString = Presets.CodecProfiles[videoCodecString].VideoCodecPreset(Options.Instance.UseCUDA, 0).CodecSTR;

			// Captured before clearing; it is null when the old entry was Original or a custom
			// label, since those have no key in _frameSize.
			List<int> oldSelectedFS = _frameSize
				.Where(k => string.Compare(k.Value, FrameSizeCollection[FrameSizeIndex], true) == 0)
				.Select(k => k.Key)
				.FirstOrDefault();

			_frameSize.Clear();
			FrameSizeCollection.Clear();

			// The group check repeats the early return, so only the codec test decides the branch.
			if (_groupName == "3GP" &&
				codecProfileString == "h263")
			{
				//=================================
				//16CIF
				//=================================
				_frameSize.Add(new List<int> { 1408, 1152 }, @"1408 x 1152");

				//=================================
				//4CIF
				//=================================
				_frameSize.Add(new List<int> { 704, 576 }, @"704 x 576");

				//=================================
				//CIF
				//=================================
				_frameSize.Add(new List<int> { 352, 288 }, @"352 x 288");

				//=================================
				//QCIF
				//=================================
				_frameSize.Add(new List<int> { 176, 144 }, @"176 x 144");

				//=================================
				//SQCIF
				//=================================
				_frameSize.Add(new List<int> { 128, 96 }, @"128 x 96");

				//==================================
				List<string> framesizeRevList = _frameSize.Values.ToList();

				for (int i = 0; i < framesizeRevList.Count; i++)
				{
					FrameSizeCollection.Add(framesizeRevList[i]);
				}
				//==================================
			}
			else
			{
				//VideoFrameSize

				//=================================
				//Add original channals
				FrameSizeCollection.Add(QuavaLia.Original);
				//=================================

				//=================================
				//1080p
				//=================================
				_frameSize.Add(new List<int> { 1920, 1080 }, @"1920 x 1080");

				//=================================
				//720p
				//=================================
				_frameSize.Add(new List<int> { 1280, 720 }, @"1280 x 720");

				//=================================
				//PAL/SECAM 4SIF
				//=================================
				_frameSize.Add(new List<int> { 720, 576 }, @"720 x 576");

				//=================================
				//NTSC/SECAM SD
				//=================================
				_frameSize.Add(new List<int> { 720, 480 }, @"720 x 480");

				//=================================
				//4SIF
				//=================================
				_frameSize.Add(new List<int> { 640, 480 }, @"640 x 480");

				//=================================
				//640x360
				//=================================
				_frameSize.Add(new List<int> { 640, 360 }, @"640 x 360");

				//=================================
				//QSIF
				//=================================
				_frameSize.Add(new List<int> { 320, 240 }, @"320 x 240");

				//=================================
				//QQSIF
				//=================================
				_frameSize.Add(new List<int> { 240, 180 }, @"240 x 180");

				//=================================
				List<string> framesizeRevList = _frameSize.Values.ToList();

				for (int i = 0; i < framesizeRevList.Count; i++)
				{
					FrameSizeCollection.Add(framesizeRevList[i]);
				}
				//=================================

				//=================================
				//Custom
				FrameSizeCollection.Add(QuavaLia.Custom);
				//=================================

				//=================================
				//CustomPresetSizeUpTo
				FrameSizeCollection.Add(QuavaLia.CustomPresetSizeUpTo);
				//=================================
			}

			// The old size, turned back into text, is matched against the new list, so a size
			// present in both stays selected.
			if (oldSelectedFS != null)
			{
				FindFrameSizeVideo(oldSelectedFS[0].ToString(), oldSelectedFS[1].ToString());
			}
			else
			{
				FindFrameSizeVideo(Width, Height);
			}
		}

		#endregion Methods
		#region Methods Create/Edit/Save/Cancel

		/// <summary>
		/// Virtual so a derived class can supply another view. The result must be both a
		/// NonRectWindow and an IBaseUserPresetView, because CreateUserPreset casts it to both.
		/// </summary>
		public virtual IBaseUserPresetView CreatePresetView()
		{
			return new UserPresetView();
		}

		/// <summary>
		/// Shows the editor modally for a Preset built from editingPreset. It returns _userPreset
		/// when the dialog closes with true and null otherwise.
		/// </summary>
		public override Preset CreateUserPreset(Preset editingPreset, bool loadOriginalChannal = false)
		{
			_userPreset = new Preset(editingPreset);
			// The new preset's video bitrate is zeroed; LoadPresetForEdit reads the bitrate from
			// editingPreset, not from _userPreset.
			if (_userPreset.Video != null && _userPreset.Video.Bitrate != null)
				_userPreset.Video.Bitrate.Value = 0;

			if (Presets.VideoCodecManager != null)
			{
				_maxHeightVideo = Presets.VideoCodecManager.MaxHeight;
				_maxWidthVideo = Presets.VideoCodecManager.MaxWidth;

				_minHeightVideo = Presets.VideoCodecManager.MinHeight;
				_minWidthVideo = Presets.VideoCodecManager.MinWidth;

				_maxBitrateVideo = Presets.VideoCodecManager.MaxBitrate;
			}

			if (_edit) PresetName = editingPreset.Name;
			_loadOriginalChannals = loadOriginalChannal;
			_hasVideo = true;
			// The view is created before LoadPresetForEdit because setting VideoCodecIndex there
			// writes limits into _presetView.
			_presetView = CreatePresetView();

			if (Owner != null)
			{
				((NonRectWindow)_presetView).Owner = Owner;
			}

			((NonRectWindow)_presetView).DataContext = this;

			(_presetView as IBaseUserPresetView).MaxBitrateVideo = _maxBitrateVideo;
			(_presetView as IBaseUserPresetView).MaxHeightVideo = _maxHeightVideo;
			(_presetView as IBaseUserPresetView).MaxWightVideo = _maxWidthVideo;
			(_presetView as IBaseUserPresetView).MinHeightVideo = _minHeightVideo;
			(_presetView as IBaseUserPresetView).MinWidthVideo = _minWidthVideo;

			// Runs after DataContext is set, so the bound lists and the selections it makes reach
			// the window through change notifications.
			LoadPresetForEdit(editingPreset, _edit);

			(_presetView as NonRectWindow).ShowDialog();

			// Save sets DialogResult to true and Cancel to false.
			if ((_presetView as NonRectWindow).DialogResult == true) return _userPreset;
			return null;
		}

		/// <summary>
		/// Empty hook that derived classes override; LoadPresetForEdit calls it with the group
		/// name.
		/// </summary>
		protected virtual void SetFormatTypeCollection(CString groupName)
		{
		}

		/// <summary>
		/// Adds every codec profile of the preset's group that has UserPresetEnable set, to both
		/// the display list and the CUID map. An unknown group leaves the list empty.
		/// </summary>
		protected virtual void setVideoCodecCollection(Preset preset)//User Preset
		{
			Presets.GroupProfile gp = Presets.GroupProfiles.GroupProfile(preset.GroupName);
			if (gp != null)
			{
				foreach (var cp in gp.CodecProfiles)
				{
					if (cp.UserPresetEnable)
					{
						VideoCodecCollection.Add(cp.Name);
						AddVideoCodec(cp.CUID, cp.Name);
					}
				}
			}
		}

		/// <summary>
		/// groupName is not used; the same eight standard sizes are added, largest first.
		/// </summary>
		private void LoadFrameSizes(CString groupName)
		{
			//HD Video 1080p
			_frameSize.Add(new List<int> { 1920, 1080 }, @"1920 x 1080");
			//HD Video 720p
			_frameSize.Add(new List<int> { 1280, 720 }, @"1280 x 720");
			//D1
			_frameSize.Add(new List<int> { 720, 576 }, @"720 x 576");
			//NTSC
			_frameSize.Add(new List<int> { 720, 480 }, @"720 x 480");
			//4SIF
			_frameSize.Add(new List<int> { 640, 480 }, @"640 x 480");
			//640x360
			_frameSize.Add(new List<int> { 640, 360 }, @"640 x 360");
			//320x240
			_frameSize.Add(new List<int> { 320, 240 }, @"320 x 240");
			//240x180
			_frameSize.Add(new List<int> { 240, 180 }, @"240 x 180");
		}

		/// <summary>
		/// Clears every list, rebuilds it from the preset, and selects values in the order the
		/// setters depend on. The codec comes first, which rebuilds the frame rates and applies
		/// limits, followed by bitrate, frame rate and size.
		/// </summary>
		protected override void LoadPresetForEdit(Preset preset, bool edit)
		{
			base.LoadPresetForEdit(preset, edit);

			_frameRate.Clear();
			_frameSize.Clear();
			_videoCodec.Clear();

			FrameRateCollection.Clear();
			FrameSizeCollection.Clear();
			VideoCodecCollection.Clear();

			if (preset.Video != null && preset.Video.FrameRect != null)
			{
				CurrentStretchVideo = preset.Video.FrameRect.Stretch;
			}
			else
			{
				CurrentStretchVideo = Stretch.Original;
			}

			OnPropertyChanged(StretchVideoButtonContentString);

			// For 3GP the size list stays empty here; SetFrameSizeCollection fills it when
			// VideoCodecIndex is set.
			if (preset.GroupName != "3GP")
			{
				FrameSizeCollection.Add(QuavaLia.Original);

				LoadFrameSizes(preset.GroupName);

				var sizeArray = _frameSize.Values.ToList();
				for (int i = 0; i < sizeArray.Count; i++)
				{
					FrameSizeCollection.Add(sizeArray[i]);
				}
				// CustomPresetSizeUpTo is placed before Custom in this list.
				FrameSizeCollection.Add(QuavaLia.CustomPresetSizeUpTo);
				FrameSizeCollection.Add(QuavaLia.Custom);
			}

			SetFormatTypeCollection(preset.GroupName);

			if (!string.IsNullOrWhiteSpace(preset.GroupName))
			{
				setVideoCodecCollection(preset);
			}

			if (preset.Video != null)
			{
				_hasVideo = true;

				if (!string.IsNullOrWhiteSpace(preset.Video.CodecProfile))
				{
					try
					{
						// A profile missing from the map, or any exception, selects the first
						// codec.
						if (_videoCodec.ContainsKey(preset.Video.CodecProfile) && VideoCodecCollection.Contains(_videoCodec[preset.Video.CodecProfile]))
						{
							VideoCodecIndex = VideoCodecCollection.IndexOf(_videoCodec[preset.Video.CodecProfile]);
						}
						else
						{
							VideoCodecIndex = 0;
						}
					}
					catch
					{
						VideoCodecIndex = 0;
					}
				}
				else
				{
					VideoCodecIndex = 0;
				}

				if (preset.Video.Bitrate != null)
				{
					if (preset.Video.Bitrate.Value > 0)
					{
						// Divided by 1000 into the units of VideoBitrate; for example, 2,500,000
						// becomes 2500.
						VideoBitrate = preset.Video.Bitrate.Value / 1000;
					}
					else
					{
						VideoBitrate = 0;
					}
				}

				// A nonzero bitrate selects Custom and is kept as it is, because that setter only
				// estimates when the bitrate is 0.
				if (VideoBitrate == 0)
				{
					VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(QuavaLia.Auto);
				}
				else
				{
					VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(QuavaLia.Custom);
				}

				try
				{
					// A rate missing from the rebuilt list selects index 0, which is Original
					// unless the Xbox rule removed it.
					if (_frameRate.ContainsKey(preset.Video.FrameRate.Value) && FrameRateCollection.Contains(_frameRate[preset.Video.FrameRate.Value]))
					{
						FrameRateIndex = FrameRateCollection.IndexOf(_frameRate[preset.Video.FrameRate.Value]);
					}
					else
					{
						FrameRateIndex = 0;
					}
				}
				catch
				{
					FrameRateIndex = 0;
				}

				// The exact size is matched first. A nonzero Max pair then marks the
				// CustomPresetSizeUpTo mode and replaces the sizes with the maximums.
				if (preset.Video.FrameRect != null)
				{
					if (preset.Video.FrameRect.Width.Value > 0) Width = preset.Video.FrameRect.Width.Value.ToString();
					if (preset.Video.FrameRect.Height.Value > 0) Height = preset.Video.FrameRect.Height.Value.ToString();

					if (!string.IsNullOrWhiteSpace(Width) && !string.IsNullOrWhiteSpace(Height))
					{
						FindFrameSizeVideo(Width, Height);
					}

					if (preset.Video.FrameRect.Height.Max > 0 && preset.Video.FrameRect.Width.Max > 0)
					{
						FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.CustomPresetSizeUpTo);

						Width = preset.Video.FrameRect.Width.Max.ToString();
						Height = preset.Video.FrameRect.Height.Max.ToString();

						OnPropertyChanged(WidthString);
						OnPropertyChanged(HeightString);
					}
				}

				// When either size is still unset, an exact label match is tried. If the selection
				// is then index 0, Original is chosen when both stored sizes are zero, and Custom
				// otherwise.
				if (Width == SizeOriginalString ||
					Height == SizeOriginalString)
				{
					try
					{
						List<List<int>> tmpList = new List<List<int>>(_frameSize.Keys);
						foreach (List<int> j in tmpList)
						{
							if (j[0].ToString() == Width)
							{
								if (j[1].ToString() == Height)
								{
									if (!FrameSizeCollection.Contains(_frameSize[j]))
									{
										break;
									}
									FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[j]);
									break;
								}
							}
						}
						if (FrameSizeIndex == 0)
						{
							if (_height == 0 && _width == 0)
							{
								FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Original);
							}
							else
							{
								FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Custom);
							}
						}
					}
					catch
					{
						if (_height == 0 && _width == 0)
						{
							FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Original);
						}
						else
						{
							FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Custom);
						}
					}
				}
			}
			else
			{
				// Save turns this into a null Video on the preset.
				_hasVideo = false;
			}
		}

		/// <summary>
		/// Writes the selections into _userPreset after base.Save, then closes the dialog with a
		/// true result. Bitrate and frame rate lose their minimum and maximum. The size is saved
		/// either as a Value, or, for CustomPresetSizeUpTo, as a Max with a zero Value, the form
		/// LoadPresetForEdit reads back.
		/// </summary>
		protected override void Save()
		{
			base.Save();
			if (_hasVideo)
			{
				// Maps the selected display name back to its CUID.
				string videoCodec = _videoCodec
					.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex], true) == 0)
					.Select(k => k.Key)
					.FirstOrDefault();

				_userPreset.Video.CodecProfile = videoCodec;

				// Converts back from the units of VideoBitrate; for example, 2500 is stored as
				// 2,500,000, and 0 keeps the automatic bitrate.
				_userPreset.Video.Bitrate.Value = VideoBitrate * 1000;
				_userPreset.Video.Bitrate.Max = 0;
				_userPreset.Video.Bitrate.Min = 0;

				if (FrameRateCollection[FrameRateIndex] != QuavaLia.Original)
				{
					FrameRateStruct framerate = _frameRate
						.Where(k => string.Compare(k.Value, FrameRateCollection[FrameRateIndex], true) == 0)
						.Select(k => k.Key).FirstOrDefault();

					_userPreset.Video.FrameRate.Value = framerate;
				}
				else
				{
					// Original is stored as a zero numerator and denominator.
					_userPreset.Video.FrameRate.Value.TimeNum = 0;
					_userPreset.Video.FrameRate.Value.TimeDen = 0;
				}

				_userPreset.Video.FrameRate.Max = 0;
				_userPreset.Video.FrameRate.Min = 0;

				// For example, up to 1280 x 720 is saved as Value 0 x 0 and Max 1280 x 720.
				if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.CustomPresetSizeUpTo)
				{
					_userPreset.Video.FrameRect.Width.Value = 0;
					_userPreset.Video.FrameRect.Height.Value = 0;

					_userPreset.Video.FrameRect.Width.Max = _width;
					_userPreset.Video.FrameRect.Height.Max = _height;
				}
				else
				{
					_userPreset.Video.FrameRect.Width.Max = 0;
					_userPreset.Video.FrameRect.Height.Max = 0;

					_userPreset.Video.FrameRect.Width.Value = _width;
					_userPreset.Video.FrameRect.Height.Value = _height;
				}
				// With stretching disabled, Stretch.Original is stored whatever
				// CurrentStretchVideo holds.
				if (StretchVideoEnabled == false)
				{
					_userPreset.Video.FrameRect.Stretch = Stretch.Original;
				}
				else
				{
					_userPreset.Video.FrameRect.Stretch = CurrentStretchVideo;
				}
			}
			else
			{
				_userPreset.Video = null;
			}

			(_presetView as NonRectWindow).DialogResult = true;
		}

		/// <summary>
		/// Closes the icon drop-out first, then the stretch drop-out, and only when neither is open
		/// sets DialogResult to false, which closes the dialog.
		/// </summary>
		protected override void Cancel()
		{
			if (DropOutIconVisible == true)
			{
				SetDropOutIconVisible(false);
				return;
			}

			if (DropOutStretchVisible == true)
			{
				SetDropOutStretchVisible(false);
				return;
			}
			if (_presetView != null)
				(_presetView as NonRectWindow).DialogResult = false;
		}

		#endregion Methods Create/Edit/Save/Cancel

		#region Properties Drop Out

		/// <summary>
		/// Raises no notification itself; SetDropOutStretchVisible raises it.
		/// </summary>
		public bool DropOutStretchVisible { get; set; }

		/// <summary>
		/// Setting it renotifies StretchVideoButtonContent, so the button label follows the mode.
		/// </summary>
		public Stretch CurrentStretchVideo
		{
			get { return _currentStretchVideo; }
			set
			{
				_currentStretchVideo = value;
				OnPropertyChanged(StretchVideoButtonContentString);
			}
		}

		/// <summary>
		/// Any Stretch value without a case gets an empty label.
		/// </summary>
		public string StretchVideoButtonContent
		{
			get
			{
				switch (CurrentStretchVideo)
				{
					case Stretch.Crop:
						return MiroVia.ProfileEditBBZoom;
					case Stretch.Fill:
						return MiroVia.ProfileEditBBStretch;
					case Stretch.Fit:
						return MiroVia.ProfileEditBBAuto;
					case Stretch.Original:
						return MiroVia.ProfileEditBBOriginal;
					default:
						return CString.Empty;
				}
			}
		}

		#endregion Properties Drop Out

		#region Command

		/// <summary>
		/// Created once, on first read, and reused after that.
		/// </summary>
		public System.Windows.Input.ICommand DropOutStretchOpenCommand
		{
			get
			{
				if (_dropOutStretchOpenCommand == null)
				{
					_dropOutStretchOpenCommand = new DelegateCommand(OpenDropOutStretch);
				}
				return _dropOutStretchOpenCommand;
			}
		}

		#endregion Command

		#region Methods Drop Out

		/// <summary>
		/// Toggles the stretch drop-out through SetDropOutStretchVisible, so the change is always
		/// notified.
		/// </summary>
		void OpenDropOutStretch()
		{
			if (DropOutStretchVisible == true)
			{
				SetDropOutStretchVisible(false);
			}
			else
			{
				SetDropOutStretchVisible(true);
			}
		}

		public void SetDropOutStretchVisible(bool isVisible)
		{
			DropOutStretchVisible = isVisible;
			OnPropertyChanged(DropOutStretchVisibleString);
		}

		#endregion Methods Drop Out
	}
}
