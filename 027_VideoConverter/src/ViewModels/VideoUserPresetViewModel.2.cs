/*
 * Backs a modal WPF dialog that edits a video user preset. It fills codec, frame-rate, frame-size
 * and bitrate choices from a source preset, keeps those choices consistent as the user changes
 * them, and writes them back into a new preset. CreateUserPreset builds the copy, creates and
 * wires the view, calls LoadPresetForEdit and shows the dialog; SaveInternal or Cancel then sets
 * DialogResult, which decides whether the copy or null comes back. Choosing a codec through
 * VideoCodecIndex rebuilds the frame-rate list, rebuilds the frame-size list for the 3GP group,
 * and reloads the width, height and bitrate limits. Display labels double as keys: selected labels
 * are turned back into CUIDs, frame-rate structs or size pairs by searching the _videoCodec,
 * _frameRate and _frameSize dictionaries by value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ConverterCommon.Models;
using ConverterCommon.Models.Presets;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using Common.CodecProfiles;
using Common;
using Common.Presets;
using Dravoto.CustomControls;
using GAnalytics;
using VideoConverter.Views;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Property setters here call one another, so setting one index can cascade into several list
    /// rebuilds and property-change notices.
    /// </summary>
    public class VideoUserPresetViewModel : UserPresetViewModel
    {

        /// <summary>
        /// Audio codec choices are shown for every video preset, whatever its group.
        /// </summary>
        public override bool AudioCodecVisibility
        {
            get { return true; }
        }

        /// <summary>
        /// Empties only the CUID-to-name table; VideoCodecCollection, which holds the displayed
        /// names, is left as it is.
        /// </summary>
        protected void ClearVideoCodecs()
        {
            _videoCodec.Clear();
        }

        /// <summary>
        /// Records a CUID-to-name pair; a CUID already present keeps its first name, so a repeated
        /// CUID does not throw.
        /// </summary>
        protected void AddVideoCodec(string codecCuid, string codecName)
        {
            if (!_videoCodec.ContainsKey(codecCuid))
            {
                _videoCodec.Add(codecCuid, codecName);
            }
        }

        /// <summary>
        /// Starts with fixed size and bitrate limits that CreateUserPreset and SetCodecRestrictions
        /// later replace with codec-manager values. Width and Height are set to "0", which the
        /// setters parse to zero, so both read back as blank. The bitrate-type list holds exactly
        /// Auto then Custom, and VideoBitrateTypeIndex compares against their positions.
        /// </summary>
        public VideoUserPresetViewModel(bool edit, bool formatByExtension, AnalyticsCollectorBase presAnalyticsCollector, IOptions options)
            : base(edit, formatByExtension, presAnalyticsCollector)
        {
            _maxHeightVideo = 5112;
            _maxWidthVideo = 5112;
            _minHeightVideo = 64;
            _minWidthVideo = 64;
            _maxBitrateVideo = 32000;

            _edit = edit;
            _formatByExtension = formatByExtension;
            _options = options;

            _videoBitrate = 0;
            Width = "0";
            Height = "0";

            _frameRate = new Dictionary<FrameRateStruct, string>();
            FrameRateCollection = new ObservableCollection<string>();

            _frameSize = new Dictionary<List<int>, string>();
            FrameSizeCollection = new ObservableCollection<string>();

            _videoCodec = new Dictionary<string, string>();
            VideoCodecCollection = new ObservableCollection<string>();

            VideoBitrateTypeCollection = new ObservableCollection<string>
            {
                QuavaLia.Auto,
                QuavaLia.Custom
            };
        }

        /// <summary>
        /// The field is stored before the rebuilds because SetFrameSizeCollection reads
        /// VideoCodecIndex back. Frame rates are rebuilt first, then 3GP frame sizes, then limits,
        /// whose notices make Width, Height and VideoBitrate re-clamp.
        /// </summary>
        public int VideoCodecIndex
        {
            get { return _videoCodecIndex; }
            set
            {
                _videoCodecIndex = value;
                // An index of -1 stores the value and triggers nothing else, since the 3GP
                // frame-size rebuild indexes VideoCodecCollection with it.
                if (value != -1)
                {
                    SetFrameRateCollection(value);
                    SetFrameSizeCollection();
                    SetCodecRestrictions(value);
                    OnPropertyChanged(VideoCodecIndexString);
                }
            }
        }

        /// <summary>
        /// Reads blank only when both width and height are zero, so a single zero dimension reads
        /// as "0". On read, the stored width is clamped into the current range and written back, so
        /// a later save uses the clamped number; zero is exempt from the minimum. With limits 64 to
        /// 1920, a width of 30 reads 64 and 2500 reads 1920.
        /// </summary>
        public string Width
        {
            get
            {
                if (_width == 0 && _height == 0)
                {
                    return "";
                }
                if (_width > _maxWidthVideo)
                {
                    _width = _maxWidthVideo;
                }
                if (_width < _minWidthVideo && _width != 0)
                {
                    _width = _minWidthVideo;
                }
                return _width.ToString();
            }
            set
            {
                // Parsing only raises non-zero values to the minimum; the maximum is applied by
                // the getter. Text that Convert.ToInt32 rejects, including "", stores 0, which is
                // how the Original choice clears the size.
                try
                {
                    _width = Convert.ToInt32(value);
                    if (_width < _minWidthVideo && _width != 0)
                    {
                        _width = _minWidthVideo;
                    }
                }
                catch
                {
                    _width = 0;
                }
            }
        }

        /// <summary>
        /// Mirrors Width: reads blank only when both fields are zero, and on read clamps into the
        /// height limits and writes the clamped value back.
        /// </summary>
        public string Height
        {
            get
            {
                if (_width == 0 && _height == 0)
                {
                    return "";
                }
                if (_height > _maxHeightVideo)
                {
                    _height = _maxHeightVideo;
                }
                if (_height < _minHeightVideo && _height != 0)
                {
                    _height = _minHeightVideo;
                }
                return _height.ToString();
            }
            set
            {
                // Same parsing rule as Width: non-zero values below the minimum are raised, and
                // unparsable text becomes 0.
                try
                {
                    _height = Convert.ToInt32(value);
                    if (_height < _minHeightVideo && _height != 0)
                    {
                        _height = _minHeightVideo;
                    }
                }
                catch
                {
                    _height = 0;
                }
            }
        }

        /// <summary>
        /// Holds the preset's bitrate divided by 1000. Both read and write cap it at
        /// _maxBitrateVideo, so after a lower limit arrives the next read shrinks the stored value.
        /// Zero stands for Auto.
        /// </summary>
        public int VideoBitrate
        {
            get
            {
                if (_videoBitrate > _maxBitrateVideo)
                {
                    _videoBitrate = _maxBitrateVideo;
                }
                return _videoBitrate;
            }
            set { _videoBitrate = value > _maxBitrateVideo ? _maxBitrateVideo : value; }
        }


        /// <summary>
        /// Selecting a size entry drives stretch availability and the width and height fields.
        /// Stretch is off for Original and the up-to entry, and is forced back to None. Original
        /// blanks both sizes and locks editing. A listed size copies its pair. Custom and the up-to
        /// entry keep typed sizes unless both are blank.
        /// </summary>
        public int FrameSizeIndex
        {
            get { return _frameSizeIndex; }
            set
            {
                _frameSizeIndex = value;
                OnPropertyChanged(FrameSizeIndexString);
                // Stop here for -1, since every step below indexes FrameSizeCollection with value.
                if (value == -1) return;

                StretchVideoEnabled = FrameSizeCollection[value] != QuavaLia.Original && FrameSizeCollection[value] != QuavaLia.CustomPresetSizeUpTo;
                if (!StretchVideoEnabled)
                {
                    CurrentStretchVideo = Stretch.None;
                    OnPropertyChanged(StretchVideoButtonContentString);
                }
                OnPropertyChanged(StretchVideoEnabledString);

                if (FrameSizeCollection[value] == QuavaLia.Original)
                {
                    // Assigning "" makes each setter store 0, so both fields read blank
                    // afterwards.
                    Height = "";
                    Width = "";
                    SizeVideoEnabled = false;
                    OnPropertyChanged(WidthString);
                    OnPropertyChanged(HeightString);
                    OnPropertyChanged(SizeVideoEnabledString);
                }
                else if (FrameSizeCollection != null)
                {
                    SizeVideoEnabled = true;

                    // With nothing typed, Custom or the up-to entry starts from the entry at index
                    // 1, the first listed size after Original in the non-3GP lists; for example,
                    // "1920 x 1080" fills 1920 and 1080.
                    if (FrameSizeCollection[value] == QuavaLia.Custom || FrameSizeCollection[value] == QuavaLia.CustomPresetSizeUpTo)
                    {
                        if (Width == "" && Height == "")
                        {
                            // Keys are List<int> instances, which compare by reference, so the
                            // pair is found by matching its label while ignoring case, not by key
                            // lookup.
                            var info = (from k in _frameSize where string.Compare(k.Value, FrameSizeCollection[1], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
                            if (info != null)
                            {
                                Width = info[0].ToString();
                                Height = info[1].ToString();
                                OnPropertyChanged(WidthString);
                                OnPropertyChanged(HeightString);
                            }
                        }
                    }
                    else
                    {
                        // A listed size such as "720 x 576" is looked up by label and copied into
                        // Width and Height, where the setters' minimum rule still applies.
                        var info = (from k in _frameSize where string.Compare(k.Value, FrameSizeCollection[value], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
                        if (info != null)
                        {
                            Width = info[0].ToString();
                            Height = info[1].ToString();
                            OnPropertyChanged(WidthString);
                            OnPropertyChanged(HeightString);
                        }
                    }
                    OnPropertyChanged(SizeVideoEnabledString);
                }

                //если тип контейнера - 3gp, то
                //если видео кодек h.263 делаем невозможным (если вышла из этого состояния вернуть)
                if (_groupName == "3GP")
                {
                    // This runs last so it overrides the SizeVideoEnabled = true set above. The
                    // codec string comes from mapping the selected codec name back to its CUID and
                    // asking CodecProfiles for it.
                    string methodGUID = (from k in _videoCodec where string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
                    if (CodecProfiles[methodGUID].VideoCodecPreset(_options.UseCUDA).CodecSTR == "h263")
                    {
                        SizeVideoEnabled = false;
                        OnPropertyChanged(SizeVideoEnabledString);
                    }
                }
            }
        }

        /// <summary>
        /// Auto zeroes the bitrate and locks the field. Custom unlocks it and, only when no bitrate
        /// is set yet, fills in an estimate from the chosen size and frame rate.
        /// </summary>
        public int VideoBitrateTypeIndex
        {
            get { return _bitrateTypeIndex; }
            set
            {
                _bitrateTypeIndex = value;
                if (value == VideoBitrateTypeCollection.IndexOf(QuavaLia.Auto))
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
                        // When Original is selected, _width and _height are zero, so the estimate
                        // borrows the first listed size at index 1. An Original frame rate
                        // likewise borrows the entry at index 1, the first concrete rate after
                        // Original.
                        var width = _width;
                        var height = _height;

                        if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.Original)
                        {
                            var info = (from k in _frameSize where string.Compare(k.Value, FrameSizeCollection[1], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
                            if (info != null)
                            {
                                width = info[0];
                                height = info[1];
                            }
                        }

                        //найти frame rate
                        FrameRateStruct frameRate = FrameRateCollection[FrameRateIndex] == QuavaLia.Original
                            ? (from k in _frameRate where string.Compare(k.Value, FrameRateCollection[1], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault()
                            : (from k in _frameRate where string.Compare(k.Value, FrameRateCollection[FrameRateIndex], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();

                        // The estimate is divided by 1000 to match VideoBitrate's scale, then
                        // rounded to the nearest 100. For 2,345,678, integer division gives 2345,
                        // and 23.45 rounds to 23, giving 2300. Math.Round's default rounds halves
                        // to even, so 2250 becomes 2200 and 2350 becomes 2400. The VideoBitrate
                        // setter then caps the result.
                        int bitrate = OutputPropertiesCalcBase.OutputVideoBitrate(_userPreset, width, height, frameRate.Quotient, _options.UseCUDA)/1000;
                        bitrate = (int)Math.Round(bitrate / 100.0) * 100;

                        VideoBitrate = bitrate;
                        OnPropertyChanged(VideoBitrateString);
                    }
                }
                OnPropertyChanged(VideoBitrateEnabledString);
            }
        }


        /// <summary>
        /// Maps typed width and height text onto a frame-size entry by setting FrameSizeIndex,
        /// whose setter then rewrites Width and Height for listed sizes. The order is: Custom if
        /// offered, then an exact pair match overriding it, then Original for 0 x 0. Only if the
        /// index is still -1 does it try a match on the edited dimension alone, and after that
        /// entry 0. isWidthEditing picks which dimension that partial match uses.
        /// </summary>
        public void FindFrameSizeVideo(string widthString, string heightString, bool isWidthEditing = false)
        {
            if (FrameSizeIndex != -1)
            {
                // Leaves an Original selection alone while nothing is typed, and an up-to
                // selection alone once both sizes read other than "0", so those choices are not
                // replaced by Custom.
                if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.Original && Width == "" && Height == "")
                {
                    return;
                }
                if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.CustomPresetSizeUpTo && Width != "0" && Height != "0")
                {
                    return;
                }
            }

            int w;
            int h;
            try
            {
                // Convert.ToInt32 throws on blank or non-numeric text, which sends control to the
                // catch block below.
                w = Convert.ToInt32(widthString);
                h = Convert.ToInt32(heightString);

                //встановити кастом
                if (FrameSizeCollection.Contains(QuavaLia.Custom))
                {
                    FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Custom);
                }

                //пошук вказаного розміру
                List<List<int>> fr = new List<List<int>>(_frameSize.Keys);
                // Example: 1280 and 720 first select Custom, then this loop finds the 1280 x 720
                // pair and selects its label instead.
                foreach (List<int> info in fr)
                {
                    if (info[0] == w && info[1] == h)
                    {
                        FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[info]);
                        break;
                    }
                }

                // A size of 0 x 0 means no size, so Original is selected after the loop,
                // overriding Custom.
                if (w == 0 && h == 0 && FrameSizeCollection.Contains(QuavaLia.Original))
                {
                    FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Original);
                }

                //якщо все ще не вказано розмірність, пошук по ширині або висоті
                if (FrameSizeIndex == -1)
                {
                    // The index can still be -1 here only if the list has no Custom entry, as in
                    // the 3GP H.263 list, and nothing matched exactly; for example, width 352 with
                    // isWidthEditing then selects "352 x 288".
                    if (isWidthEditing)
                    {
                        foreach (var info in fr)
                        {
                            if (info[0] == w)
                            {
                                FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[info]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var info in fr)
                        {
                            if (info[1] == h)
                            {
                                FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[info]);
                                break;
                            }
                        }
                    }
                    //якщо все ще не вказано, то 0(вихідна за замовчуванням)
                    if (FrameSizeIndex == -1)
                    {
                        // Index 0 is Original in the lists that offer it.
                        FrameSizeIndex = 0;
                    }
                }
            }
            catch
            {
                //(вихідна за замовчуванням)
                if (widthString.Equals("") && heightString.Equals(""))
                {
                    // Both blank means no size, so Original is chosen, or the first entry where no
                    // Original is offered.
                    FrameSizeIndex = FrameSizeCollection.Contains(QuavaLia.Original) ? FrameSizeCollection.IndexOf(QuavaLia.Original) : 0;
                }
                else if (FrameSizeCollection.Contains(QuavaLia.Custom))
                {
                    //встановити кастом
                    FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.Custom);
                }
                else
                {
                    // Without Custom, only the dimension being edited is parsed again. If it too
                    // is not a number, the inner catch leaves the index unchanged before the
                    // fallback to 0 below.
                    if (isWidthEditing)
                    {
                        try
                        {
                            w = Convert.ToInt32(widthString);
                            //пошук по ширині
                            List<List<int>> fr = new List<List<int>>(_frameSize.Keys);
                            foreach (List<int> info in fr)
                            {
                                if (info[0] == w)
                                {
                                    FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[info]);
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            //нічого
                        }
                    }
                    else
                    {
                        try
                        {
                            h = Convert.ToInt32(heightString);
                            //пошук по висоті
                            List<List<int>> fr = new List<List<int>>(_frameSize.Keys);
                            foreach (List<int> info in fr)
                            {
                                if (info[1] == h)
                                {
                                    FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[info]);
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            //нічого
                        }
                    }
                    //якщо все ще не вказано, то 0(вихідна за замовчуванням)
                    if (FrameSizeIndex == -1)
                    {
                        FrameSizeIndex = 0;
                    }
                }
            }
            // Raised again after all branches, since some paths leave the index unchanged and
            // never reach the setter's own notice.
            OnPropertyChanged(FrameSizeIndexString);
        }

        /// <summary>
        /// Chooses the bitrate type from text: "0" picks Auto, any other number picks Custom, and
        /// text that does not parse also picks Custom. Selecting Custom runs the estimate in
        /// VideoBitrateTypeIndex when the stored bitrate is zero.
        /// </summary>
        public void FindVideoBitrate(string bitrateString)
        {
            try
            {
                VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(Convert.ToInt32(bitrateString) == 0 ? QuavaLia.Auto : QuavaLia.Custom);
            }
            catch
            {
                VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(QuavaLia.Custom);
            }
            OnPropertyChanged(VideoBitrateTypeIndexString);
        }

        /// <summary>
        /// Removes in place every rate whose Quotient exceeds maxRate; a null list is ignored.
        /// </summary>
        private void RemoveFrameRates(List<FrameRateStruct> list, double maxRate)
        {
            list?.RemoveAll(x => x.Quotient > maxRate);
        }

        /// <summary>
        /// Rebuilds the frame-rate table and list for a codec, then re-selects the previous rate
        /// where possible. It falls back to the codec manager's full list when the codec has no
        /// rates, has only one all-zero entry, or no codec is matched. The Xbox group is capped at
        /// 30 and may lose Original. Labels are built here, and the rest of the class maps labels
        /// back to FrameRateStruct keys.
        /// </summary>
        public void SetFrameRateCollection(int videoCodecIndex)
        {
            FrameRateStruct key = new FrameRateStruct();

            // The current choice is captured by label before the table is cleared; with an empty
            // list, the default struct stands for Original.
            if (FrameRateCollection.Count > 0)
            {
                key = (from k in _frameRate where string.Compare(k.Value, FrameRateCollection[FrameRateIndex], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
            }

            string codeProfilesGUID = null;
            // An index outside the codec list leaves the GUID null, so the full-list branch is
            // taken.
            if (videoCodecIndex >= 0 && videoCodecIndex < VideoCodecCollection.Count)
            {
                codeProfilesGUID = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[videoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key).FirstOrDefault();
            }

            string codecStr = string.Empty;
            List<FrameRateStruct> frameRates = new List<FrameRateStruct>();
            if (codeProfilesGUID != null)
            {
                if (CodecProfiles.Keys.Contains(codeProfilesGUID))
                {
                    //CUID -> CodecProfile GUID -> VideoCodec -> VideoPreset -> VideoCodecSTR
                    //CUID -> VideoCodecPreset -> CODEC_STR
                    codecStr = CodecProfiles[codeProfilesGUID].VideoCodecPreset(_options.UseCUDA).CodecSTR;
                }
                if (VideoCodecManager != null)
                {
                    var codec = VideoCodecManager.VideoCodecByCodecSTR(codecStr);
                    if (codec != null)
                    {
                        frameRates = codec.FrameRates;
                    }
                }
                //Если количество FrameRate равно 1 и вышеописанные 2 условия верны, то пользователю выводим весь список FrameRate
                if (frameRates == null || (frameRates.Count == 1 && frameRates[0].TimeNum == 0 && frameRates[0].TimeDen == 0 && frameRates[0].Quotient == 0))
                {
                    if (VideoCodecManager != null)
                    {
                        frameRates = VideoCodecManager.FrameRates;
                    }
                }
            }
            else
            {
                if (VideoCodecManager != null)
                {
                    frameRates = VideoCodecManager.FrameRates;
                }
            }

            // The Xbox group keeps only rates whose Quotient is 30 or less.
            if (_groupName == "Xbox")
            {
                double limitedIrameRate = 30;
                RemoveFrameRates(frameRates, limitedIrameRate);
            }

            frameRates.Sort();
            _frameRate.Clear();
            FrameRateCollection.Clear();
            for (var i = 0; i < frameRates.Count; i++)
            {
                // Each label is TimeDen divided by TimeNum with up to three decimals: TimeNum 1001
                // and TimeDen 30000 give "29.97 fps", and TimeNum 1 and TimeDen 25 give "25 fps".
                double rate = (double)frameRates[i].TimeDen / (double)frameRates[i].TimeNum;
                _frameRate.Add(frameRates[i], string.Format("{0:0.###}", rate) + " fps");
            }
            // The default struct, with all fields zero, is the key for Original; SaveInternal
            // writes zero TimeNum and TimeDen for the same choice.
            _frameRate.Add(new FrameRateStruct(), QuavaLia.Original);

            //конвертировать в прямой список и в обратном порядке добавить, для того , чтобы 
            //первым был original 
            var frameRateNames = _frameRate.Values.ToList();
            for (var i = frameRateNames.Count - 1; i >= 0; i--)
            {
                FrameRateCollection.Add(frameRateNames[i]);
            }

            switch (_groupName)
            {
                case "Xbox":
                    // Original is withdrawn when any loaded track's frame rate exceeds 30, in line
                    // with the cap applied to the list above.
                    if (Track.Tracks.Any(x => x.VideoFormat.FrameRate > 30))
                    {
                        FrameRateCollection.Remove(QuavaLia.Original);
                    }
                    break;
            }
            
            try
            {

                // A zero Quotient means the previous choice was Original or nothing, so Original
                // is re-selected when offered, otherwise the first entry.
                if (key.Quotient == 0)
                {
                    FrameRateIndex = FrameRateCollection.Contains(QuavaLia.Original) ? FrameRateCollection.IndexOf(QuavaLia.Original) : 0;
                }
                else
                {
                    if (!_frameRate.Keys.Contains(key))
                    {
                        // A rate the new codec lacks is replaced by the one OutputFrameRate picks
                        // from the new list, and then its label is looked up.
                        key = OutputPropertiesCalcBase.OutputFrameRate(frameRates, key, 0, 0);
                    }
                    FrameRateIndex = FrameRateCollection.IndexOf(_frameRate[key]);
                }
            }
            catch
            {
                // Any exception during re-selection falls back to the first entry.
                FrameRateIndex = 0;
            }

            OnPropertyChanged(FrameRateIndexString);
            OnPropertyChanged(FrameRateCollectionString);
        }

        /// <summary>
        /// Loads the selected codec's size and bitrate limits, or the manager-wide limits, and
        /// pushes them to the view's input limits. It then asks bindings to re-read Width, Height
        /// and VideoBitrate so their getters clamp the stored values. Bitrate limits are divided by
        /// 1000 to match VideoBitrate. Example: a stored width of 1920 under a new maximum of 1408
        /// reads and stores 1408.
        /// </summary>
        protected void SetCodecRestrictions(int videoCodecIndex)
        {            
            // Starting from "" rather than null means an out-of-range index still enters the codec
            // branch with an empty codec string; only a name with no matching CUID gives null and
            // the manager-wide limits.
            string codecCuid = "";

            if (videoCodecIndex >= 0 && videoCodecIndex < VideoCodecCollection.Count)
            {
                codecCuid = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[videoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key).FirstOrDefault();
            }


            string codecSTR = string.Empty;
            if (codecCuid != null)
            {
                if (CodecProfiles.Keys.Contains(codecCuid))
                {
                    //CUID -> CodecProfile GUID -> VideoCodec -> VideoPreset -> VideoCodecSTR
                    //CUID -> VideoCodecPreset -> CODEC_STR
                    codecSTR = CodecProfiles[codecCuid].VideoCodecPreset(_options.UseCUDA).CodecSTR;
                }
                if (VideoCodecManager != null)
                {
                    var codec = VideoCodecManager.VideoCodecByCodecSTR(codecSTR);
                    // If no codec matches the string, the previous limits stay in force.
                    if (codec != null)
                    {
                        _minHeightVideo = codec.MinHeight;
                        _minWidthVideo = codec.MinWidth;
                        _maxHeightVideo = codec.MaxHeight;
                        _maxWidthVideo = codec.MaxWidth;
                        _maxBitrateVideo = codec.MaxBitrate / 1000;
                    }
                }
            }
            else
            {
                if (VideoCodecManager != null)
                {
                    _minHeightVideo = VideoCodecManager.MinHeight;
                    _minWidthVideo = VideoCodecManager.MinWidth;
                    _maxHeightVideo = VideoCodecManager.MaxHeight;
                    _maxWidthVideo = VideoCodecManager.MaxWidth;
                    _maxBitrateVideo = VideoCodecManager.MaxBitrate / 1000;
                }
            }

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
        /// Only the 3GP group rebuilds its size list on a codec change. H.263 gets exactly five
        /// fixed sizes with no Original or Custom entries; other codecs get Original, the standard
        /// sizes, Custom and the up-to entry. The old selection's pair, or else the current Width
        /// and Height, is then matched in the new list through FindFrameSizeVideo.
        /// </summary>
        private void SetFrameSizeCollection()
        {
            if (_groupName != "3GP") return;

            string methodGuid = (from k in _videoCodec where string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
            string videoCodecStr = CodecProfiles[methodGuid].VideoCodecPreset(_options.UseCUDA).CodecSTR;
            // The selected size is read as a pair before the table is cleared, because afterwards
            // its label may no longer exist.
            List<int> info = (from k in _frameSize where string.Compare(k.Value, FrameSizeCollection[FrameSizeIndex], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
            _frameSize.Clear();
            FrameSizeCollection.Clear();
            //якщо тип контейнера - 3gp, то 
            //якщо  описані кодеки, то відобразити тільки указані 
            //якщо h.263 то 
            if (_groupName == "3GP" && videoCodecStr == "h263")
            {
                _frameSize.Add(new List<int> { 1408, 1152 }, "1408 x 1152");
                _frameSize.Add(new List<int> { 704, 576 }, "704 x 576");
                _frameSize.Add(new List<int> { 352, 288 }, "352 x 288");
                _frameSize.Add(new List<int> { 176, 144 }, "176 x 144");
                _frameSize.Add(new List<int> { 128, 96 }, "128 x 96");
                foreach (var item in _frameSize.Values.ToList())
                {
                    FrameSizeCollection.Add(item);
                }
            }
            else
            {           
                //Было запрошено:
                //ставить оригинальный размер каждый раз по умолчанию 11.10.16
                //хотя если размер уже был выбран, то после перехода на другой кодек
                //оставлять выбранный размер (если это новый кодек допускает)
                //но оставлять именно ширину и высоту
                FrameSizeCollection.Add(QuavaLia.Original);

                LoadFrameSizes(_groupName);
                var elems = _frameSize.Values.ToList();
                for (var i = 0; i < elems.Count; i++)
                {
                    FrameSizeCollection.Add(elems[i]);
                }

                FrameSizeCollection.Add(QuavaLia.Custom);
                //для того чтоб сохранить сделанное пользователем расширение
                FrameSizeCollection.Add(QuavaLia.CustomPresetSizeUpTo);
            }

            // Re-selection goes through FindFrameSizeVideo, so a pair missing from the new list
            // lands on Custom, a partial match or entry 0.
            if (info != null)
            {
                FindFrameSizeVideo(info[0].ToString(), info[1].ToString());
            }
            else
            {
                FindFrameSizeVideo(Width, Height);
            }
        }

        

        /// <summary>
        /// Virtual so a derived model can supply another view. Only a NonRectWindow gets an owner,
        /// the data context and a modal dialog; any other view makes CreateUserPreset return null.
        /// </summary>
        public virtual IBaseUserPresetView CreatePresetView()
        {
            return new UserPresetView();
        }

        /// <summary>
        /// Works on a new Preset built from editingPreset and returns it only when the dialog
        /// closes with DialogResult true, which SaveInternal sets; otherwise it returns null.
        /// </summary>
        public override Preset CreateUserPreset(Preset editingPreset, bool loadOriginalChannal = false)
        {
            _userPreset = new Preset(editingPreset);
            // The copy's bitrate value is zeroed; the editor's bitrate is read from editingPreset
            // in LoadPresetForEdit and written back by SaveInternal.
            if (_userPreset.Video?.Bitrate != null)_userPreset.Video.Bitrate.Value = 0;

            if (VideoCodecManager != null)
            {
                // These starting limits hold until a codec selection reloads them through
                // SetCodecRestrictions.
                _maxHeightVideo = VideoCodecManager.MaxHeight;
                _maxWidthVideo = VideoCodecManager.MaxWidth;
                _minHeightVideo = VideoCodecManager.MinHeight;
                _minWidthVideo = VideoCodecManager.MinWidth;
                _maxBitrateVideo = VideoCodecManager.MaxBitrate;
            }

            if (_edit)
            {
                PresetName = editingPreset.Name;
            }

            _loadOriginalChannals = loadOriginalChannal;
            _hasVideo = true;
            // The view must exist before LoadPresetForEdit, because codec selection during loading
            // writes limits to _presetView.
            _presetView = CreatePresetView();

            if (Owner != null)
            {
                if (_presetView is NonRectWindow ownedWindow)
                {
                    ownedWindow.Owner = Owner;
                }
            }

            if (_presetView is NonRectWindow presetWindow)
            {
                presetWindow.DataContext = this;
            }

            _presetView.MaxBitrateVideo = _maxBitrateVideo;
            _presetView.MaxHeightVideo = _maxHeightVideo;
            _presetView.MaxWightVideo = _maxWidthVideo;
            _presetView.MinHeightVideo = _minHeightVideo;
            _presetView.MinWidthVideo = _minWidthVideo;

            // Loading runs before ShowDialog, which blocks until SaveInternal or Cancel sets
            // DialogResult.
            LoadPresetForEdit(editingPreset, _edit);

            (_presetView as NonRectWindow)?.ShowDialog();

            if ((_presetView as NonRectWindow)?.DialogResult == true) return _userPreset;

            return null;
        }

        /// <summary>
        /// Empty hook, called during loading with the preset's group; a derived model can fill
        /// format types here.
        /// </summary>
        protected virtual void SetFormatTypeCollection(string groupName)
        {

        }

        /// <summary>
        /// Lists the codec profiles of the preset's group that are enabled for user presets. The
        /// display name goes to VideoCodecCollection and the CUID-to-name pair to _videoCodec,
        /// since later code turns the selected name back into a CUID. An unknown group adds
        /// nothing.
        /// </summary>
        protected virtual void setVideoCodecCollection(Preset preset)
        {
            GroupProfile info = GroupProfiles.GroupProfile(preset.GroupName);
            if (info != null)
            {
                foreach (var k in info.CodecProfiles)
                {
                    if (k.UserPresetEnable)
                    {
                        VideoCodecCollection.Add(k.Name);
                        AddVideoCodec(k.CUID, k.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the eight standard sizes; groupName is not consulted. Callers clear _frameSize
        /// first, because reference-compared keys would let repeated calls add duplicate labels.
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
        /// Resets all lists and fills the fields from preset in dependency order: stretch, non-3GP
        /// frame sizes, codecs, then codec selection, which rebuilds frame rates and, for 3GP,
        /// frame sizes. Bitrate, frame rate and frame size are restored only after that, since they
        /// are looked up in the rebuilt lists. A preset without video only clears _hasVideo.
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

            if (preset.Video?.FrameRect?.Stretch != null)
                CurrentStretchVideo = (Stretch)preset.Video.FrameRect.Stretch;
            else
                CurrentStretchVideo = Stretch.None;
            OnPropertyChanged(StretchVideoButtonContentString);

            // 3GP sizes are left out here; selecting the codec below fills them through
            // SetFrameSizeCollection.
            if (preset.GroupName != "3GP")
            {
                FrameSizeCollection.Add(QuavaLia.Original);
                LoadFrameSizes(preset.GroupName);
                var elems = _frameSize.Values.ToList();
                for (int i = 0; i < elems.Count; i++)
                {
                    FrameSizeCollection.Add(elems[i]);
                }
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
                        // A profile missing from the group's list, or any failure while matching
                        // it, falls back to the first codec.
                        if (_videoCodec.ContainsKey(preset.Video.CodecProfile))
                        {
                            string codecName = _videoCodec[preset.Video.CodecProfile];
                            if (VideoCodecCollection.Contains(codecName))
                            {
                                // Setting the index here runs the frame-rate, 3GP frame-size and
                                // limit rebuilds.
                                VideoCodecIndex = VideoCodecCollection.IndexOf(codecName);
                            }
                            else
                            {
                                VideoCodecIndex = 0;
                            }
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

                if (preset.Video.Bitrate?.Value != null)
                {
                    if (preset.Video.Bitrate.Value > 0)
                    {
                        // Stored bitrates are divided by 1000, so 2,500,000 becomes 2500; zero or
                        // a negative value means Auto.
                        VideoBitrate = preset.Video.Bitrate.Value / 1000;
                    }
                    else
                    {
                        VideoBitrate = 0;
                    }
                }
                // A nonzero bitrate selects Custom without re-estimating, because the estimate
                // runs only when the value is zero.
                VideoBitrateTypeIndex = VideoBitrateTypeCollection.IndexOf(VideoBitrate == 0 ? QuavaLia.Auto : QuavaLia.Custom);

                try
                {
                    // The saved rate is found by struct key in the table SetFrameRateCollection
                    // just built; a missing rate or an exception selects entry 0, which is
                    // Original unless the Xbox rule removed it.
                    FrameRateStruct key = preset.Video.FrameRate.Value;
                    if (_frameRate.ContainsKey(key))
                    {
                        string frameRateName = _frameRate[key];
                        if (FrameRateCollection.Contains(frameRateName))
                        {
                            FrameRateIndex = FrameRateCollection.IndexOf(frameRateName);
                        }
                        else
                        {
                            FrameRateIndex = 0;
                        }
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

                if (preset.Video.FrameRect != null)
                {
                    // Only positive sizes are copied, so a zero keeps the blank reading that means
                    // Original.
                    if (preset.Video.FrameRect.Width.Value > 0)
                    {
                        Width = preset.Video.FrameRect.Width.Value.ToString();
                    }
                    if (preset.Video.FrameRect.Height.Value > 0)
                    {
                        Height = preset.Video.FrameRect.Height.Value.ToString();
                    }
                    if (!string.IsNullOrWhiteSpace(Width) && !string.IsNullOrWhiteSpace(Height))
                    {
                        FindFrameSizeVideo(Width, Height);
                    }
                    // Positive maxima mark an up-to preset: the up-to entry is selected and the
                    // maxima are shown as width and height, matching how SaveInternal stores that
                    // choice.
                    if (preset.Video.FrameRect.Height.Max > 0 && preset.Video.FrameRect.Width.Max > 0)
                    {
                        FrameSizeIndex = FrameSizeCollection.IndexOf(QuavaLia.CustomPresetSizeUpTo);
                        Width = preset.Video.FrameRect.Width.Max.ToString();
                        Height = preset.Video.FrameRect.Height.Max.ToString();
                        OnPropertyChanged(WidthString);
                        OnPropertyChanged(HeightString);
                    }
                }

                // Width and Height read blank only when both fields are zero, so this block runs
                // only for a preset with no size, and a selection left at 0 is moved to Original.
                if ((Width == "" || Height == ""))
                {
                    try
                    {
                        List<List<int>> fr = new List<List<int>>(_frameSize.Keys);
                        foreach (List<int> info in fr)
                        {
                            if (info[0].ToString() == Width)
                            {
                                if (info[1].ToString() == Height)
                                {
                                    if (!FrameSizeCollection.Contains(_frameSize[info]))
                                    {
                                        break;
                                    }
                                    FrameSizeIndex = FrameSizeCollection.IndexOf(_frameSize[info]);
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
                _hasVideo = false;
            }
        }

        /// <summary>
        /// Writes the dialog's choices into _userPreset and closes the dialog with DialogResult
        /// true. Selected labels are mapped back: the codec name to its CUID and the frame-rate
        /// label to its struct. Bitrate is multiplied back by 1000, so 2300 saves as 2,300,000, and
        /// the bitrate and frame-rate ranges are reset to 0.
        /// </summary>
        protected override void SaveInternal()
        {
            base.SaveInternal();

            if (_hasVideo)
            {
                //выбор кодека
                string key = _videoCodec.Where(k => string.Compare(k.Value, VideoCodecCollection[VideoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0).Select(k => k.Key).FirstOrDefault();
                _userPreset.Video.CodecProfile = key;

                _userPreset.Video.Bitrate.Value = VideoBitrate * 1000;
                _userPreset.Video.Bitrate.Max = 0;
                _userPreset.Video.Bitrate.Min = 0;

                if (FrameRateCollection[FrameRateIndex] != QuavaLia.Original)
                {
                    //знаходження ключа (tuple) по значенню fps
                    var info = (from k in _frameRate where string.Compare(k.Value, FrameRateCollection[FrameRateIndex], StringComparison.OrdinalIgnoreCase) == 0 select k.Key).FirstOrDefault();
                    // Frame-rate labels map back to their struct keys; Original instead zeroes
                    // TimeNum and TimeDen, the same all-zero form the table uses as Original's
                    // key.
                    _userPreset.Video.FrameRate.Value = info;
                }
                else
                {
                    _userPreset.Video.FrameRate.Value.TimeNum = 0;
                    _userPreset.Video.FrameRate.Value.TimeDen = 0;
                }

                _userPreset.Video.FrameRate.Max = 0;
                _userPreset.Video.FrameRate.Min = 0;

                //Было запрошено:
                //ставить оригинальный размер каждый раз по умолчанию 11.10.16
                //хотя если размер уже был выбран, то после перехода на другой кодек
                //оставлять выбранный размер (если это новый кодек допускает)
                //но оставлять именно ширину и высоту
                if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.CustomPresetSizeUpTo)
                {
                    // The up-to choice stores the sizes only as maxima, with zero values;
                    // LoadPresetForEdit recognises it by the positive maxima.
                    _userPreset.Video.FrameRect.Width.Value = 0;
                    _userPreset.Video.FrameRect.Height.Value = 0;
                    _userPreset.Video.FrameRect.Width.Max = _width;
                    _userPreset.Video.FrameRect.Height.Max = _height;
                }
                else
                {
                    // Any other choice stores exact values; Original stores 0 x 0 because its
                    // fields are zero.
                    _userPreset.Video.FrameRect.Width.Max = 0;
                    _userPreset.Video.FrameRect.Height.Max = 0;
                    _userPreset.Video.FrameRect.Width.Value = _width;
                    _userPreset.Video.FrameRect.Height.Value = _height;
                }

                // When stretching is disabled, as for Original and the up-to entry, None is saved
                // whatever the stored choice.
                _userPreset.Video.FrameRect.Stretch = !StretchVideoEnabled ? Stretch.None : CurrentStretchVideo;
            }
            else
            {
                // A preset loaded without video is saved with no video section.
                _userPreset.Video = null;
            }

            if (_presetView is NonRectWindow view)
            {
                view.DialogResult = true;
            }
        }

        /// <summary>
        /// Cancel first closes an open drop-down, the icon one before the stretch one, and closes
        /// one per call. Only when none is open does it close the dialog with DialogResult false,
        /// which makes CreateUserPreset return null.
        /// </summary>
        protected override void Cancel()
        {
            if (DropOutIconVisible)
            {
                SetDropOutIconVisible(false);
                return;
            }

            if (DropOutStretchVisible)
            {
                SetDropOutStretchVisible(false);
                return;
            }

            if (_presetView is NonRectWindow view)
            {
                view.DialogResult = false;
            }
        }

        /// <summary>
        /// Setting the stretch mode also refreshes the button caption that depends on it.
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
        /// Caption for the stretch button; a mode outside the four handled ones shows an empty
        /// caption.
        /// </summary>
        public string StretchVideoButtonContent
        {
            get
            {
                switch (CurrentStretchVideo)
                {
                    case Stretch.Zoom:
                        return MiroVia.ProfileEditBBZoom;
                    case Stretch.Stretch:
                        return MiroVia.ProfileEditBBStretch;
                    case Stretch.Auto:
                        return MiroVia.ProfileEditBBAuto;
                    case Stretch.None:
                        return MiroVia.ProfileEditBBOriginal;
                    default:
                        return string.Empty;
                }
            }
        }

        public ICommand DropOutStretchOpenCommand
        {
            // Created on first access and cached, so bindings keep getting the same command
            // instance.
            get { return _dropOutStretchOpenCommand ?? (_dropOutStretchOpenCommand = new Commands.DelegateCommand(OpenDropOutStretch)); }
        }

        private void OpenDropOutStretch()
        {
            // Toggles the stretch drop-down between shown and hidden.
            SetDropOutStretchVisible(!DropOutStretchVisible);
        }

        /// <summary>
        /// Also used by Cancel to close the drop-down; the notice lets the binding show or hide it.
        /// </summary>
        public void SetDropOutStretchVisible(bool isVisible)
        {
            DropOutStretchVisible = isVisible;
            OnPropertyChanged(DropOutStretchVisibleString);
        }
    }
}
