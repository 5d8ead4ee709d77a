/*
 * Edits the video half of a user preset: it lists the codecs, frame rates and frame sizes on
 * offer, keeps width, height and bitrate within limits taken from the chosen codec, and writes the
 * choices back into the preset on save. CreateUserPreset copies the given preset and calls
 * LoadPresetForEdit, which rebuilds the lists and then sets VideoCodecIndex. That setter rebuilds
 * the frame rates, the 3GP frame sizes and the codec limits, so a codec must be chosen before
 * rates and sizes are restored. Each choice is a display string in an observable collection,
 * mapped back to its value through one of three dictionaries (_frameRate, _frameSize,
 * _videoCodec). SaveInternal reads the selected indices and the raw _width and _height into
 * _userPreset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.Presets;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using GAnalytics;
using VideoConverter.Commands;
using VideoConverter.Views;
using static ConverterCommon.Models.Presets;
using static Common.QuavaLia;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// The video codec, frame rate, frame size, bitrate and stretch settings are handled here,
    /// while the base class supplies its own LoadPresetForEdit and SaveInternal steps, which are
    /// called first.
    /// </summary>
    public class VideoUserPresetViewModel : UserPresetViewModel
    {
        #region VideoBlock
        /// <summary>
        /// Overridden to a constant true for every video preset.
        /// </summary>
        public override bool AudioCodecVisibility => true;

        /// <summary>
        /// Empties only the CUID-to-name map; VideoCodecCollection keeps its entries, so a caller
        /// rebuilding the codec list must clear that collection too.
        /// </summary>
        protected void ClearVideoCodecs()
        {
            this._videoCodec.Clear();
        }

        /// <summary>
        /// A CUID that is already present keeps its first name, so a repeated CUID is ignored
        /// instead of making Dictionary.Add throw.
        /// </summary>
        protected void AddVideoCodec(string codecCuid, string codecName)
        {
            if (_videoCodec.ContainsKey(codecCuid) == false)
                _videoCodec.Add(codecCuid, codecName);
        }

        /// <summary>
        /// Sets working limits that hold until a codec is selected. VideoBitrate is kept in
        /// thousands of the preset's bitrate units: it is loaded divided by 1000 and saved
        /// multiplied by 1000.
        /// </summary>
        public VideoUserPresetViewModel(bool isEdit, bool formatByExtension, AnalyticsCollectorBase presAnalyticsCollector, IOptions options, Common.Services.INavigator navigator)
            : base(isEdit, formatByExtension, presAnalyticsCollector, navigator)
        {
            // These sizes and the 32000 cap are replaced by the VideoCodecManager limits in
            // CreateUserPreset, and by the codec's own limits in SetCodecRestrictions.
            MaxHeightVideo = 5112;
            MaxWidthVideo  = 5112;
            MinHeightVideo = 64;
            MinWidthVideo  = 64;
            MaxBitrateVideo = 32000;

            this._isEdit           = isEdit;
            this._formatByExtension = formatByExtension;
            this._options          = options;

            // "0" passes through the setters as 0, which is exempt from the minimum clamp. With
            // both fields at 0 the getters return "", which the frame-size logic reads as "no
            // size", like Original.
            this._videoBitrate = 0;
            this.Width         = "0";
            this.Height        = "0";

            // Each dictionary maps a value to the display string shown in the matching collection.
            // The List<int> keys of _frameSize compare by reference, so sizes are found by display
            // string or by scanning key contents, never by building a new list.
            this._frameRate           = new Dictionary<FrameRateStruct, string>();
            this.FrameRateCollection  = new ObservableCollection<string>();
            this._frameSize           = new Dictionary<List<int>, string>();
            this.FrameSizeCollection  = new ObservableCollection<string>();
            this._videoCodec          = new Dictionary<string, string>();
            this.VideoCodecCollection = new ObservableCollection<string>();

            // Auto means a bitrate of 0; Custom enables the bitrate field.
            this.VideoBitrateTypeCollection = new ObservableCollection<string> { Auto, Custom };
        }

        /// <summary>
        /// Setting this index drives all codec-dependent lists; -1 is stored but skips the rebuild
        /// and the notification.
        /// </summary>
        public int VideoCodecIndex
        {
            get { return _videoCodecIndex; }
            set
            {
                _videoCodecIndex = value;
                if (value != -1)
                {
                    // Frame rates are rebuilt first, then the 3GP frame sizes, which read the
                    // codec back through VideoCodecIndex and need the value stored above, then the
                    // size and bitrate limits.
                    SetFrameRateCollection(value);
                    SetFrameSizeCollection();
                    SetCodecRestrictions(value);
                    OnPropertyChanged(VideoCodecIndexString);
                }
            }
        }

        /// <summary>
        /// The getter returns "" only when both fields are 0. Otherwise it clamps the stored _width
        /// into the current limits as a side effect, leaving 0 alone. Example: with MaxWidthVideo
        /// 5112, a stored 6000 becomes 5112 and "5112" is returned; with _width 0 and _height 480
        /// it returns "0".
        /// </summary>
        public string Width
        {
            get
            {
                if (_width == 0 && _height == 0)
                {
                    return "";
                }

                if (_width > MaxWidthVideo)
                    _width = MaxWidthVideo;

                if (_width < MinWidthVideo && _width != 0)
                    _width = MinWidthVideo;

                return _width.ToString();
            }
            // Empty or non-numeric text makes Convert throw and stores 0. Only the minimum is
            // applied here (example: "32" with a minimum of 64 stores 64); the maximum waits for
            // the next read. No change notification is raised, so callers send WidthString
            // themselves.
            set
            {
                try
                {
                    _width = Convert.ToInt32(value);
                    if (_width < MinWidthVideo && _width != 0)
                        _width = MinWidthVideo;
                }
                catch
                {
                    _width = 0;
                }
            }
        }

        /// <summary>
        /// Mirrors Width: it returns "" when both fields are 0 and clamps the stored _height to the
        /// current limits on read.
        /// </summary>
        public string Height
        {
            get
            {
                if (_width == 0 && _height == 0)
                {
                    return "";
                }

                if (_height > MaxHeightVideo)
                    _height = MaxHeightVideo;

                if (_height < MinHeightVideo && _height != 0)
                    _height = MinHeightVideo;

                return _height.ToString();
            }
            // As with Width, unparsable text stores 0, only the minimum is applied on write, and
            // no notification is raised.
            set
            {
                try
                {
                    _height = Convert.ToInt32(value);
                    if (_height < MinHeightVideo && _height != 0)
                        _height = MinHeightVideo;
                }
                catch
                {
                    _height = 0;
                }
            }
        }
        
        /// <summary>
        /// Only an upper cap is kept, on write and again on read, so a lower MaxBitrateVideo from
        /// SetCodecRestrictions trims a stored value the next time it is read. Negative values pass
        /// unchanged.
        /// </summary>
        public int VideoBitrate
        {
            get
            {
                if (_videoBitrate > MaxBitrateVideo)
                    _videoBitrate = MaxBitrateVideo;

                return _videoBitrate;
            }
            set
            {
                _videoBitrate = value > MaxBitrateVideo ? MaxBitrateVideo : value;
            }
        }

        public int FrameSizeIndex
        {
            get
            {
                return _frameSizeIndex;
            }
            set
            {
                FrameSizeIndexSetter(value);
            }
        }

        /// <summary>
        /// Stores the index and notifies, then, unless it is -1, updates stretch enablement, the
        /// width and height fields and whether they can be edited, all from the display string at
        /// that index.
        /// </summary>
        private void FrameSizeIndexSetter(int value)
        {
            _frameSizeIndex = value;
            OnPropertyChanged(FrameSizeIndexString);
            if (value == -1) return;
            // Stretch can be chosen only for a fixed size or Custom. Original and the "up to"
            // entry reset it to EnvelopStretch.
            StretchVideoEnabled = FrameSizeCollection[value] != Original &&
                                  FrameSizeCollection[value] != CustomPresetSizeUpTo;
            if (StretchVideoEnabled == false)
            {
                CurrentStretchVideo = Stretch.EnvelopStretch;
                OnPropertyChanged(StretchVideoButtonContentString);
            }
            OnPropertyChanged(StretchVideoEnabledString);

            if (FrameSizeCollection[value] == Original)
            {
                // Assigning "" makes Convert throw in both setters, so both fields become 0 and
                // the getters then report "".
                Height           = "";
                Width            = "";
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
                    if (FrameSizeCollection[value] == Custom ||
                        FrameSizeCollection[value] == CustomPresetSizeUpTo)
                    {
                        // For Custom or the "up to" entry with no size yet, the fields are seeded
                        // from the entry at index 1, the first after Original. In the lists built
                        // here that entry is 1920 x 1080.
                        if (Width == "" && Height == "")
                        {
                            // Looks up the display string case-insensitively and yields its key
                            // list, or null if no entry matches.
                            var ValueRes = _frameSize.Where(k => string.Compare(k.Value, FrameSizeCollection[1],
                                                StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                                .FirstOrDefault();
                            if (ValueRes != null)
                            {
                                Width = ValueRes[0].ToString();
                                Height = ValueRes[1].ToString();

                                OnPropertyChanged(WidthString);
                                OnPropertyChanged(HeightString);
                            }
                        }
                    }
                    else
                    {
                        // A fixed size copies its numbers into the fields; for example, "1280 x
                        // 720" sets Width "1280" and Height "720".
                        var ValueRes = _frameSize.Where(k => string.Compare(k.Value, FrameSizeCollection[value],
                                            StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                            .FirstOrDefault();
                        if (ValueRes != null)
                        {
                            Width = ValueRes[0].ToString();
                            Height = ValueRes[1].ToString();
                            OnPropertyChanged(WidthString);
                            OnPropertyChanged(HeightString);
                        }
                    }
                    OnPropertyChanged(SizeVideoEnabledString);
                }
            }
            // если выбран H.263 высота и ширина не доступны:
            if (_groupName == "3GP")
            {
                // Relies on VideoCodecIndex being valid and the CUID being present in
                // Presets.CodecProfiles, since both are indexed directly. Whatever size entry is
                // picked, an "h263" codec string turns size editing off.
                var keyVideoCodec =_videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex],
                        StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                    .FirstOrDefault();
                var encoderCodecProfile =
                    Presets.CodecProfiles[keyVideoCodec].VideoCodecPreset(_options.UseCUDA).CodecSTR;

                if (encoderCodecProfile == "h263")
                {
                    SizeVideoEnabled = false;
                    OnPropertyChanged(SizeVideoEnabledString);
                }
            }
        }

        /// <summary>
        /// The setter runs the type logic, then notifies whether the bitrate field is enabled.
        /// </summary>
        public int VideoBitrateTypeIndex
        {
            get
            {
                return _bitrateTypeIndex;
            }
            set
            {
                VideoBitrateTypeIndexSetter(value);
                OnPropertyChanged(VideoBitrateEnabledString);
            }
        }
        
        /// <summary>
        /// Auto forces the bitrate to 0 and disables the field. Custom enables the field and, when
        /// the bitrate is still 0, estimates a starting value from the frame size and frame rate.
        /// </summary>
        private void VideoBitrateTypeIndexSetter(int value)
        {
            _bitrateTypeIndex = value;

            if (value == VideoBitrateTypeCollection.IndexOf(Auto))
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
                    // Uses the raw fields rather than the Width and Height strings, so no clamping
                    // takes place here.
                    int width = _width;
                    int height = _height;

                    // With Original selected, the size of the entry at index 1 is used for the
                    // estimate.
                    if (FrameSizeCollection[FrameSizeIndex] == Original)
                    {
                        var ValueRes = _frameSize.Where(k => string.Compare(k.Value, FrameSizeCollection[1],
                                            StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                            .FirstOrDefault();
                        if (ValueRes != null)
                        {
                            width = ValueRes[0];
                            height = ValueRes[1];
                        }
                    }

                    // With the Original frame rate, the entry at index 1 is used.
                    // SetFrameRateCollection fills the display list back to front, so Original
                    // comes first and index 1 is the last rate added before it.
                    var frameRate = FrameRateCollection[FrameRateIndex] == Original
                        ? _frameRate.Where(k => string.Compare(k.Value, FrameRateCollection[1],
                                                    StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                              .FirstOrDefault()
                        : _frameRate.Where(k => string.Compare(k.Value, FrameRateCollection[FrameRateIndex],
                                                    StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                              .FirstOrDefault();
                    // The estimate is truncated to an int, divided by 1000 in integer arithmetic,
                    // then rounded to the nearest 100. Example: 2,345,000 gives 2345, then 23.45,
                    // which rounds to 23, giving 2300. Math.Round rounds halves to even: 2350
                    // becomes 2400 and 2250 becomes 2200.
                    var calc = (int)OutputPropertiesCalcBase.OutputVideoBitrate(_userPreset, width, height, frameRate.Quotient, _options.UseCUDA) / 1000;
                    calc = (int)Math.Round(calc/100.0) * 100;
                    // Assigning through the property applies the MaxBitrateVideo cap.
                    VideoBitrate = calc;
                    OnPropertyChanged(VideoBitrateString);
                }
            }
        }

        /// <summary>
        /// Matches typed width and height text to a frame-size entry. Each assignment to
        /// FrameSizeIndex runs FrameSizeIndexSetter, which may rewrite Width and Height, so an
        /// interim pick such as Custom can seed the fields; the numbers to match are parsed before
        /// that happens.
        /// </summary>
        public void FindFrameSizeVideo(string widthString, string heightString, bool isWidthEditing = false)
        {
            // Stops early when the selection already fits: Original with empty fields, or the "up
            // to" entry with non-zero text, whose limit the user keeps instead of having it snap
            // to a fixed size.
            if(FrameSizeIndex != -1)
            {
                if (FrameSizeCollection[FrameSizeIndex] == Original && Width == "" && Height == "")
                    return;
                if (FrameSizeCollection[FrameSizeIndex] == CustomPresetSizeUpTo && Width != "0" && Height != "0")
                    return;
            }
            int width, height;
            try
            {
                width = Convert.ToInt32(widthString);
                height = Convert.ToInt32(heightString);
                // Custom is the default pick; an exact match below overrides it.
                if (FrameSizeCollection.Contains(Custom))
                    FrameSizeIndex = FrameSizeCollection.IndexOf(Custom);
                var frameSizeKeys = new List<List<int>>(_frameSize.Keys);
                // Keys are compared by their contents, because the List<int> keys cannot be found
                // with a new list.
                foreach (var size in frameSizeKeys)
                    if (size[0] == width && size[1] == height)
                    {
                        FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[size]);
                        break;
                    }
                // The text "0" for both sides selects Original.
                if (width == 0 && height == 0 && FrameSizeCollection.Contains(Original))
                    FrameSizeIndex = FrameSizeCollection.IndexOf(Original);
                // Only true if no entry was selected before. When Custom is absent and nothing
                // matched exactly, any earlier selection is kept.
                if (FrameSizeIndex == -1)
                {
                    // Falls back to matching only the side being edited: width while editing
                    // width, height otherwise. When nothing matches, the first entry is used.
                    if (isWidthEditing)
                        foreach (var size in frameSizeKeys)
                        {
                            if (size[0] == width)
                            {
                                FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[size]);
                                break;
                            }
                        }
                    else
                        foreach (var size in frameSizeKeys)
                        {
                            if (size[1] == height)
                            {
                                FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[size]);
                                break;
                            }
                        }
                    if (FrameSizeIndex == -1)
                        FrameSizeIndex = 0;
                }
            }
            catch
            {
                // Reached when either string fails to parse. Two empty strings select Original, or
                // the first entry when the list has no Original.
                if (widthString.Equals("") && heightString.Equals(""))
                    FrameSizeIndex = FrameSizeCollection.Contains(Original)
                        ? FrameSizeCollection.IndexOf(Original)
                        : 0;
                else
                {
                    if (FrameSizeCollection.Contains(Custom))
                        FrameSizeIndex = FrameSizeCollection.IndexOf(Custom);
                    else
                    {
                        // Without Custom, only the side being edited is parsed and matched. A
                        // failure or a miss leaves the selection as it is, apart from the final
                        // fallback to entry 0 when nothing was selected.
                        if (isWidthEditing)
                        {
                            try
                            {
                                width = Convert.ToInt32(widthString);
                                var frameSizeKeys = new List<List<int>>(_frameSize.Keys);
                                foreach (var size in frameSizeKeys)
                                    if (size[0] == width)
                                    {
                                        FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[size]);
                                        break;
                                    }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                height = Convert.ToInt32(heightString);
                                var frameSizeKeys = new List<List<int>>(_frameSize.Keys);
                                foreach (var size in frameSizeKeys)
                                    if (size[1] == height)
                                    {
                                        FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[size]);
                                        break;
                                    }
                            }
                            catch
                            {
                            }
                        }
                        if (FrameSizeIndex == -1)
                            FrameSizeIndex = 0;
                    }
                }
            }

            OnPropertyChanged(FrameSizeIndexString);
        }

        /// <summary>
        /// "0" selects Auto, any other number selects Custom, and unparsable text also selects
        /// Custom. Going through VideoBitrateTypeIndex means that Custom with a bitrate still at 0
        /// triggers the estimate.
        /// </summary>
        public void FindVideoBitrate(string bitrateString)
        {
            try
            {
                VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(Convert.ToInt32(bitrateString) == 0 ? Auto : Custom);
            }
            catch
            {
                VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(Custom);
            }

            OnPropertyChanged(VideoBitrateTypeIndexString);
        }

        /// <summary>
        /// Drops every rate whose quotient exceeds maxRate; a null list is ignored.
        /// </summary>
        private void RemoveFrameRates(List<FrameRateStruct> list, double maxRate)
        {
            list?.RemoveAll(x => x.Quotient > maxRate);
        }

        /// <summary>
        /// Rebuilds the frame-rate choices for the codec at videoCodecIndex and restores the
        /// previous choice, or the nearest one the new list offers.
        /// </summary>
        public void SetFrameRateCollection(int videoCodecIndex)
        {
            var frameRate = new FrameRateStruct();
            // The current choice is captured by display string before the lists are cleared. With
            // an empty list, the default struct, whose quotient is 0, is kept and later restored
            // as Original.
            if (FrameRateCollection.Count > 0)  
                frameRate = _frameRate.Where(k => string.Compare(k.Value, FrameRateCollection[FrameRateIndex],
                                            StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                    .FirstOrDefault();

            string videoCodecCUID = null;
            // An out-of-range index leaves the CUID null, so the manager's general rate list is
            // used.
            if (0 <= videoCodecIndex && videoCodecIndex < VideoCodecCollection.Count)
                videoCodecCUID = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[videoCodecIndex],
                                        StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                    .FirstOrDefault();
            var encoderCodecProfile = string.Empty;
            List<FrameRateStruct> frameRates = new List<FrameRateStruct>();

            if (videoCodecCUID != null)
            {
                if (Presets.CodecProfiles.Keys.Contains(videoCodecCUID))
                    encoderCodecProfile = Presets.CodecProfiles[videoCodecCUID].VideoCodecPreset(_options.UseCUDA).CodecSTR;

                if (ConverterCommon.Models.Presets.VideoCodecManager != null)
                {
                    var videoCodec =
                        ConverterCommon.Models.Presets.VideoCodecManager.VideoCodecByCodecSTR(encoderCodecProfile);
                    if (videoCodec != null)
                        frameRates = videoCodec.FrameRates;
                }
                // If the codec gives no list, or a single entry whose TimeNum, TimeDen and
                // Quotient are all 0, the manager's general list is used instead.
                if (frameRates == null || (frameRates.Count == 1 && frameRates[0].TimeNum == 0 && frameRates[0].TimeDen == 0 && frameRates[0].Quotient == 0))
                    if (ConverterCommon.Models.Presets.VideoCodecManager != null)
                        frameRates = ConverterCommon.Models.Presets.VideoCodecManager.FrameRates;
            }
            else
            {
                if (ConverterCommon.Models.Presets.VideoCodecManager != null)
                    frameRates = ConverterCommon.Models.Presets.VideoCodecManager.FrameRates;
            }

            // For the Xbox group every rate above 30 is removed.
            if (_groupName == "Xbox")
            {
                var maxRate = 30;
                RemoveFrameRates(frameRates, maxRate);
            }

            frameRates.Sort();
            _frameRate.Clear();
            FrameRateCollection.Clear();

            // Each label is TimeDen / TimeNum with up to three decimals; for example, TimeNum 1001
            // and TimeDen 30000 give 29.97002997…, shown as "29.97 fps".
            for (var i = 0; i < frameRates.Count; i++)
            {
                var rate = (double)frameRates[i].TimeDen / frameRates[i].TimeNum;
                _frameRate.Add(frameRates[i], $"{string.Format("{0:0.###}", rate)} fps");
            }
            // Original is keyed by a default-constructed struct.
            _frameRate.Add(new FrameRateStruct(), Original);

            // The display list is filled back to front, so Original, added last, is shown first.
            var data = _frameRate.Values.ToList();
            for (var i = data.Count - 1; i >= 0; i--)
                FrameRateCollection.Add(data[i]);

            if (_groupName == "Xbox")
            {
                // For Xbox, if any loaded track runs faster than 30, Original is removed, since
                // keeping the source rate would exceed the cap.
                if (Track.Tracks.Any(x => x.VideoFormat.FrameRate > 30))
                {
                    FrameRateCollection.Remove(Original);
                }
            }

            try
            {
                // A previous quotient of 0 restores Original, or entry 0 if Original was removed.
                // A previous rate the new list no longer holds is replaced by OutputFrameRate's
                // pick from it, and any failed lookup falls back to entry 0.
                if (frameRate.Quotient == 0)
                    FrameRateIndex = FrameRateCollection.Contains(Original)
                        ? FrameRateCollection.IndexOf(Original)
                        : 0;
                else
                {
                    if(_frameRate.Keys.Contains(frameRate) == false)
                        frameRate = OutputPropertiesCalcBase.OutputFrameRate(frameRates, frameRate);
                    
                    FrameRateIndex = FrameRateCollection.IndexOf(_frameRate[frameRate]);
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
        /// Copies the selected codec's size and bitrate limits, dividing the bitrate by 1000 to
        /// match VideoBitrate's units (example: 50,000,000 becomes 50000). The notifications make
        /// bound views read the getters again, which clamps the stored values to the new limits.
        /// </summary>
        protected void SetCodecRestrictions(int videoCodecIndex)
        {
            string videoCodecCUID = "";
            if (0 <= videoCodecIndex && videoCodecIndex < VideoCodecCollection.Count)
                videoCodecCUID = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[videoCodecIndex],
                                        StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                    .FirstOrDefault();
            var encoderCodecProfile = string.Empty;

            // The CUID starts as "", so an out-of-range index still takes this branch. Only a
            // valid index whose name has no match gives null and the manager's general limits.
            if (videoCodecCUID != null)
            {
                if (Presets.CodecProfiles.Keys.Contains(videoCodecCUID))
                    encoderCodecProfile = Presets.CodecProfiles[videoCodecCUID].VideoCodecPreset(_options.UseCUDA).CodecSTR;

                if (ConverterCommon.Models.Presets.VideoCodecManager != null)
                {
                    var restrictions = ConverterCommon.Models.Presets.VideoCodecManager.VideoCodecByCodecSTR(encoderCodecProfile);
                    if (restrictions != null)
                    {
                        MinHeightVideo = restrictions.MinHeight;
                        MinWidthVideo = restrictions.MinWidth;
                        MaxHeightVideo = restrictions.MaxHeight;
                        MaxWidthVideo = restrictions.MaxWidth;
                        MaxBitrateVideo = restrictions.MaxBitrate / 1000;
                    }
                }
            }
            else
            {
                if (ConverterCommon.Models.Presets.VideoCodecManager != null)
                {
                    MinHeightVideo = ConverterCommon.Models.Presets.VideoCodecManager.MinHeight;
                    MinWidthVideo = ConverterCommon.Models.Presets.VideoCodecManager.MinWidth;
                    MaxHeightVideo = ConverterCommon.Models.Presets.VideoCodecManager.MaxHeight;
                    MaxWidthVideo = ConverterCommon.Models.Presets.VideoCodecManager.MaxWidth;
                    MaxBitrateVideo = ConverterCommon.Models.Presets.VideoCodecManager.MaxBitrate / 1000;
                }
            }

            OnPropertyChanged(WidthString);
            OnPropertyChanged(HeightString);
            OnPropertyChanged(VideoBitrateString);
        }

        /// <summary>
        /// Only the 3GP group has a codec-dependent size list. The "h263" codec gets five fixed
        /// sizes with no Original or Custom entry; any other codec gets Original, eight sizes,
        /// Custom and the "up to" entry. The previous size is captured by display string before
        /// clearing and selected again through FindFrameSizeVideo.
        /// </summary>
        private void SetFrameSizeCollection()
        {
            //  Формат 3GP
            if (_groupName != "3GP")
                return;

            var videoCodecCuid = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex],
                                    StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                .FirstOrDefault();
            var encoderCodecProfile = Presets.CodecProfiles[videoCodecCuid].VideoCodecPreset(_options.UseCUDA).CodecSTR;
            var resolution = _frameSize.Where(k => string.Compare(k.Value, FrameSizeCollection[FrameSizeIndex],
                                                StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                .FirstOrDefault();
            _frameSize.Clear();
            FrameSizeCollection.Clear();

            if (_groupName == "3GP" && encoderCodecProfile == "h263")
            {
                _frameSize.Add(new List<int> { 1408, 1152 }, "1408 x 1152");
                _frameSize.Add(new List<int> { 704, 576 }, "704 x 576");
                _frameSize.Add(new List<int> { 352, 288 }, "352 x 288");
                _frameSize.Add(new List<int> { 176, 144 }, "176 x 144");
                _frameSize.Add(new List<int> { 128, 96 }, "128 x 96");

                foreach (var item in _frameSize.Values.ToList())
                    FrameSizeCollection.Add(item);
            }
            else
            {
                FrameSizeCollection.Add(Original);
                
                _frameSize.Add(new List<int> { 1920, 1080 }, "1920 x 1080");
                _frameSize.Add(new List<int> { 1280, 720 }, "1280 x 720");
                _frameSize.Add(new List<int> { 720, 576 }, "720 x 576");
                _frameSize.Add(new List<int> { 720, 480 }, "720 x 480");
                _frameSize.Add(new List<int> { 640, 480 }, "640 x 480");
                _frameSize.Add(new List<int> { 640, 360 }, "640 x 360");
                _frameSize.Add(new List<int> { 320, 240 }, "320 x 240");
                _frameSize.Add(new List<int> { 240, 180 }, "240 x 180");

                foreach (var item in _frameSize.Values.ToList())
                    FrameSizeCollection.Add(item);

                FrameSizeCollection.Add(Custom);
                FrameSizeCollection.Add(CustomPresetSizeUpTo);
            }

            // A previous fixed size is looked up again by its numbers; for Original, Custom or no
            // match, the current Width and Height text is used.
            if (resolution != null)
                FindFrameSizeVideo(resolution[0].ToString(), resolution[1].ToString());
            else
                FindFrameSizeVideo(Width, Height);
        }

        /// <summary>
        /// Works on a copy of the preset whose video bitrate value is zeroed. LoadPresetForEdit
        /// reads the bitrate from editingPreset itself, not from the copy, and the copy is the
        /// object SaveInternal fills and this method returns.
        /// </summary>
        public override Preset CreateUserPreset(Preset editingPreset, bool loadOriginalChannal = false)
        {
            this._userPreset = new Preset(editingPreset);
            if (_userPreset.Video?.Bitrate != null)
                _userPreset.Video.Bitrate.Value = 0;
            if (ConverterCommon.Models.Presets.VideoCodecManager != null)
            {
                MaxHeightVideo = ConverterCommon.Models.Presets.VideoCodecManager.MaxHeight;
                MaxWidthVideo = ConverterCommon.Models.Presets.VideoCodecManager.MaxWidth;
                MinHeightVideo = ConverterCommon.Models.Presets.VideoCodecManager.MinHeight;
                MinWidthVideo = ConverterCommon.Models.Presets.VideoCodecManager.MinWidth;
                MaxBitrateVideo = ConverterCommon.Models.Presets.VideoCodecManager.MaxBitrate;
            }
            if (_isEdit)
                this.PresetName = editingPreset.Name;
            this._loadOriginalChannals = loadOriginalChannal;
            this._hasVideo = true;
            // Loading sets VideoCodecIndex, which replaces these general limits with the codec's
            // when the manager knows that codec.
            LoadPresetForEdit(editingPreset, _isEdit);
            return this._userPreset;
        }

        /// <summary>
        /// Empty hook, called by LoadPresetForEdit with the group name before the codec list is
        /// built.
        /// </summary>
        protected virtual void SetFormatTypeCollection(string groupName)
        {

        }
        /// <summary>
        /// Adds each codec of the group marked UserPresetEnable to both the display list and the
        /// CUID map. A repeated CUID still adds its name to the display list, while the map keeps
        /// the first name.
        /// </summary>
        protected virtual void SetVideoCodecCollection(Preset preset)
        {
            var profile = GroupProfiles.GroupProfile(preset.GroupName);
            if (profile != null)
            {
                foreach (var codec in profile.CodecProfiles)
                {
                    if (codec.UserPresetEnable)
                    {
                        VideoCodecCollection.Add(codec.Name);
                        AddVideoCodec(codec.CUID, codec.Name);
                    }
                }
            }
        }
        
        /// <summary>
        /// Each call creates new key lists, which compare by reference, so a second call adds
        /// another full set instead of throwing; LoadPresetForEdit clears _frameSize first.
        /// </summary>
        private void LoadFrameSizes(string groupName)
        {
            _frameSize.Add(new List<int> { 1920, 1080 }, "1920 x 1080");
            _frameSize.Add(new List<int> { 1280, 720 }, "1280 x 720");
            _frameSize.Add(new List<int> { 720, 576 }, "720 x 576");
            _frameSize.Add(new List<int> { 720, 480 }, "720 x 480");
            _frameSize.Add(new List<int> { 640, 480 }, "640 x 480");
            _frameSize.Add(new List<int> { 640, 360 }, "640 x 360");
            _frameSize.Add(new List<int> { 320, 240 }, "320 x 240");
            _frameSize.Add(new List<int> { 240, 180 }, "240 x 180");
        }

        /// <summary>
        /// The order matters: base load, clear all lists, stretch, non-3GP sizes, format hook and
        /// codec list, then the codec index (which rebuilds rates, 3GP sizes and limits), bitrate,
        /// frame rate and frame size.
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

            CurrentStretchVideo = preset.Video?.FrameRect?.Stretch ?? Stretch.EnvelopStretch;
            OnPropertyChanged(StretchVideoButtonContentString);
            // 3GP sizes are left empty here and are built by SetFrameSizeCollection once
            // VideoCodecIndex is set.
            if(preset.GroupName != "3GP")
            {
                FrameSizeCollection.Add(Original);
                LoadFrameSizes(preset.GroupName);
                var data = _frameSize.Values.ToList();

                for (var i = 0; i < data.Count; i++)
                    FrameSizeCollection.Add(data[i]);

                FrameSizeCollection.Add(CustomPresetSizeUpTo);
                FrameSizeCollection.Add(Custom);
            }
            SetFormatTypeCollection(preset.GroupName);
            if (!string.IsNullOrWhiteSpace(preset.GroupName))
                SetVideoCodecCollection(preset);

            if (preset.Video != null)
            {
                _hasVideo = true;
                if (!string.IsNullOrWhiteSpace(preset.Video.CodecProfile))
                {
                    try
                    {
                        // An unknown or missing CUID selects the first codec.
                        VideoCodecIndex = _videoCodec.ContainsKey(preset.Video.CodecProfile) && VideoCodecCollection.Contains(_videoCodec[preset.Video.CodecProfile])
                            ? VideoCodecCollection.IndexOf(_videoCodec[preset.Video.CodecProfile])
                            : 0;
                    }
                    catch
                    {
                        VideoCodecIndex = 0;
                    }
                }
                else
                    VideoCodecIndex = 0;

                // The stored bitrate is divided by 1000; for example, 2,500,000 gives 2500. A null
                // Bitrate leaves VideoBitrate as it was. The type index then becomes Auto for 0,
                // or Custom for a value, which is non-zero and so is not replaced by the estimate.
                if (preset.Video.Bitrate != null)
                    if (preset.Video.Bitrate.Value > 0)
                        VideoBitrate = preset.Video.Bitrate.Value / 1000;
                    else
                        VideoBitrate = 0;
                VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(VideoBitrate == 0 ? Auto : Custom);

                try
                {
                    // The stored rate is looked up as a key; one that is not offered selects entry
                    // 0, which is Original unless the Xbox rule removed it.
                    FrameRateIndex = _frameRate.ContainsKey(preset.Video.FrameRate.Value) && FrameRateCollection.Contains(_frameRate[preset.Video.FrameRate.Value])
                        ? FrameRateCollection.IndexOf(_frameRate[preset.Video.FrameRate.Value])
                        : 0;
                }
                catch
                {
                    FrameRateIndex = 0;
                }

                // Only positive values are copied, so a 0 side keeps whatever the field already
                // held.
                if (preset.Video.FrameRect != null)
                {
                    if (preset.Video.FrameRect.Width.Value > 0)
                        Width = preset.Video.FrameRect.Width.Value.ToString();
                    if (preset.Video.FrameRect.Height.Value > 0)
                        Height = preset.Video.FrameRect.Height.Value.ToString();
                    if (!string.IsNullOrWhiteSpace(Width) && !string.IsNullOrWhiteSpace(Height))
                        FindFrameSizeVideo(Width, Height);
                    // Positive maxima mark an "up to" size. The entry is selected first, which may
                    // seed 1920 x 1080, and the fields are then overwritten. Example: Width.Max
                    // 1280 and Height.Max 720 select the "up to" entry with 1280 and 720.
                    if (preset.Video.FrameRect.Height.Max > 0 && preset.Video.FrameRect.Width.Max > 0)
                    {
                        FrameSizeIndex = FrameSizeCollection.IndexOf(CustomPresetSizeUpTo);
                        Width = preset.Video.FrameRect.Width.Max.ToString();
                        Height = preset.Video.FrameRect.Height.Max.ToString();
                        OnPropertyChanged(WidthString);
                        OnPropertyChanged(HeightString);
                    }
                }

                // Width and Height read "" only when both fields are 0. In that case a selection
                // at entry 0 becomes Original, or Custom when either field is non-zero.
                if (Width == "" || Height == "")
                {
                    try
                    {
                        var frameSizeKeys = new List<List<int>>(_frameSize.Keys);
                        foreach (var size in frameSizeKeys)
                            if (size[0].ToString() == Width)
                                if (size[1].ToString() == Height)
                                {
                                    if (!FrameSizeCollection.Contains(_frameSize[size]))
                                        break;
                                    FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[size]);
                                    break;
                                }
                        if (FrameSizeIndex == 0)
                        {
                            if (_height == 0 && _width == 0)
                                FrameSizeIndex = FrameSizeCollection.IndexOf(Original);
                            else
                                FrameSizeIndex = FrameSizeCollection.IndexOf(Custom);
                        }
                    }
                    catch
                    {
                        if (_height == 0 && _width == 0)
                            FrameSizeIndex = FrameSizeCollection.IndexOf(Original);
                        else
                            FrameSizeIndex = FrameSizeCollection.IndexOf(Custom);
                    }
                }
                
            }
            else
            {
                // Without a video section, SaveInternal sets the saved preset's Video to null.
                _hasVideo = false;
            }
        }

        /// <summary>
        /// Writes the selections into the copy made by CreateUserPreset. The codec is stored by the
        /// CUID matching the displayed name, and the bitrate is multiplied by 1000 with its Min and
        /// Max cleared; for example, 2300 becomes 2,300,000.
        /// </summary>
        protected override void SaveInternal()
        {
            base.SaveInternal();
            if (_hasVideo)
            {
                var profileCuid = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex],
                                    StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                    .FirstOrDefault();
                this._userPreset.Video.CodecProfile = profileCuid;
                this._userPreset.Video.Bitrate.Value = VideoBitrate * 1000;
                this._userPreset.Video.Bitrate.Max = 0;
                this._userPreset.Video.Bitrate.Min = 0;

                // The Original frame rate is saved by zeroing TimeNum and TimeDen.
                if (FrameRateCollection[FrameRateIndex] != Original)
                {
                    var frameRate = _frameRate.Where(k => string.Compare(k.Value, FrameRateCollection[FrameRateIndex],
                                            StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key)
                        .FirstOrDefault();
                    this._userPreset.Video.FrameRate.Value = frameRate;
                }
                else
                {
                    this._userPreset.Video.FrameRate.Value.TimeNum = 0;
                    this._userPreset.Video.FrameRate.Value.TimeDen = 0;
                }
                
                this._userPreset.Video.FrameRate.Max = 0;
                this._userPreset.Video.FrameRate.Min = 0;

                // The "up to" entry stores the size as maxima with a Value of 0, which is the form
                // LoadPresetForEdit recognises. Any other entry stores values with maxima of 0, so
                // Original saves 0 by 0. The raw fields are used, not the clamped getters.
                if (FrameSizeCollection[FrameSizeIndex] == CustomPresetSizeUpTo)
                {
                    this._userPreset.Video.FrameRect.Width.Value = 0;
                    this._userPreset.Video.FrameRect.Height.Value = 0;
                    this._userPreset.Video.FrameRect.Width.Max = _width;
                    this._userPreset.Video.FrameRect.Height.Max = _height;
                }
                else
                {
                    this._userPreset.Video.FrameRect.Width.Max = 0;
                    this._userPreset.Video.FrameRect.Height.Max = 0;
                    this._userPreset.Video.FrameRect.Width.Value = _width;
                    this._userPreset.Video.FrameRect.Height.Value = _height;
                }


                // The chosen stretch is saved only while stretch can be chosen; otherwise
                // EnvelopStretch is saved.
                this._userPreset.Video.FrameRect.Stretch = !StretchVideoEnabled ? Stretch.EnvelopStretch : CurrentStretchVideo;
            }
            else
                this._userPreset.Video = null;

        }

        /// <summary>
        /// Closes one open drop-down per call, the icon drop-down taking precedence over the
        /// stretch one.
        /// </summary>
        protected override void CancelInternal()
        {
            if (DropOutIconVisible)
                SetDropOutIconVisible(false);
            else
                if (DropOutStretchVisible)
                    SetDropOutStretchVisible(false);
        }

        #endregion

        /// <summary>
        /// Notifies the button text so its label follows the stretch mode.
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
        /// Gives the label text from MiroVia for each stretch mode; any other value gives an empty
        /// string.
        /// </summary>
        public string StretchVideoButtonContent
        {
            get
            {
                switch (CurrentStretchVideo)
                {
                    case Stretch.CropFill:
                        return MiroVia.ProfileEditBBZoom;
                    case Stretch.Fill:
                        return MiroVia.ProfileEditBBStretch;
                    case Stretch.UniformFill:
                        return MiroVia.ProfileEditBBAuto;
                    case Stretch.EnvelopStretch:
                        return MiroVia.ProfileEditBBOriginal;
                }
                return string.Empty;
            }
        }

        public ICommand DropOutStretchOpenCommand
        {
            // The command is created on first read and reused after that.
            get { return _dropOutStretchOpenCommand ?? (_dropOutStretchOpenCommand = new DelegateCommand(OpenDropOutStretch)); }
        }

        private void OpenDropOutStretch()
        {
            // Toggles the stretch drop-down between shown and hidden.
            SetDropOutStretchVisible(!DropOutStretchVisible);
        }

        public void SetDropOutStretchVisible(bool isVisible)
        {
            DropOutStretchVisible = isVisible;
            OnPropertyChanged(DropOutStretchVisibleString);
        }
    }
}
