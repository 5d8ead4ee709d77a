/*
 * Helpers for the partial Converter class. CreateDVD hands the prepared track sources, or the
 * single joined source, to the DVD menu object, sets its video, audio and menu formats, and saves
 * it. The cleanup path clears transforms and delete intervals on tracks, closes URL track sources,
 * and releases COM references, in that order. Static utilities pick output values within allowed
 * ranges, map sample formats, plan Blu-ray bitrates, sanitise file names, trace formats and copy
 * folders. CreateDVD needs PreparedTrackSources to line up index by index with Tracks, and
 * m_SourceQueue to hold at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Common;
using Common.CodecProfiles;
using Common.Presets;
using FMDVDMenuLib;
using WelroTo;
using FMMediaSourceLib;
using FMSmartPngEncoder;
using FMTransformBaseLib;
using ValviNia;
using FMVideoFilterLib;
using System.Runtime.CompilerServices;
using FMPlaylistsLib;
using VideoConverter.Presets.VideoPresets;
using VideoConverter.Presets.ConversionPresets;
using VideoConverter.DataConverters;
using VideoConverter.ViewModels;
using VideoConverter.Tools;

namespace VideoConverter.Models
{
    public partial class Converter
    {
        /// <summary>
        /// One entry of m_SourceQueue, describing one output. It holds the track, duration, joined
        /// source, chosen formats, state and output path. CreateDVD reads only entry 0, for its
        /// MediaSourceJoin, Name and OutputPath.
        /// </summary>
        public class ConvertSource
        {
            public double Percent { get; set; }
            public Track Track = null;
            public long Duration;
            /// <summary>
            /// Typed as object and passed straight to the DVD menu. ReleaseCOMObjects releases it
            /// with Marshal.ReleaseComObject when joining more than one track.
            /// </summary>
            public object MediaSourceJoin = null;
            public FormatFile FormatFile = null;

            public FormatCodecAudio AudioFormat = null;
            public FormatCodecVideo VideoFormat = null;
            public CodecProfiles.VideoCodecPreset VideoCodecPreset { get; set; }
            public OperationState State;
            public String Name;
            public String OutputPath;
            public DeleteInterval DelInterval = null;
            public String Playlist = null;
            /// <summary>
            /// Both acceleration flags start as Unavailable until other code sets them.
            /// </summary>
            public ProgressTextLineViewModel.CUDAState UseCUDA = ProgressTextLineViewModel.CUDAState.Unavailable;
            public ProgressTextLineViewModel.CUDAState UseDXVA = ProgressTextLineViewModel.CUDAState.Unavailable;
        }

        public static long SizeForTempInBytes = 20000000;

        public static int HDWidth = 1920;
        public static int HDHeight = 1080;

		/// <summary>
		/// 14 minutes plus 30 seconds gives 870 seconds in total.
		/// </summary>
		public static TimeSpan MaxYoutubeVideoLength = TimeSpan.FromMinutes(14) + TimeSpan.FromSeconds(30);

        /// <summary>
        /// Static, so every Converter instance shares this single object.
        /// </summary>
        private static RalreRia.AudioProfile m_AudioProfileManager = new RalreRia.AudioProfile();

        private void CreateDVD()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateDVD function begin", "Converter");

            // The preset is loaded once here and used only when a slide-show source must be opened
            // below.
            Preset preset = this.LoadPreset();

            // The slide-show source is opened only if its slot is still empty. The slot is found
            // with Tracks.IndexOf, which relies on PreparedTrackSources being aligned with Tracks.
            // When joining several tracks, the source queue is rebuilt so the joined source can
            // include the newly opened slide show.
            if ((this.SlideShowTrack != null) && (this.PreparedTrackSources[this.Tracks.IndexOf(this.SlideShowTrack)] == null))
            {
                this.PreparedTrackSources[this.Tracks.IndexOf(this.SlideShowTrack)] = this.OpenEditedSource(this.Tracks[this.Tracks.IndexOf(this.SlideShowTrack)] as SlideShowTrack, preset);
                if (this.Tracks.Count > 1 && m_ConvertProperties.Join)
                {
                    this.UseSlideShow = true;
                    this.CreateSourceQueue();
                }
            }
            if (this.visualisations.Count > 0)
            {
                // Each visualisation gets its own new format object, copied field by field from
                // DVDVideoFormat, so it renders at the DVD bitrate, time base, pixel format and
                // frame size. InitByFrameAspect sets width and height together with the frame
                // aspect.
                var format = (FormatCodecVideo)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DF87B62C-E1EA-4ABF-99A5-8176C0F258E1")));
                format.Bitrate = m_ConvertProperties.DVDVideoFormat.Bitrate;
                format.CodecBSTR = m_ConvertProperties.DVDVideoFormat.CodecBSTR;
                format.CodecID = m_ConvertProperties.DVDVideoFormat.CodecID;
                format.TimeBaseDen = m_ConvertProperties.DVDVideoFormat.TimeBaseDen;
                format.TimeBaseNum = m_ConvertProperties.DVDVideoFormat.TimeBaseNum;
                format.PixelFormat = m_ConvertProperties.DVDVideoFormat.PixelFormat;
                format.InitByFrameAspect(m_ConvertProperties.DVDVideoFormat.Width, m_ConvertProperties.DVDVideoFormat.Height, m_ConvertProperties.DVDVideoFormat.FrameAspectX, m_ConvertProperties.DVDVideoFormat.FrameAspectY);
                // The keys are copied to a list before the loop, and each key is a prepared
                // source. PreparedTrackSources.IndexOf maps that key back to its track, which is
                // cast to AudioTrack to read its VisualisationPreset.
                List<object> l = this.visualisations.Keys.ToList<object>();
                 foreach (object o in l)
                 {
                     this.visualisations[o].Init(format, 0, (this.Tracks[PreparedTrackSources.IndexOf(o)] as AudioTrack).VisualisationPreset);
                } 
            }

            long duration = 0;
            // A joined job gives the menu one source, the first queue entry, with the precomputed
            // JoinDuration converted to microseconds. Otherwise each prepared source is added
            // under its track title and the durations are summed.
            if ((Tracks.Count > 1) && (m_ConvertProperties.Join))
            {
                m_DVDMenu.AddSource(m_SourceQueue[0].MediaSourceJoin, m_SourceQueue[0].Name);
                duration = TimeSpanToMicroSecsConverter.Convert(m_ConvertProperties.JoinDuration);
            }
            else
            {
                for (int i = 0; i < PreparedTrackSources.Count; i++)
                {
                    m_DVDMenu.AddSource(PreparedTrackSources[i], Tracks[i].Title);
                    duration += ((MediaSource)PreparedTrackSources[i]).Duration;
                }
            }

            // Cancellation is checked right after acceleration is calculated and before any DVD
            // setting is applied. If a cancel is pending, the state becomes Cancelled and Close
            // tears everything down, so nothing is saved.
            CalculateAcceleration(0);
            if (m_State == OperationState.Cancelling)
            {
                State = OperationState.Cancelled;
                Close();
                return;
            }

            // The menu's working files go in a subfolder of the configured temp folder, named by
            // m_TMPDVDPath.
            m_DVDMenu.SetTempDirectory(Path.Combine(m_Options.TempFolder, m_TMPDVDPath));

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "DVDMenu temp directory = " + Path.Combine(m_Options.TempFolder, m_TMPDVDPath), "Converter");

            // Menu index 4 is mapped to wizard 3 with chapter time 0. Any other index is passed on
            // as the wizard number, together with the configured chapter time.
            if (m_ConvertProperties.DVDMenuIndex == 4)
            {
                m_DVDMenu.Wizard = 3;
                m_DVDMenu.ChapterTime = 0;
            }
            else
            {
                m_DVDMenu.Wizard = m_ConvertProperties.DVDMenuIndex;
                m_DVDMenu.ChapterTime = ConvertProperties.DVDMenuChapterTime;
            }

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "DVDMenu wizard = " + m_DVDMenu.Wizard.ToString(), "Converter");
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "DVDMenu Chapter time = " + m_DVDMenu.ChapterTime.ToString(), "Converter");

            m_DVDMenu.SetFormatVideo(m_ConvertProperties.DVDVideoFormat);
            TraceWriteFormatVideo(m_ConvertProperties.DVDVideoFormat);

            m_DVDMenu.SetFormatAudio(m_ConvertProperties.DVDAudioFormat);
            TraceWriteFormatAudio(m_ConvertProperties.DVDAudioFormat);

            m_DVDMenu.SetFormatVideoMenu(m_ConvertProperties.DVDMenuVideoFormat);
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Menu FormatVideo :", "Converter");
            TraceWriteFormatVideo(m_ConvertProperties.DVDMenuVideoFormat);

            // Looping and return-to-menu are both switched off. The caption is the file-name part
            // of the first queue entry's Name.
            m_DVDMenu.LoopEnabled = 0;
            m_DVDMenu.ReturnToMenuAfterTitle = 0;
            m_DVDMenu.TextCaption = Path.GetFileName(m_SourceQueue[0].Name);

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "TextCaption = " + m_DVDMenu.TextCaption, "Converter");
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Destination path = " + m_SourceQueue[0].OutputPath, "Converter");

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Save DVD", "Converter");
            // Free space is checked only when the result is saved to a folder, against the total
            // DVD size. On failure the state is set to Error, the timer stops, and tracks are
            // reset and URL sources closed before returning.
            if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
            {
                if (!CheckFreeSpace((long)m_ConvertProperties.TotalDVDSize(), m_SourceQueue[0].OutputPath))
                {
                    m_State = OperationState.Error;
                    m_Error = Converter.ErrorType.NoFreeSpaceOutputFolder;
                    m_Timer.Stop();
                    RestoreTransformDeleteIntervals();
                    CloseURLTrackMediaSources();
                    return;
                }
            }

            // A path's character count equals its UTF-8 byte count only when every character is
            // ASCII. For example, a folder name in Cyrillic has more bytes than characters. Such a
            // path makes the DVD save into m_DVDPath under a freshly created Options temp folder,
            // and m_DVDIntTemp records that it did so.
            if (m_SourceQueue[0].OutputPath.Length != System.Text.Encoding.UTF8.GetByteCount(m_SourceQueue[0].OutputPath))
            {
                m_DVDIntTemp = true;
                var options = Options.CreateOptions();
                String s = Path.Combine(options.TempFolder, m_DVDPath);
                m_DVDMenu.Save(s);
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Convert DVD to: " + s, "Converter");
            }
            else
                m_DVDMenu.Save(m_SourceQueue[0].OutputPath);



            // The first queue entry is marked as in progress once Save has been called.
            m_SourceQueue[0].State = OperationState.InProgress;
            if (ec != null)
                ec(0);
            if (ee != null)
                ee(0);
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateDVD function end", "Converter");
        }



        /// <summary>
        /// Undoes per-track edits made for conversion. Video tracks lose their delete interval,
        /// their video transform, any subtitle transform at the current subtitle index, and their
        /// acceleration. Audio tracks lose their audio transform. URL tracks that have a source get
        /// their acceleration reset.
        /// </summary>
        private void RestoreTransformDeleteIntervals()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "RestoreTransformAndDeleteIntervals", "Converter");
            foreach (var track in Tracks)
            {
                if (track is VideoTrack)
                {
                    VideoTrack vtrack = track as VideoTrack;

                    (track.MediaSource as MediaSourceFile).SetDeleteInterval(null);
                    (vtrack.MediaSource as MediaSourceFile).SetTrackTransform((int)FM_TRANSFORM.FM_TRANSFORM_TRACK_VIDEO, 0, null);
                    // The `is` test already fails on null. The subtitle transform is cleared only
                    // when the current subtitle entry is a FormatCodecSubtitle.
                    if (vtrack.CollectionSubtitles[vtrack.CurrentSubtitleIndex] != null &&
                        vtrack.CollectionSubtitles[vtrack.CurrentSubtitleIndex] is FormatCodecSubtitle)
                    {
                        (vtrack.MediaSource as MediaSourceFile).SetTrackTransform((int)FM_TRANSFORM.FM_TRANSFORM_TRACK_SUBTITLE, vtrack.CurrentSubtitleIndex, null);
                    }
                    track.MediaSource.Acceleration = FM_ACCELERATION.FM_ACCEL_NONE;
                }
                else if (track is AudioTrack)
                {
                    ((track as AudioTrack).MediaSource as MediaSourceFile).SetTrackTransform((int)FM_TRANSFORM.FM_TRANSFORM_TRACK_AUDIO, 0, null);
                }
                else if (track is URLTrack && track.MediaSource != null)
                {
                    track.MediaSource.Acceleration = FM_ACCELERATION.FM_ACCEL_NONE;
                }
            }
        }

        /// <summary>
        /// Each URL track's source is closed and then set to null. Later passes, such as
        /// RestoreTransformDeleteIntervals, then skip that track because its MediaSource is null.
        /// </summary>
        private void CloseURLTrackMediaSources()
        {
            for (int i = 0; i < Tracks.Count; i++)
            {
                if (Tracks[i] is URLTrack && Tracks[i].MediaSource != null)
                {
                    Tracks[i].MediaSource.Close();
                    Tracks[i].MediaSource = null;
                }
            }
        }

        /// <summary>
        /// Releases the COM objects created for the job. The optional source is used only for a
        /// joined job. Exceptions are caught and ignored, so this method does not throw to Close.
        /// </summary>
        private void ReleaseCOMObjects(Converter.ConvertSource source = null)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "ReleaseCOMObjects function begin", "Converter");
            try
            {
                // The joined source exists only when joining more than one track. In that case the
                // caller must pass the queue entry, because source is used without a null check.
                if (m_ConvertProperties.Join && TrackCount > 1)
                {
                    Marshal.ReleaseComObject(source.MediaSourceJoin);
                }

                for (int i = 0; i < Tracks.Count; i++)
                {
                    // Only slide-show sources, and sync-reader sources of video or audio tracks,
                    // are released here. Every other prepared source is left as it is.
                    if ((Tracks[i] is SlideShowTrack) ||
                        ((Tracks[i] is VideoTrack) && (PreparedTrackSources[i] is MediaSourceSyncReader)) ||
                        ((Tracks[i] is AudioTrack) && (PreparedTrackSources[i] is MediaSourceSyncReader)))
                    {
                        Marshal.ReleaseComObject(PreparedTrackSources[i]);
                    }
                }

                // The visualisation transforms are copied to a list so they can be indexed.
                List<TransformVisualisation2> l = this.visualisations.Values.ToList<TransformVisualisation2>();
                for (int i = 0; i < this.visualisations.Count(); i++)
                {
                    // FinalReleaseComObject drops every runtime reference at once. Each
                    // visualisation object cannot be used after this call.
                    Marshal.FinalReleaseComObject(l[i]);
                }


            }
            catch (Exception) { }
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "ReleaseCOMObjects function end", "Converter");
        }


        /// <summary>
        /// Tears down a job in order: stop the timer, close the converter, reset track edits, close
        /// URL sources, release COM objects, then fix up the audio-track enable flags. Any failure
        /// in that last step is traced and does not propagate.
        /// </summary>
        private void Close()
        {
            if (m_Timer != null)
                m_Timer.Stop();

            if (m_Converter != null)
                m_Converter.Close();

            RestoreTransformDeleteIntervals();
            CloseURLTrackMediaSources();

            // The queue entry is passed only when there is exactly one, which is the case where a
            // joined source would need releasing.
            if (m_SourceQueue.Count == 1)
                ReleaseCOMObjects(m_SourceQueue[0]);
            else
                ReleaseCOMObjects();

            try
            {
                foreach (var track in Tracks)
                {
                    // For a video track whose selected audio index is above 0 but has no audio
                    // properties, audio track 0 of its file source is disabled.
                    if ((track is VideoTrack) && ((track as VideoTrack).CurrentAudioIndex > 0) && ((track as VideoTrack).CollectionAudioProps[(track as VideoTrack).CurrentAudioIndex] == null))
                    {
                        ((track as VideoTrack).MediaSource as MediaSourceFile).SetTrackEnabled((int)FM_TRACK_TYPE.FM_TRACK_AUDIO, 0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, ex.ToString(), "Converter");
            }

        }



        /// <summary>
        /// Changes the caller's string through ref. First pass: "/", "\" and ":" become "-", and
        /// "?" becomes ".". Second pass: any remaining invalid file-name character becomes a space.
        /// Example: "a/b?c" becomes "a-b.c" and returns true. A text with nothing to change is
        /// returned untouched, with false.
        /// </summary>
        public static bool ContainsUnwantedSymbols(ref string text)
        {
            bool containsUnwanted = false;
            if (text.Contains("/") || text.Contains("\\") || text.Contains(":") || text.Contains("?"))
            {
                text = text.Replace("/", "-");
                text = text.Replace("\\", "-");
                text = text.Replace(":", "-");
                text = text.Replace("?", ".");
                containsUnwanted = true;
            }

            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char c in invalid)
            {
                if (text.Contains(c))
                {
                    text = text.Replace(c.ToString(), " ");
                    containsUnwanted = true;
                }
            }
            return containsUnwanted;
        }
        /// <summary>
        /// Only "%" is replaced. For example, "100%.mp4" becomes "100_.mp4".
        /// </summary>
        public static string RemoveInvalidSymbolsForServer(string fileName)
        {
            return fileName.Replace("%", "_");
        }

        /// <summary>
        /// Maps a sample format to a size number; any format not listed maps to 0.
        /// IntToSampleFormat is the inverse for 8, 16, 24 and 32, so those values round-trip.
        /// </summary>
        public static int SampleFormatToInt(FM_SampleFormat sampleFormat)
        {
            switch (sampleFormat)
            {
                case FM_SampleFormat.FM_SAMPLE_FMT_U8:
                    return 8;
                
                case FM_SampleFormat.FM_SAMPLE_FMT_S16:
                    return 16;
                
                case FM_SampleFormat.FM_SAMPLE_FMT_FLT:
                    return 24;
                
                case FM_SampleFormat.FM_SAMPLE_FMT_S32:
                    return 32;
                
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Any size other than 8, 16, 24 or 32 gives FM_SAMPLE_FMT_NONE.
        /// </summary>
        public static FM_SampleFormat IntToSampleFormat(int sampleSize)
        {
            switch (sampleSize)
            {
                case 8:
                    return FM_SampleFormat.FM_SAMPLE_FMT_U8;

                case 16:
                    return FM_SampleFormat.FM_SAMPLE_FMT_S16;

                case 24:
                    return FM_SampleFormat.FM_SAMPLE_FMT_FLT;

                case 32:
                    return FM_SampleFormat.FM_SAMPLE_FMT_S32;

                default:
                    return FM_SampleFormat.FM_SAMPLE_FMT_NONE;
            }
        }



        /// <summary>
        /// A positive fixed Value always wins. Otherwise the input is capped by Max when Max is
        /// positive, then raised to at least 0 and at least Min. Example with Value 0, Min 100, Max
        /// 500: an input of 800 gives 500, and an input of -5 gives 100.
        /// </summary>
        public static int OutputValue(PresetProperty<int> presetProperty, int inputValue)
        {
            if (presetProperty.Value > 0)
                return presetProperty.Value;

            if (presetProperty.Max > 0)
                if (presetProperty.Max < inputValue)
                    inputValue = presetProperty.Max;

            return Math.Max(Math.Max(inputValue, 0), presetProperty.Min);
        }
        //Функция выбора конечного значения параметра преобразования исходя из возможных значений
        public static int OutputValue(List<int> possibleValues, int origValue,
            int minValue = 0, int maxValue = 0)
        {
            // The original value is clamped first. A maxValue of 0 or below means there is no
            // upper limit.
            if (origValue < minValue)
                origValue = minValue;
            if ((origValue > maxValue) && (maxValue > 0))
                origValue = maxValue;

            if (possibleValues == null)
                return origValue;
            if (possibleValues.Count == 0)
                return origValue;

            // The values are sorted in a copy, so the caller's list keeps its order.
            List<int> intList = new List<int>(possibleValues);
            intList.Sort();

            // Returns the smallest allowed value at or above the clamped original that does not
            // exceed maxValue. Example: {240, 360, 480, 720} with 400 and no max gives 480.
            for (int i = 0; i < intList.Count; i++)
            {
                if (intList[i] >= origValue)
                {
                    if (intList[i] <= maxValue || maxValue <= 0)
                        return intList[i];
                }
            }

            // If every value is below the original, the largest value is returned. If even the
            // smallest value exceeds maxValue, the smallest value is returned anyway.
            if ((intList.Last() < minValue) || (intList.Last() < origValue))
                return intList.Last();
            if (intList.First() > maxValue)
                return intList.First();

            // The remaining case is the largest value not above maxValue. The check above
            // guarantees one exists. Example: the list above with 700 and max 600 is clamped to
            // 600; 720 is rejected, and the result is 480.
            return maxValue > 0 ? intList.Last(v => v <= maxValue) : intList.Last();
        }

        /// <summary>
        /// Returns the original rate when the list is null or empty. Otherwise the list is sorted
        /// with FrameRateComparer and walked in that order, which the walk treats as ascending by
        /// Quotient.
        /// </summary>
        public static FrameRateStruct OutputFrameRate(List<FrameRateStruct> possibleValues,
            FrameRateStruct origValue, double minValue = 0, double maxValue = 0)
        {
            if (possibleValues == null)
                return origValue;
            if (possibleValues.Count == 0)
                return origValue;

            List<FrameRateStruct> ratesList = new List<FrameRateStruct>(possibleValues);
            FrameRateComparer comparer = new FrameRateComparer();
            ratesList.Sort(comparer);
            // The result defaults to the first sorted rate until the loop overwrites it.
            FrameRateStruct resFrameRate = new FrameRateStruct();
            resFrameRate.TimeDen = ratesList.First().TimeDen;
            resFrameRate.TimeNum = ratesList.First().TimeNum;
            for (int i = 0; i < ratesList.Count; i++)
            {
                // While rates are below minValue, the original rate is kept as the candidate.
                if (ratesList[i].Quotient < minValue)
                {
                    resFrameRate.TimeDen = origValue.TimeDen;
                    resFrameRate.TimeNum = origValue.TimeNum;
                }
                else
                {
                    // A rate above a positive maxValue stops the walk, leaving the last acceptable
                    // rate as the result.
                    if ((ratesList[i].Quotient > maxValue) && (maxValue > 0))
                        break;

                    resFrameRate.TimeDen = ratesList[i].TimeDen;
                    resFrameRate.TimeNum = ratesList[i].TimeNum;
                    // An exact match on both numerator and denominator is taken at once.
                    if (ratesList[i].TimeDen == origValue.TimeDen && ratesList[i].TimeNum == origValue.TimeNum)
                        break;
                    // The first rate above the original is compared with the one before it, and
                    // the nearer one wins. Example: with 24, 25 and 30 and an original of 26, 30
                    // is 4 away and 25 is 1 away, so 25 is chosen. The lower rate is chosen only
                    // if it is above minValue, and on a tie the higher rate stays. If no rate is
                    // above the original, the loop ends on the largest acceptable one.
                    if (ratesList[i].Quotient > origValue.Quotient)
                    {
                        if (i > 0)
                        {
                            if (ratesList[i].Quotient - origValue.Quotient > origValue.Quotient - ratesList[i - 1].Quotient && minValue < ratesList[i - 1].Quotient)
                            {
                                resFrameRate.TimeDen = ratesList[i - 1].TimeDen;
                                resFrameRate.TimeNum = ratesList[i - 1].TimeNum;
                            }
                        }
                        break;
                    }
                }
            }

            return resFrameRate;
        }

        /// <summary>
        /// Plans Blu-ray output formats from the source formats and durations. audioFormats,
        /// videoFormats and durations are read by the same index.
        /// </summary>
        public static BDWriter.BDQualityType OutputBDProperties(ConvertProperties cProps,
            List<FormatCodecAudio> audioFormats, List<FormatCodecVideo> videoFormats,
            out List<FormatCodecAudio> outputAudioFormats, out List<FormatCodecVideo> outputVideoFormats, List<TimeSpan> durations,
            bool join = false)
        {
            outputAudioFormats = new List<FormatCodecAudio>();
            outputVideoFormats = new List<FormatCodecVideo>();

            double diskSize = 0;
            // The disc size is divided by 1.02, leaving about 2 percent of the disc unallocated.
            // Any other size value leaves the disc size at 0.
            switch (cProps.BDSize)
            {
                case ConvertProperties.DiscSizes.BDStandard:
                    diskSize = ConvertProperties.StandardBDSize / 1.02;
                    break;
                case ConvertProperties.DiscSizes.BDDoubleLayer:
                    diskSize = ConvertProperties.DoubleLayerBDSize / 1.02;
                    break;
            }
            var bitrateCalc = new BDWriter.BDBitrateCalc();
            bitrateCalc.ChapterPeriod = 0;

            // The menu video is budgeted at 4,000,000 bps. A scene menu also gets a duration taken
            // from BDChapterTime.
            bitrateCalc.MenuFormatCodecVideo.Bitrate = 4000000;

            if (cProps.BDMenuType == BDWriter.BDMenuType.bdmtScene)
                bitrateCalc.MenuDuration = TimeSpanToMicroSecsConverter.Convert(ConvertProperties.BDChapterTime);
            bitrateCalc.DiskSize = (long)diskSize;

            BDWriter.BDState state;

            var preset = cProps.LoadPreset();

            var tmpAudioFormats = audioFormats;
            var tmpVideoFormats = videoFormats;
            var tmpDurations = durations;
            // A join of several inputs collapses them into one title. That title uses the summed
            // duration, the widest video format with height as the tie-breaker, and the first
            // non-null audio format.
            if (videoFormats.Count > 1)
            {
                if (join)
                {
                    TimeSpan totalDuration = TimeSpan.Zero;
                    int maxWidthIndex = 0;
                    int maxAudioSizeIndex = 0;
                    for (int i = 0; i < videoFormats.Count; i++)
                    {
                        totalDuration = totalDuration.Add(durations[i]);
                        if (videoFormats[i] != null)
                        {
                            if (videoFormats[i].Width > videoFormats[maxWidthIndex].Width)
                                maxWidthIndex = i;
                            else if (videoFormats[i].Width == videoFormats[maxWidthIndex].Width)
                                if (videoFormats[i].Height > videoFormats[maxWidthIndex].Height)
                                    maxWidthIndex = i;
                        }

                        // The index moves only while the current pick is null, so it stops at the
                        // first non-null audio format.
                        if (audioFormats[i] != null && audioFormats[maxAudioSizeIndex] == null)
                            maxAudioSizeIndex = i;
                    }

                    tmpAudioFormats = new List<FormatCodecAudio>();
                    tmpAudioFormats.Add(audioFormats[maxAudioSizeIndex]);
                    tmpVideoFormats = new List<FormatCodecVideo>();
                    tmpVideoFormats.Add(videoFormats[maxWidthIndex]);
                    tmpDurations = new List<TimeSpan>();
                    tmpDurations.Add(totalDuration);
                }
            }
            for (int i = 0; i < tmpVideoFormats.Count; i++)
            {
                // A missing or zero bitrate is replaced with one derived from the preset, frame
                // size and frame rate. The audio format is always derived from the preset.
                var bitrate = tmpVideoFormats[i].Bitrate;
                if (bitrate <= 0)
                    bitrate = OutputVideoBitrate(preset, tmpVideoFormats[i].Width, tmpVideoFormats[i].Height, tmpVideoFormats[i].FrameRate);

                var outputAudioFormat = OutputFormatAudio(preset, tmpAudioFormats[i]);
                outputAudioFormats.Add(outputAudioFormat);

                int audioBitrate = 0;
                if (outputAudioFormat != null)
                    audioBitrate = outputAudioFormat.Bitrate;
                state = bitrateCalc.AddTitle(TimeSpanToMicroSecsConverter.Convert(tmpDurations[i]),
                    bitrate, audioBitrate, tmpVideoFormats[i].Width, tmpVideoFormats[i].Height,
                    tmpVideoFormats[i].TimeBaseNum, tmpVideoFormats[i].TimeBaseDen, tmpVideoFormats[i].AspectX,
                    tmpVideoFormats[i].AspectY);
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "AudioBitrate " + audioBitrate, "Converter");
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Duration in microsec" + TimeSpanToMicroSecsConverter.Convert(tmpDurations[i]), "Converter");
                // AddTitle and CalcBitrates errors are only traced, and the loop continues with
                // the next title.
                if (state != BDWriter.BDState.bdsNone)
                {
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "bitrateCalc.AddTitle error: " + state);
                }
            }

            state = bitrateCalc.CalcBitrates(cProps.BDMenuType);
            if (state != BDWriter.BDState.bdsNone)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "bitrateCalc.CalcBitrates error: " + state);
            }

            // The number of outputs comes from the calculator's MovieCount, not from the number of
            // inputs. Each output is a libx264 YUV420P format built from the calculated size,
            // aspect, time base and bitrate.
            for (int i = 0; i < bitrateCalc.MovieCount; i++)
            {
                Int32 Bitrate = 0;
                int Width = 0, Height = 0, FrameAspectX = 0, FrameAspectY = 0, TimeBaseDen = 0, TimeBaseNum = 0;

                bitrateCalc.GetTrackFormat(i, out Width, out Height, out Bitrate, out FrameAspectX, out FrameAspectY, out TimeBaseNum, out TimeBaseDen);

                var tmpVideo = (FormatCodecVideo)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DF87B62C-E1EA-4ABF-99A5-8176C0F258E1")));
                tmpVideo.CodecBSTR = "libx264";
                tmpVideo.Bitrate = Bitrate;
                tmpVideo.InitByFrameAspect(Width, Height, FrameAspectX, FrameAspectY);
                tmpVideo.TimeBaseNum = TimeBaseNum;
                tmpVideo.TimeBaseDen = TimeBaseDen;
                tmpVideo.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;
                CodecProfiles.VideoCodecPreset codecPreset = LoadCodecPreset(cProps);
                // Options whose PassIndex is 1 go into option slot 0. If several such options
                // exist, the last one is kept.
                foreach (var o in codecPreset.Options)
                {
                    if (o.PassIndex == 1)
                    {
                        tmpVideo[0] = o.Options;
                    }
                }
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "VideoBitrate " + Bitrate, "Converter");
                outputVideoFormats.Add(tmpVideo);
            }
            return bitrateCalc.Quality;
        }

        /// <summary>
        /// A single-title wrapper that never joins. The input lists are passed as argument values
        /// before the out assignments replace the locals, so the method still reads the one-element
        /// lists built here.
        /// </summary>
        public static BDWriter.BDQualityType OutputBDProperties(ConvertProperties cProps,
           FormatCodecAudio audioFormat, FormatCodecVideo videoFormat, out FormatCodecAudio outputAudioFormat,
            out FormatCodecVideo outputVideoFormat, TimeSpan duration)
        {
            var audioFormats = new System.Collections.Generic.List<FormatCodecAudio>();
            audioFormats.Add(audioFormat);

            var videoFormats = new System.Collections.Generic.List<FormatCodecVideo>();
            videoFormats.Add(videoFormat);

            List<TimeSpan> durations = new List<TimeSpan>();
            durations.Add(duration);

            var quality = OutputBDProperties(cProps, audioFormats, videoFormats, out audioFormats, out videoFormats, durations);

            outputAudioFormat = audioFormats[0];
            outputVideoFormat = videoFormats[0];
            return quality;
        }

        /// <summary>
        /// The summary line is written whenever the format is not null. The aspect and option-slot
        /// lines appear only when info tracing is enabled.
        /// </summary>
        public static void TraceWriteFormatVideo(FormatCodecVideo formatCodecvideo)
        {
            if (formatCodecvideo != null)
            {
                Trace.WriteLine("Codec string: "
                            + formatCodecvideo.CodecBSTR
                            + ", Codec ID: "
                            + formatCodecvideo.CodecID + ", "
                            + formatCodecvideo.Bitrate + " bps, "
                            + formatCodecvideo.FrameRate + " fps, "
                            + formatCodecvideo.Width + "x"
                            + formatCodecvideo.Height + ", "
                            + formatCodecvideo.PassCount
                            + " passcount"
                       , "Converter VideoFormat");
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo,
                    "FrameAspectX: " + formatCodecvideo.FrameAspectX, "Converter");
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo,
                    "FrameAspectY: " + formatCodecvideo.FrameAspectY, "Converter");
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo,
                    "Options[0]: " + formatCodecvideo[0], "Converter");
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo,
                    "Options[1]: " + formatCodecvideo[1], "Converter");
            }

        }

        /// <summary>
        /// The summary line is written whenever the format is not null. The language line is
        /// written only when info tracing is on and the language is not blank.
        /// </summary>
        public static void TraceWriteFormatAudio(FormatCodecAudio formatCodecAudio)
        {
            if (formatCodecAudio != null)
            {

                Trace.WriteLine(
                    "Codec string: "
                    + formatCodecAudio.CodecBSTR
                    + ", Codec ID: "
                    + formatCodecAudio.CodecID + ", "
                    + formatCodecAudio.Bitrate + " bps, "
                    + formatCodecAudio.SampleRate + " Hz, "
                    + formatCodecAudio.Channels + " ch, "
                    + formatCodecAudio.SampleFormat
                    , "Converter AudioFormat");
                if (!String.IsNullOrWhiteSpace(formatCodecAudio.Language))
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo,
                        "Language: " + formatCodecAudio.Language, "Converter");
            }
        }

        /// <summary>
        /// Copies recursively: the destination folder is created if missing, every file is copied,
        /// then each subfolder is copied the same way. File.Copy is called without overwrite, so a
        /// file already present at the destination makes it throw.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);
            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                File.Copy(file, dest);
            }
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }

        private void CreateHtmlIfNecessary(int index)
        {
            // HTML is generated only for the exact format strings "FLV" and "SWF". It uses the
            // output path and the chosen video width and height of that queue entry.
            if (m_ConvertProperties.CurrentFormat == "FLV" || m_ConvertProperties.CurrentFormat == "SWF")
            {
                var embedFlashGenerator = new EmbedFlashGenerator(m_SourceQueue[index].OutputPath);
                embedFlashGenerator.VideoWidth = m_SourceQueue[index].VideoFormat.Width;
                embedFlashGenerator.VideoHeight = m_SourceQueue[index].VideoFormat.Height;

                embedFlashGenerator.EditHtml(m_ConvertProperties.CurrentFormat);
            }
        }
    }
}
