/*
 * Backs the video part of a user-preset editor: it turns a preset into selectable codec,
 * frame-rate, frame-size and bitrate choices, keeps width, height and bitrate inside the selected
 * codec's limits, and writes the choices back into the preset. CreateUserPreset copies the preset
 * and calls LoadPresetForEdit, which fills the lists and sets VideoCodecIndex. That setter
 * rebuilds the frame rates, the 3GP frame sizes and the codec limits before the bitrate, frame
 * rate and frame size are selected. Each dictionary maps a key (codec CUID, FrameRateStruct or a
 * width/height list) to its display string, and the observable collections hold those strings.
 * Indices point into the collections, so most lookups go back to a key by comparing display
 * strings without regard to case. SaveInternal converts the selections back, for example kbit/s to
 * bit/s.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ConverterCommon;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using Common;
using Common.CodecProfiles;
using Common.Presets;
using Common.Services;
using GAnalytics;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels
{
    public class VideoUserPresetViewModel : ConverterCommon.ViewModels.UserPresetViewModel
    {
        /// <summary>
        /// Video presets always show the audio codec selector.
        /// </summary>
        public override bool AudioCodecVisibility
        {
            get { return true; }
        }

        /// <summary>
        /// Clears only the CUID-to-name map; VideoCodecCollection keeps its items.
        /// </summary>
        protected void ClearVideoCodecs()
        {
            this._videoCodec.Clear();
        }

        /// <summary>
        /// Keyed by codec CUID, so a duplicate CUID keeps the first name instead of letting
        /// Dictionary.Add throw.
        /// </summary>
        protected void AddVideoCodec(string codecCuid, string codecName)
        {
            if (this._videoCodec.ContainsKey(codecCuid))
                return;
            this._videoCodec.Add(codecCuid, codecName);

        }

        /// <summary>
        /// Default limits allow 64 to 5112 pixels per side and a bitrate of 32000 in the same units
        /// as VideoBitrate. Assigning "0" to Width and Height goes through their setters: 0 is
        /// exempt from the minimum clamp, so both fields stay 0 and both getters then return ""
        /// until a size is chosen.
        /// </summary>
        public VideoUserPresetViewModel(
            bool isEdit,
            bool formatByExtension,
            AnalyticsCollectorBase presAnalyticsCollector,
            IOptions options,
            INavigator navigator)
            : base(isEdit, formatByExtension, presAnalyticsCollector, navigator)
        {
            this.MaxHeightVideo = 5112;
            this.MaxWidthVideo = 5112;
            this.MinHeightVideo = 64;
            this.MinWidthVideo = 64;
            this.MaxBitrateVideo = 32000;
            this._isEdit = isEdit;
            this._formatByExtension = formatByExtension;
            this._options = options;
            this._videoBitrate = 0;
            this.Width = "0";
            this.Height = "0";
            this._frameRate = new Dictionary<FrameRateStruct, string>();
            this.FrameRateCollection = new ObservableCollection<string>();
            // List<int> keys compare by reference, so a freshly built list never finds an entry;
            // lookups either match on the display string or walk the keys and compare elements.
            this._frameSize = new Dictionary<List<int>, string>();
            this.FrameSizeCollection = new ObservableCollection<string>();
            this._videoCodec = new Dictionary<string, string>();
            this.VideoCodecCollection = new ObservableCollection<string>();
            // Auto is at index 0 and Custom at index 1. The setters find them by IndexOf rather
            // than relying on those positions.
            this.VideoBitrateTypeCollection = new ObservableCollection<string>(new[] { QuavaLia.Auto, QuavaLia.Custom });
        }

        /// <summary>
        /// The setter skips the cascade for -1. Otherwise the frame rates are rebuilt first. The
        /// frame sizes are rebuilt next, which happens only for the 3GP group. The codec limits are
        /// applied last, and their notifications make bound views re-read Width, Height and bitrate
        /// so the getters clamp them to the new bounds.
        /// </summary>
        public int VideoCodecIndex
        {
            get
            {
                return this._videoCodecIndex;
            }
            set
            {
                this._videoCodecIndex = value;
                if (value != -1)
                {
                    this.SetFrameRateCollection(value);
                    this.SetFrameSizeCollection();
                    this.SetCodecRestrictions(value);
                    this.OnPropertyChanged(this.VideoCodecIndexString);
                }
            }
        }

        /// <summary>
        /// The getter applies the bounds lazily and writes the clamped value back to _width. When
        /// both dimensions are 0 it returns "" to mean no explicit size. A 0 width paired with a
        /// nonzero height reads as "0".
        /// </summary>
        public string Width
        {
            get
            {
                if (this._width == 0 && this._height == 0)
                    return "";
                if (this._width > this.MaxWidthVideo)
                    this._width = this.MaxWidthVideo;
                if (this._width < this.MinWidthVideo && this._width != 0)
                    this._width = this.MinWidthVideo;
                return this._width.ToString();
            }
            // Only the minimum is applied on write; the maximum is applied when the value is read.
            // For example "32" becomes 64 under the default limits. An empty or non-numeric string
            // throws in Convert and becomes 0.
            set
            {
                try
                {
                    this._width = Convert.ToInt32(value);
                    if (this._width < this.MinWidthVideo && this._width != 0)
                        this._width = this.MinWidthVideo;
                }
                catch
                {
                    this._width = 0;
                }
            }
        }

        /// <summary>
        /// Mirrors Width. The "" case still needs both dimensions to be 0, so Height alone never
        /// reads "" while the width is set.
        /// </summary>
        public string Height
        {
            get
            {
                if (this._width == 0 && this._height == 0)
                    return "";
                if (this._height > this.MaxHeightVideo)
                    this._height = this.MaxHeightVideo;
                if (this._height < this.MinHeightVideo && this._height != 0)
                    this._height = this.MinHeightVideo;
                return this._height.ToString();
            }
            set
            {
                try
                {
                    this._height = Convert.ToInt32(value);
                    if (this._height < this.MinHeightVideo && this._height != 0)
                        this._height = this.MinHeightVideo;
                }
                catch
                {
                    this._height = 0;
                }
            }
        }

        /// <summary>
        /// Clamped on both write and read, because SetCodecRestrictions can lower MaxBitrateVideo
        /// after a value was stored. Only the upper bound is enforced. SaveInternal multiplies the
        /// value by 1000.
        /// </summary>
        public int VideoBitrate
        {
            get
            {
                if (this._videoBitrate > this.MaxBitrateVideo)
                    this._videoBitrate = this.MaxBitrateVideo;
                return this._videoBitrate;
            }
            set
            {
                this._videoBitrate = (value > this.MaxBitrateVideo) ? this.MaxBitrateVideo : value;
            }
        }

        public int FrameSizeIndex
        {
            get { return this._frameSizeIndex; }
            set
            {
                FrameSizeIndexSetter(value);
            }
        }

        /// <summary>
        /// Besides storing the index, this rewrites Width and Height to match the chosen entry.
        /// Every assignment to FrameSizeIndex, including those in FindFrameSizeVideo and
        /// LoadPresetForEdit, therefore has that side effect. An index of -1 is only stored and
        /// announced.
        /// </summary>
        void FrameSizeIndexSetter(int value)
        {
            this._frameSizeIndex = value;
            this.OnPropertyChanged(this.FrameSizeIndexString);
            if (value == -1)
                return;

            //временный костыль для размера Original
            StretchVideoEnabled = FrameSizeCollection[value] != QuavaLia.Original &&
                                  FrameSizeCollection[value] != QuavaLia.CustomPresetSizeUpTo;
            if (!StretchVideoEnabled)
            {
                CurrentStretchVideo = Stretch.ORIGINAL;
                OnPropertyChanged(StretchVideoButtonContentString);
            }
            OnPropertyChanged(StretchVideoEnabledString);

            // Original clears both dimensions through the setters ("" becomes 0) and locks size
            // editing, so the saved frame rect carries 0 by 0.
            if (this.FrameSizeCollection[value] == QuavaLia.Original)
            {
                this.Height = "";
                this.Width = "";
                this.SizeVideoEnabled = false;
                this.OnPropertyChanged(this.WidthString);
                this.OnPropertyChanged(this.HeightString);
                this.OnPropertyChanged(this.SizeVideoEnabledString);
            }

            else if (this.FrameSizeCollection != null)
            {
                this.SizeVideoEnabled = true;
                // Custom and CustomPresetSizeUpTo keep the current dimensions. Only when none are
                // set are they seeded from FrameSizeCollection[1], which is the first concrete
                // size ("1920 x 1080") in the layouts that put Original at index 0.
                if (FrameSizeCollection[value] == QuavaLia.Custom || FrameSizeCollection[value] == QuavaLia.CustomPresetSizeUpTo)
                {
                    if (this.Width == "" && this.Height == "")
                    {
                        var widthHeight =
                            this._frameSize.Where(k => String.Compare(k.Value, this.FrameSizeCollection[1], StringComparison.OrdinalIgnoreCase) == 0)
                                .Select(k => k.Key)
                                .FirstOrDefault();
                        if (widthHeight != null)
                        {
                            this.Width = widthHeight[0].ToString();
                            this.Height = widthHeight[1].ToString();
                            this.OnPropertyChanged(this.WidthString);
                            this.OnPropertyChanged(this.HeightString);
                        }
                    }
                }
                else
                {
                    // A concrete entry copies its width and height from the key whose display
                    // string matches.
                    var widthHeight =
                        this._frameSize.Where(k => String.Compare(k.Value, this.FrameSizeCollection[value], StringComparison.OrdinalIgnoreCase) == 0)
                            .Select(k => k.Key)
                            .FirstOrDefault();
                    if (widthHeight != null)
                    {
                        this.Width = widthHeight[0].ToString();
                        this.Height = widthHeight[1].ToString();
                        this.OnPropertyChanged(this.WidthString);
                        this.OnPropertyChanged(this.HeightString);
                    }
                }
                this.OnPropertyChanged(this.SizeVideoEnabledString);
            }
            // For 3GP with the h263 codec, size editing is switched off after the branches above,
            // whatever size was chosen.
            if (this._groupName == "3GP")
            {
                var videoCodec = _videoCodec.Where(k => String.Compare(k.Value, this.VideoCodecCollection[this.VideoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0)
                                        .Select(k => k.Key).FirstOrDefault();
                string codecStr = Presets.CodecProfiles[videoCodec].VideoCodecPreset(this._options.UseCUDA).CodecSTR;
                if (codecStr == "h263")
                {
                    this.SizeVideoEnabled = false;
                    this.OnPropertyChanged(this.SizeVideoEnabledString);
                }
            }
        }

        /// <summary>
        /// The setter also announces VideoBitrateEnabled, because the Auto/Custom switch changes
        /// it.
        /// </summary>
        public int VideoBitrateTypeIndex
        {
            get { return this._bitrateTypeIndex; }
            set
            {
                VideoBitrateTypeIndexSetter(value);
                this.OnPropertyChanged(this.VideoBitrateEnabledString);
            }
        }

        /// <summary>
        /// Auto stores 0, which SaveInternal writes as 0 bit/s. Switching to Custom keeps any
        /// nonzero bitrate already set. Only a 0 bitrate gets an estimate built from the current
        /// frame size and frame rate.
        /// </summary>
        private void VideoBitrateTypeIndexSetter(int value)
        {
            this._bitrateTypeIndex = value;
            if (value == this.VideoBitrateTypeCollection.IndexOf(QuavaLia.Auto))
            {
                this.VideoBitrate = 0;
                this.VideoBitrateEnabled = false;
                this.OnPropertyChanged(this.VideoBitrateString);
                this.OnPropertyChanged(this.VideoBitrateTypeIndexString);
                return;
            }
            this.VideoBitrateEnabled = true;
            if (this.VideoBitrate == 0)
            {
                int width = _width;
                int height = _height;
                // With Original there are no dimensions to use, so the size at
                // FrameSizeCollection[1] stands in for the estimate.
                if (this.FrameSizeCollection[this.FrameSizeIndex] == QuavaLia.Original)
                {
                    var widthHeight =
                        this._frameSize.Where(k => String.Compare(k.Value, this.FrameSizeCollection[1], StringComparison.OrdinalIgnoreCase) == 0)
                            .Select(k => k.Key)
                            .FirstOrDefault();
                    if (widthHeight != null)
                    {
                        width = widthHeight[0];
                        height = widthHeight[1];
                    }
                }
                // The same substitution applies to the frame rate: Original is replaced by the
                // rate shown at FrameRateCollection[1]. Its Quotient is what the estimator
                // receives.
                FrameRateStruct fRateNum = this.FrameRateCollection[this.FrameRateIndex] == QuavaLia.Original
                    ? this._frameRate.Where(k => String.Compare(k.Value, this.FrameRateCollection[1], StringComparison.OrdinalIgnoreCase) == 0)
                                .Select(k => k.Key)
                                .FirstOrDefault()
                    : this._frameRate.Where(k => String.Compare(k.Value, this.FrameRateCollection[this.FrameRateIndex], StringComparison.OrdinalIgnoreCase) == 0)
                                .Select(k => k.Key)
                                .FirstOrDefault();

                // The estimate is divided by 1000 in integer arithmetic, then rounded to the
                // nearest 100 with banker's rounding. For example, 2,345,000 gives 2345, then
                // 23.45, then 23, so 2300. 2,350,000 gives 23.5, which rounds to the even 24, so
                // 2400. 2,250,000 gives 22.5, which rounds to 22, so 2200.
                int bitrateTemp = OutputPropertiesCalcBase.OutputVideoBitrate(_userPreset,
                    width,
                    height,
                    fRateNum.Quotient,
                    _options.UseCUDA) / 1000;
                bitrateTemp = (int)(Math.Round(bitrateTemp / 100.0) * 100);
                this.VideoBitrate = bitrateTemp;
                this.OnPropertyChanged(this.VideoBitrateString);
            }
        }

        /// <summary>
        /// Нахождение по размеру кадра готового типа размера - пользовательского, из списка часто встречающихся или самостоятельного
        /// </summary>
        /// <param name="widthString"></param>
        /// <param name="heightString"></param>
        /// <param name="isWidthEditing"></param>
        public void FindFrameSizeVideo(string widthString, string heightString, bool isWidthEditing = false)
        {
            // Selects the frame-size entry that matches typed dimensions. An empty Original
            // selection, or a CustomPresetSizeUpTo selection whose limits are set, is left alone
            // so the user's choice is not overwritten.
            if (this.FrameSizeIndex != -1)
            {
                if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.Original
                    && Width == "" && Height == "")
                    return;

                if (FrameSizeCollection[FrameSizeIndex] == QuavaLia.CustomPresetSizeUpTo
                    && Width != "0" && Height != "0")
                    return;
            }

            try
            {
                // The parsed values are held in locals, because each FrameSizeIndex assignment
                // below can rewrite Width and Height through FrameSizeIndexSetter.
                int width = Convert.ToInt32(widthString);
                int height = Convert.ToInt32(heightString);
                // Custom is selected provisionally, and an exact match on both dimensions then
                // overrides it. A 0 by 0 size maps to Original when that entry exists.
                if (this.FrameSizeCollection.Contains(QuavaLia.Custom))
                    this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Custom);
                var frameSize = new List<List<int>>(this._frameSize.Keys);
                foreach (List<int> frame in frameSize)
                {
                    if (frame[0] == width && frame[1] == height)
                    {
                        this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(this._frameSize[frame]);
                        break;
                    }
                }
                if (width == 0 && height == 0 && this.FrameSizeCollection.Contains(QuavaLia.Original))
                {
                    this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Original);
                }
                // Still -1 only when the list has no Custom entry, as in the 3GP h263 layout. The
                // code then accepts a size matching just the dimension being edited, and falls
                // back to entry 0.
                if (FrameSizeIndex == -1)
                {
                    if (isWidthEditing)
                    {
                        foreach (var frame in frameSize)
                        {
                            if (frame[0] == width)
                            {
                                this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(this._frameSize[frame]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var frame in frameSize)
                        {
                            if (frame[1] == height)
                            {
                                this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(this._frameSize[frame]);
                                break;
                            }
                        }
                    }
                    if (FrameSizeIndex == -1)
                    {
                        FrameSizeIndex = 0;
                    }
                }                        
            }
            catch
            {
                // Reached when either string fails to parse. Both empty means no size, which
                // selects Original or else entry 0.
                if (widthString.Equals("") && heightString.Equals(""))
                {
                    this.FrameSizeIndex = (FrameSizeCollection.Contains(QuavaLia.Original))
                        ? this.FrameSizeCollection.IndexOf(QuavaLia.Original) : 0;
                }
                else if (this.FrameSizeCollection.Contains(QuavaLia.Custom))
                    this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Custom);
                else
                {
                    // With no Custom entry, the one dimension that parses is matched against the
                    // known sizes. A parse failure is swallowed and leaves the index as it was.
                    if (isWidthEditing)
                    {
                        try
                        {
                            var width = Convert.ToInt32(widthString);
                            var frameSize = new List<List<int>>(this._frameSize.Keys);
                            foreach (var frame in frameSize)
                            {
                                if (frame[0] == width)
                                {
                                    this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(this._frameSize[frame]);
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
                            int height = Convert.ToInt32(heightString);
                            var frameSize = new List<List<int>>(this._frameSize.Keys);
                            foreach (List<int> frame in frameSize)
                            {
                                if (frame[1] == height)
                                {
                                    this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(this._frameSize[frame]);
                                    break;
                                }
                            }
                        }
                        catch { }
                    }
                    // Falls back to the first entry only when nothing selected an entry.
                    if (FrameSizeIndex == -1)
                    {
                        FrameSizeIndex = 0;
                    }

                    
                }
            }
            this.OnPropertyChanged(this.FrameSizeIndexString);
        }

        /// <summary>
        ///  Задать битрейт видео
        /// </summary>
        /// <param name="bitrateString"></param>
        public void FindVideoBitrate(string bitrateString)
        {
            try
            {
                this.VideoBitrateTypeIndex = (Convert.ToInt32(bitrateString) == 0)
                    ? this.VideoBitrateTypeCollection.IndexOf(QuavaLia.Auto)
                    : this.VideoBitrateTypeCollection.IndexOf(QuavaLia.Custom);
            }
            catch
            {
                this.VideoBitrateTypeIndex = this.VideoBitrateTypeCollection.IndexOf(QuavaLia.Custom);
            }
            this.OnPropertyChanged(this.VideoBitrateTypeIndexString);
        }

        /// <summary>
        /// Drops entries whose Quotient is above maxRate. A null list is skipped.
        /// </summary>
        private void RemoveFrameRates(List<FrameRateStruct> list, double maxRate)
        {
            list?.RemoveAll(x => x.Quotient > maxRate);
        }

        /// <summary>
        /// Rebuilds the frame-rate choices for the codec at videoCodecIndex and tries to keep the
        /// rate that was selected. The old rate is captured as a key before the map is cleared,
        /// because afterwards its display string can no longer be resolved.
        /// </summary>
        public void SetFrameRateCollection(int videoCodecIndex)
        {
            FrameRateStruct oldFrameRate = new FrameRateStruct();
            if (FrameRateCollection.Count > 0)
                oldFrameRate =
                    this._frameRate.Where(k => String.Compare(k.Value, this.FrameRateCollection[this.FrameRateIndex], StringComparison.OrdinalIgnoreCase) == 0)
                        .Select(k => k.Key)
                        .FirstOrDefault();

            string videoCodec = null;
            if (0 <= videoCodecIndex && videoCodecIndex < this.VideoCodecCollection.Count)
            {
                videoCodec = this._videoCodec.Where(k =>
                        String.Compare(k.Value, this.VideoCodecCollection[videoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(k => k.Key)
                    .FirstOrDefault();
            }

            string codecStr = String.Empty;
            List<FrameRateStruct> list = new List<FrameRateStruct>();
            if (videoCodec != null)
            {
                // The CUID resolves to a profile, and the profile's CodecSTR (which depends on the
                // CUDA option) picks the codec definition that supplies the allowed rates.
                if (Presets.CodecProfiles.Keys.Contains(videoCodec))
                {
                    codecStr = Presets.CodecProfiles[videoCodec].VideoCodecPreset(this._options.UseCUDA).CodecSTR;
                }

                // ReSharper disable once RedundantCheckBeforeAssignment
                if (Presets.VideoCodecManager != null)
                {
                    VideoCodec codec = Presets.VideoCodecManager.VideoCodecByCodecSTR(codecStr);
                    if (codec != null)
                        list = codec.FrameRates;
                }
                // A codec with no list, or whose only entry is all zeros, uses the manager's
                // general frame-rate list instead.
                if (list == null || (list.Count == 1 && list[0].TimeNum == 0 && list[0].TimeDen == 0 && list[0].Quotient == 0))
                {
                    // ReSharper disable once RedundantCheckBeforeAssignment
                    if (Presets.VideoCodecManager != null)
                        list = Presets.VideoCodecManager.FrameRates;
                }
            }
            else
            {
                if (Presets.VideoCodecManager != null)
                    list = Presets.VideoCodecManager.FrameRates;
            }

            // The Xbox group is capped at 30 for the listed rates.
            if (this._groupName == "Xbox")
            {
                double maxRate = 30;
                this.RemoveFrameRates(list, maxRate);
            }
            list.Sort();
            this._frameRate.Clear();
            this.FrameRateCollection.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                // The label is TimeDen / TimeNum with up to three decimals. For example, TimeNum
                // 1001 and TimeDen 30000 give 29.97002997, shown as "29.97 fps".
                double value = (double)list[i].TimeDen / (double)list[i].TimeNum;
                this._frameRate.Add(list[i], String.Concat(string.Format("{0:0.###}", value), " fps"));
            }
            // Original is keyed by a default FrameRateStruct with all fields 0, which is why a
            // Quotient of 0 is treated as Original when the selection is restored.
            this._frameRate.Add(new FrameRateStruct(), QuavaLia.Original);

            // The values are added in reverse. Original is inserted into the map last, so it comes
            // first whenever the map enumerates in insertion order.
            var frameRateTemp = this._frameRate.Values.ToList();
            for (int i = frameRateTemp.Count - 1; i >= 0; i--)
            {
                this.FrameRateCollection.Add(frameRateTemp[i]);
            }

            switch (this._groupName)
            {
                case "Xbox":
                    // If any loaded track runs above 30 the Original choice is removed for Xbox,
                    // so the output cannot keep a rate above the cap.
                    if (ConverterCommon.Models.Tracks.Track.Tracks.Any(x => x.VideoFormat.FrameRate > 30))
                        this.FrameRateCollection.Remove(QuavaLia.Original);
                    break;

            }

            try
            {
                // A previous rate of 0 (Original, or no earlier selection) selects Original, or
                // entry 0 when Original was removed.
                if (oldFrameRate.Quotient == 0)
                {
                    this.FrameRateIndex = (this.FrameRateCollection.Contains(QuavaLia.Original))
                        ? this.FrameRateCollection.IndexOf(QuavaLia.Original) : 0;
                }
                else
                {
                    // A previous rate that is no longer offered is replaced by OutputFrameRate's
                    // pick from the new list. A failed lookup lands in the catch and selects entry
                    // 0.
                    if (!this._frameRate.Keys.Contains(oldFrameRate))
                        oldFrameRate = OutputPropertiesCalcBase.OutputFrameRate(list, oldFrameRate, 0, 0);
                    this.FrameRateIndex = this.FrameRateCollection.IndexOf(this._frameRate[oldFrameRate]);
                }
            }
            catch { this.FrameRateIndex = 0; }
            this.OnPropertyChanged(this.FrameRateIndexString);
            this.OnPropertyChanged(this.FrameRateCollectionString);
        }

        /// <summary>
        /// Loads the size and bitrate limits of the codec at videoCodecIndex. videoCodec starts as
        /// "", so an out-of-range index still takes the codec branch with an empty CodecSTR. The
        /// manager-wide limits apply only when no codec matches the selected display name.
        /// </summary>
        protected void SetCodecRestrictions(int videoCodecIndex)
        {
            string videoCodec = "";
            if (0 <= videoCodecIndex && videoCodecIndex < this.VideoCodecCollection.Count)
            {
                videoCodec = this._videoCodec.Where(k =>
                        String.Compare(k.Value, this.VideoCodecCollection[videoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(k => k.Key)
                    .FirstOrDefault();
            }
            string codecStr = string.Empty;
            if (videoCodec != null)
            {
                if (Presets.CodecProfiles.Keys.Contains(videoCodec))
                {
                    codecStr = Presets.CodecProfiles[videoCodec].VideoCodecPreset(this._options.UseCUDA).CodecSTR;
                }

                // ReSharper disable once RedundantCheckBeforeAssignment
                if (Presets.VideoCodecManager != null)
                {
                    VideoCodec codec = Presets.VideoCodecManager.VideoCodecByCodecSTR(codecStr);
                    if (codec != null)
                    {
                        this.MinHeightVideo = codec.MinHeight;
                        this.MinWidthVideo = codec.MinWidth;
                        this.MaxHeightVideo = codec.MaxHeight;
                        this.MaxWidthVideo = codec.MaxWidth;
                        // Codec bitrates are divided by 1000 to match VideoBitrate's units. For
                        // example, 20,000,000 becomes a limit of 20000.
                        this.MaxBitrateVideo = codec.MaxBitrate / 1000;
                    }
                }
            }
            else
            {
                // ReSharper disable once RedundantCheckBeforeAssignment
                if (Presets.VideoCodecManager != null)
                {
                    this.MinHeightVideo = Presets.VideoCodecManager.MinHeight;
                    this.MinWidthVideo = Presets.VideoCodecManager.MinWidth;
                    this.MaxHeightVideo = Presets.VideoCodecManager.MaxHeight;
                    this.MaxWidthVideo = Presets.VideoCodecManager.MaxWidth;
                    this.MaxBitrateVideo = Presets.VideoCodecManager.MaxBitrate / 1000;
                }
            }
            // The notifications make bound views read Width, Height and VideoBitrate again, and
            // those getters clamp the stored values to the new limits.
            this.OnPropertyChanged(this.WidthString);
            this.OnPropertyChanged(this.HeightString);
            this.OnPropertyChanged(this.VideoBitrateString);
        }

        /// <summary>
        /// Only the 3GP group changes its frame-size list with the codec. h263 gets five fixed
        /// sizes with no Original or Custom entries. Other 3GP codecs get the standard sizes with
        /// Original first, followed by Custom and CustomPresetSizeUpTo at the end.
        /// </summary>
        private void SetFrameSizeCollection()
        {
            if (this._groupName != "3GP")
            {
                return;
            }
            var videoCodec = this._videoCodec.Where(k => String.Compare(k.Value, this.VideoCodecCollection[this.VideoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0)
                                    .Select(k => k.Key).FirstOrDefault();
            string codecStr = Presets.CodecProfiles[videoCodec].VideoCodecPreset(this._options.UseCUDA).CodecSTR;
            // The current dimensions are captured before the lists are cleared, so
            // FindFrameSizeVideo can select the same size in the rebuilt list, or the typed Width
            // and Height when no entry matched.
            var widthHeight = this._frameSize.Where(k => String.Compare(k.Value, this.FrameSizeCollection[this.FrameSizeIndex], StringComparison.OrdinalIgnoreCase) == 0)
                                    .Select(k => k.Key)
                                    .FirstOrDefault();

            this._frameSize.Clear();
            this.FrameSizeCollection.Clear();
            if (this._groupName == "3GP" && codecStr == "h263")
            {
                this._frameSize.Add(new List<int> { 1408, 1152 }, "1408 x 1152");
                this._frameSize.Add(new List<int> { 704, 576 }, "704 x 576");
                this._frameSize.Add(new List<int> { 352, 288 }, "352 x 288");
                this._frameSize.Add(new List<int> { 176, 144 }, "176 x 144");
                this._frameSize.Add(new List<int> { 128, 96 }, "128 x 96");

                foreach (var item in this._frameSize.Values.ToList())
                {
                    this.FrameSizeCollection.Add(item);
                }
            }
            else
            {
                this.FrameSizeCollection.Add(QuavaLia.Original);

                this._frameSize.Add(new List<int> { 1920, 1080 }, "1920 x 1080");
                this._frameSize.Add(new List<int> { 1280, 720 }, "1280 x 720");
                this._frameSize.Add(new List<int> { 720, 576 }, "720 x 576");
                this._frameSize.Add(new List<int> { 720, 480 }, "720 x 480");
                this._frameSize.Add(new List<int> { 640, 480 }, "640 x 480");
                this._frameSize.Add(new List<int> { 640, 360 }, "640 x 360");
                this._frameSize.Add(new List<int> { 320, 240 }, "320 x 240");
                this._frameSize.Add(new List<int> { 240, 180 }, "240 x 180");

                foreach (string item in this._frameSize.Values.ToList())
                {
                    this.FrameSizeCollection.Add(item);
                }

                this.FrameSizeCollection.Add(QuavaLia.Custom);
                this.FrameSizeCollection.Add(QuavaLia.CustomPresetSizeUpTo);
            }
            if (widthHeight != null)
                this.FindFrameSizeVideo(widthHeight[0].ToString(), widthHeight[1].ToString(), false);
            else
                this.FindFrameSizeVideo(this.Width, this.Height, false);
        }

        /// <summary>
        /// Works on a copy of the preset and returns that copy. The copy's bitrate value starts at
        /// 0, while LoadPresetForEdit reads the bitrate from editingPreset, so the editor still
        /// shows the original value. The limits are reset to the manager values before loading, and
        /// the codec selection during the load then narrows them.
        /// </summary>
        public override Preset CreateUserPreset(Preset editingPreset, bool loadOriginalChannal = false)
        {
            this._userPreset = new Preset(editingPreset);
            if(_userPreset?.Video?.Bitrate != null)
                _userPreset.Video.Bitrate.Value = 0;
            if (Presets.VideoCodecManager != null)
            {
                this.MaxHeightVideo = Presets.VideoCodecManager.MaxHeight;
                this.MaxWidthVideo = Presets.VideoCodecManager.MaxWidth;
                this.MinHeightVideo = Presets.VideoCodecManager.MinHeight;
                this.MinWidthVideo = Presets.VideoCodecManager.MinWidth;
                this.MaxBitrateVideo = Presets.VideoCodecManager.MaxBitrate;
            }
            if (this._isEdit)
                this.PresetName = editingPreset.Name;
            this._loadOriginalChannals = loadOriginalChannal;
            // Set before loading; LoadPresetForEdit turns it off when the preset has no video
            // section.
            _hasVideo = true;
            this.LoadPresetForEdit(editingPreset, this._isEdit);

            return this._userPreset;
        }

        /// <summary>
        /// Hook for derived view models; it does nothing here.
        /// </summary>
        protected virtual void SetFormatTypeCollection(string groupName){}

        /// <summary>
        /// Only profiles with UserPresetEnable are offered. Each name is shown in the list and its
        /// CUID is recorded, so the later name-to-CUID lookups work.
        /// </summary>
        protected virtual void SetVideoCodecCollection(Preset preset)
        {
            var groupProfile = Presets.GroupProfiles.GroupProfile(preset.GroupName);
            if (groupProfile != null)
            {
                foreach (var codecProfile in groupProfile.CodecProfiles)
                {
                    if (!codecProfile.UserPresetEnable)
                        continue;
                    VideoCodecCollection.Add(codecProfile.Name);
                    AddVideoCodec(codecProfile.CUID, codecProfile.Name);
                }
            }
        }

        /// <summary>
        /// Adds the eight standard sizes, largest first. New list instances never collide as keys.
        /// </summary>
        private void LoadFrameSizes(string groupName)
        {
            this._frameSize.Add(new List<int>() { 1920, 1080 }, "1920 x 1080");
            this._frameSize.Add(new List<int>() { 1280, 720 }, "1280 x 720");
            this._frameSize.Add(new List<int>() { 720, 576 }, "720 x 576");
            this._frameSize.Add(new List<int>() { 720, 480 }, "720 x 480");
            this._frameSize.Add(new List<int>() { 640, 480 }, "640 x 480");
            this._frameSize.Add(new List<int>() { 640, 360 }, "640 x 360");
            this._frameSize.Add(new List<int>() { 320, 240 }, "320 x 240");
            this._frameSize.Add(new List<int>() { 240, 180 }, "240 x 180");
        }

        /// <summary>
        /// The order matters. The codec list must exist before VideoCodecIndex is set. That setter
        /// rebuilds the frame rates and sets the limits, which must happen before the bitrate and
        /// frame rate are selected and clamped. The sizes come last because selecting one rewrites
        /// Width and Height.
        /// </summary>
        protected override void LoadPresetForEdit(Preset preset, bool edit)
        {
            base.LoadPresetForEdit(preset, edit);

            this._frameRate.Clear();
            this._frameSize.Clear();
            this._videoCodec.Clear();
            this.FrameRateCollection.Clear();
            this.FrameSizeCollection.Clear();
            this.VideoCodecCollection.Clear();

            CurrentStretchVideo = preset.Video?.FrameRect?.Stretch ?? Stretch.ORIGINAL;
            OnPropertyChanged(StretchVideoButtonContentString);
            // Non-3GP groups get Original, the eight sizes, CustomPresetSizeUpTo and Custom. For
            // 3GP the list is left empty here and is filled by SetFrameSizeCollection when the
            // codec index is set.
            if (preset.GroupName != "3GP")
            {
                this.FrameSizeCollection.Add(QuavaLia.Original);
                this.LoadFrameSizes(preset.GroupName);
                List<string> itemsTemp = this._frameSize.Values.ToList();
                for (int i = 0; i < itemsTemp.Count; i++)
                {
                    this.FrameSizeCollection.Add(itemsTemp[i]);
                }
                this.FrameSizeCollection.Add(QuavaLia.CustomPresetSizeUpTo);
                this.FrameSizeCollection.Add(QuavaLia.Custom);
            }

            this.SetFormatTypeCollection(preset.GroupName);

            if (!String.IsNullOrWhiteSpace(preset.GroupName))
                this.SetVideoCodecCollection(preset);
            //Load video
            if (preset.Video != null)
            {
                this._hasVideo = true;
                if (!String.IsNullOrWhiteSpace(preset.Video.CodecProfile))
                {
                    try
                    {
                        // An unknown or hidden codec profile falls back to the first codec.
                        if (this._videoCodec.ContainsKey(preset.Video.CodecProfile) &&
                            this.VideoCodecCollection.Contains(this._videoCodec[preset.Video.CodecProfile]))
                        {
                            this.VideoCodecIndex = this.VideoCodecCollection.IndexOf(this._videoCodec[preset.Video.CodecProfile]);
                        }
                        else
                        {
                            this.VideoCodecIndex = 0;
                        }
                    }
                    catch
                    {
                        this.VideoCodecIndex = 0;
                    }
                }
                else
                {
                    this.VideoCodecIndex = 0;
                }
                if (preset.Video.Bitrate != null)
                {
                    // Presets store bit/s and the editor shows the value divided by 1000. For
                    // example, 2,500,000 shows as 2500. A value of 0 or below means Auto.
                    if (preset.Video.Bitrate.Value > 0)
                        this.VideoBitrate = preset.Video.Bitrate.Value / 1000;
                    else
                        this.VideoBitrate = 0;
                }

                this.VideoBitrateTypeIndex = this.VideoBitrateTypeCollection.IndexOf(this.VideoBitrate == 0 ? QuavaLia.Auto : QuavaLia.Custom);

                try
                {
                    // Frame rates are looked up by the FrameRateStruct value itself. An unknown
                    // rate, or a missing FrameRate, selects entry 0.
                    if (this._frameRate.ContainsKey(preset.Video.FrameRate.Value) && this.FrameRateCollection.Contains(this._frameRate[preset.Video.FrameRate.Value]))
                    {
                        this.FrameRateIndex = this.FrameRateCollection.IndexOf(this._frameRate[preset.Video.FrameRate.Value]);
                    }
                    else
                    {
                        this.FrameRateIndex = 0;
                    }
                }
                catch
                {
                    this.FrameRateIndex = 0;
                }

                if (preset.Video.FrameRect != null)
                {
                    if (preset.Video.FrameRect.Width.Value > 0)
                        this.Width = preset.Video.FrameRect.Width.Value.ToString();
                    if (preset.Video.FrameRect.Height.Value > 0)
                        this.Height = preset.Video.FrameRect.Height.Value.ToString();

                    if (!String.IsNullOrWhiteSpace(this.Width) && !String.IsNullOrWhiteSpace(this.Height))
                    {
                        this.FindFrameSizeVideo(this.Width, this.Height);
                    }
                    // A nonzero Max on both sides marks a size limit instead of a fixed size. The
                    // limit values are written after the UpTo entry is selected, so they replace
                    // any dimensions that setter seeded.
                    if (preset.Video.FrameRect.Height.Max > 0 && preset.Video.FrameRect.Width.Max > 0)
                    {
                        this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.CustomPresetSizeUpTo);
                        this.Width = preset.Video.FrameRect.Width.Max.ToString();
                        this.Height = preset.Video.FrameRect.Height.Max.ToString();
                        this.OnPropertyChanged(this.WidthString);
                        this.OnPropertyChanged(this.HeightString);
                    }


                }

                // Width and Height read "" only when both stored dimensions are 0, so this branch
                // handles a preset without an explicit size. It chooses Original if the current
                // selection is entry 0 and no size is set, and Custom if a size is set.
                if (this.Width == "" || this.Height == "")
                {
                    try
                    {
                        var frameSize = new List<List<int>>(this._frameSize.Keys);
                        foreach (var frame in frameSize)
                        {
                            if (frame[0].ToString() == this.Width)
                            {
                                if (frame[1].ToString() == this.Height)
                                {
                                    if (!this.FrameSizeCollection.Contains(this._frameSize[frame]))
                                        break;
                                    this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(this._frameSize[frame]);
                                    break;
                                }
                            }
                        }
                        if (this.FrameSizeIndex == 0)
                        {
                            if (this._height == 0 && this._width == 0)
                            {
                                this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Original);
                            }
                            else
                                this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Custom);
                        }
                    }
                    catch
                    {
                        if (this._height == 0 && this._width == 0)
                        {
                            this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Original);
                        }
                        else
                            this.FrameSizeIndex = this.FrameSizeCollection.IndexOf(QuavaLia.Custom);
                    }
                }
            }
            else
            {
                // With no video section, SaveInternal writes the preset's Video as null.
                this._hasVideo = false;
            }
        }

        /// <summary>
        /// Writes the editor state back into the copy made by CreateUserPreset. The codec is stored
        /// as its CUID, found from the displayed name.
        /// </summary>
        protected override void SaveInternal()
        {
            base.SaveInternal();
            if (this._hasVideo)
            {
                var videoCodecName = _videoCodec.Where(k => String.Compare(k.Value, this.VideoCodecCollection[this.VideoCodecIndex], StringComparison.OrdinalIgnoreCase) == 0)
                                                .Select(k => k.Key).FirstOrDefault();
                this._userPreset.Video.CodecProfile = videoCodecName;
                // kbit/s back to bit/s: 2300 becomes 2,300,000. Auto stores 0. Min and Max are
                // zeroed so only Value is kept.
                this._userPreset.Video.Bitrate.Value = this.VideoBitrate * 1000;
                _userPreset.Video.Bitrate.Max = 0;
                _userPreset.Video.Bitrate.Min = 0;
                if (this.FrameRateCollection[this.FrameRateIndex] != QuavaLia.Original)
                {
                    var frameRateNum =
                        this._frameRate.Where(k => String.Compare(k.Value, this.FrameRateCollection[this.FrameRateIndex], StringComparison.OrdinalIgnoreCase) == 0)
                            .Select(k => k.Key)
                            .FirstOrDefault();
                    this._userPreset.Video.FrameRate.Value = frameRateNum;
                }
                else
                {
                    // Original is saved as a 0/0 frame rate, the same all-zero form
                    // SetFrameRateCollection uses to key Original.
                    this._userPreset.Video.FrameRate.Value.TimeNum = 0;
                    this._userPreset.Video.FrameRate.Value.TimeDen = 0;
                }

                _userPreset.Video.FrameRate.Max = 0;
                _userPreset.Video.FrameRate.Min = 0;
                // CustomPresetSizeUpTo stores the dimensions as Max limits with a 0 Value. Any
                // other entry stores them as Value with Max 0, which is 0 by 0 for Original.
                if (this.FrameSizeCollection[this.FrameSizeIndex] == QuavaLia.CustomPresetSizeUpTo)
                {
                    this._userPreset.Video.FrameRect.Width.Value = 0;
                    this._userPreset.Video.FrameRect.Height.Value = 0;
                    this._userPreset.Video.FrameRect.Width.Max = this._width;
                    this._userPreset.Video.FrameRect.Height.Max = this._height;
                }
                else
                {
                    this._userPreset.Video.FrameRect.Width.Max = 0;
                    this._userPreset.Video.FrameRect.Height.Max = 0;
                    this._userPreset.Video.FrameRect.Width.Value = this._width;
                    this._userPreset.Video.FrameRect.Height.Value = this._height;
                }
                _userPreset.Video.FrameRect.Stretch = !StretchVideoEnabled ? Stretch.ORIGINAL : CurrentStretchVideo;
            }
            else
            {
                this._userPreset.Video = null;
            }
        }

        /// <summary>
        /// Each call closes at most one open drop-out, the icon one before the stretch one.
        /// </summary>
        protected override void CancelInternal()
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
        }

        /// <summary>
        /// The setter announces the button text, since StretchVideoButtonContent is derived from
        /// this value.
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
        /// Maps each Stretch value to its MiroVia label; any other value gives an empty string.
        /// </summary>
        public string StretchVideoButtonContent
        {
            get
            {
                switch (_currentStretchVideo)
                {
                    case Stretch.ZOOM:
                        return MiroVia.ProfileEditBBZoom;
                    case Stretch.STRETCH:
                        return MiroVia.ProfileEditBBStretch;
                    case Stretch.AUTO:
                        return MiroVia.ProfileEditBBAuto;
                    case Stretch.ORIGINAL:
                        return MiroVia.ProfileEditBBOriginal;
                }
                return String.Empty;
            }
        }

        public System.Windows.Input.ICommand DropOutStretchOpenCommand
        {
            get
            {
                // Created on first access and cached.
                return this._dropOutStretchOpenCommand ??
                    (this._dropOutStretchOpenCommand = new DelegateCommand(this.OpenDropOutStretch));
            }
        }

        /// <summary>
        /// Toggles the stretch drop-out through SetDropOutStretchVisible, which raises the change
        /// notification.
        /// </summary>
        private void OpenDropOutStretch()
        {
            SetDropOutStretchVisible(!DropOutStretchVisible);
        }

        public void SetDropOutStretchVisible(bool isVisible)
        {
            DropOutStretchVisible = isVisible;
            OnPropertyChanged(DropOutStretchVisibleString);
        }
    }
}
