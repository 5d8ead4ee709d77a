/*
 * Builds the converter's queue of output sources and provides the per-source helpers the
 * conversion run depends on. CreateSourceQueue clears m_SourceQueue and m_SizeInBytes, then
 * branches on the current format: DVD gets one disc source, Youtube and BD go to their own
 * builders, and every other format gets either one source per track or a single joined source,
 * each path returning an estimated output size. The Youtube builders split tracks longer than
 * MaxYoutubeVideoLength into parts by giving each part delete intervals, and in join mode they
 * pack consecutive short tracks into joined sources. SourceAcceleration times the chosen video
 * codec with and without hardware decoding, SetDXVA applies a manual DXVA choice to queued
 * sources, UpdateProgress maps a per-source percentage to overall progress, and CheckConvertErrors
 * shuts the run down once every queued source has failed. TRACE is defined so that the Trace calls
 * here are compiled in.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Threading;
using VideoConverter.ViewModels;
using VideoConverter.DataConverters;
using VideoConverter.ViewModels.MarkupExtensions;
using Common.Presets;
using Common.CodecProfiles;
using System.Windows.Forms;
using Common.PresetForm;
using Common.Customs;
using Common.Playlist;
using FMMediaSourceLib;
using FMEffectListLib;
using FMSubtitlesLib;
using FMTransformListLib;
using BDWriter;
using DVDAuthorComLib;

namespace VideoConverter.Models
{
    public partial class Converter
    {
        // media track type of video streams
        private const int MediaTrackTypeVideo = 16;

        /// <summary>
        /// Returns speed-test scores keyed first by whether the pass encoded with cuda.h264 and
        /// then by whether DXVA decoding was on. The false outer entry always exists. The true
        /// entry is added only for a single-pass libx264 or cuda.h264 format when CUDA is enabled
        /// in the options and the CUDA codec preset really is cuda.h264.
        /// </summary>
        private Dictionary<bool, Dictionary<bool, int>> SourceAcceleration(int sourceIndex, WelroTo.FormatCodecVideo videoFormat)
        {
            Trace.WriteLine("SourceAcceleration begin");

            // dictionary with results and acceleration status
            Dictionary<bool, Dictionary<bool, int>> results = new Dictionary<bool, Dictionary<bool, int>> { { false, new Dictionary<bool, int>() } };
            // Both inner keys are zeroed up front, so callers can read them even when the test is
            // cancelled or only one pass runs.
            results[false].Add(true, 0);
            results[false].Add(false, 0);

            // check cuda.h264 or libx264
            if ((videoFormat.CodecBSTR == "cuda.h264" || videoFormat.CodecBSTR == "libx264")
                && videoFormat.PassCount == 1 && m_Options.CUDAState == Options.CUDAStateEnum.Enable
                && LoadCodecPreset(true).CodecSTR == "cuda.h264")
            {
                // Only when this entry exists does the loop below run a second pass with the other
                // codec.
                results.Add(true, new Dictionary<bool, int> { { true, 0 }, { false, 0 } });
            }

            try
            {
                // Traces the track's own video format. A failure while reading it is swallowed so
                // that logging cannot stop the test.
                TraceWriteFormatVideo(Tracks[sourceIndex].MediaSource.GetTrackCodecFormat(MediaTrackTypeVideo, 0));
            }
            catch (Exception)
            {}

            // speed test for no acceleration and acceleration
            for (int k = 0; k < 2; ++k)
            {
                // Each pass builds its own speed test with the format as it stands at that moment,
                // which on the second pass is the swapped codec.
                var speedTest = (ValviNia.FMSpeedTest)(new ValviNia.FMSpeedTest());

                speedTest.SetTrackFormat(MediaTrackTypeVideo, 0, videoFormat);
                // Video and URL tracks are tested on their own media source, and every other track
                // kind uses the prepared source at the same index. PreparedTrackSources must
                // therefore line up with Tracks.
                if (Tracks[sourceIndex] is VideoTrack || Tracks[sourceIndex] is URLTrack)
                {
                    speedTest.SetSource(Tracks[sourceIndex].MediaSource);
                }
                else
                {
                    speedTest.SetSource(PreparedTrackSources[sourceIndex]);
                }

                // The mode is AUTO by default and GET_STAT when the whole job is shorter than
                // MinTotalDurationForSpeedTest. Otherwise it is UPDATE when this prepared source
                // is longer than MaxFileDurationForAutoSpeedTest. Reading Duration requires the
                // prepared source to be an FMMediaSourceLib.MediaSource.
                ValviNia.FM_SPEEDTEST_MODE testMode = ValviNia.FM_SPEEDTEST_MODE.FM_SPEED_AUTO;
                if (TotalDuration < MinTotalDurationForSpeedTest)
                {
                    testMode = ValviNia.FM_SPEEDTEST_MODE.FM_SPEED_GET_STAT;
                }
                else if ((PreparedTrackSources[sourceIndex] as FMMediaSourceLib.MediaSource).Duration > MaxFileDurationForAutoSpeedTest)
                {
                    testMode = ValviNia.FM_SPEEDTEST_MODE.FM_SPEED_UPDATE;
                }

                Trace.WriteLine("Input video:"); 
                try
                {
                    TraceWriteFormatVideo((PreparedTrackSources[sourceIndex] as FMMediaSourceLib.MediaSource).GetTrackCodecFormat(MediaTrackTypeVideo, 0));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Input video format read exception: " + ex);
                }

                Trace.WriteLine("Output video:");
                try
                {
                    TraceWriteFormatVideo(videoFormat);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Output video format read exception: " + ex);
                }
                Trace.WriteLine("Total duration: " + MicroSecsToTimeSpanConverter.Convert(TotalDuration));
                Trace.WriteLine("Current duration: " + MicroSecsToTimeSpanConverter.Convert((PreparedTrackSources[sourceIndex] as MediaSource).Duration));
                Trace.WriteLine("Test mode: " + testMode);

                Trace.WriteLine("Before speed test: " + DateTime.Now.TimeOfDay, "Converter");
                // The loop treats a negative Progress as the end of the test. It sleeps 100 ms and
                // pumps UI events on each turn, and while cancelling it keeps calling StopTest
                // until Progress drops below zero.
                speedTest.StartTest(testMode);
                while (speedTest.Progress >= 0)
                {
                    Thread.Sleep(100);
                    App.DoEvents();
                    if (m_State == OperationState.Cancelling)
                    {
                        speedTest.StopTest();
                    }
                }

                Trace.WriteLine("After speed test: " + DateTime.Now.TimeOfDay, "Converter");

                // A cancel returns whatever has been filled so far. If it happens on the second
                // pass, the format is left on the swapped codec.
                if (m_State == OperationState.Cancelling)
                {
                    return results;
                }
                int resultNoDXVA;
                int resultDXVA;
                // GetResults writes the score without DXVA first and the DXVA score second.
                speedTest.GetResults(out resultNoDXVA, out resultDXVA);
                Trace.WriteLine(" dxva: " + resultDXVA, videoFormat.CodecBSTR + ":");
                Trace.WriteLine(" no dxva: " + resultNoDXVA, videoFormat.CodecBSTR + ":");

                // The outer key follows the codec actually tested on this pass, not the pass
                // number, when a true entry exists; otherwise the false entry is used. The first
                // pass may therefore fill either the true or the false entry.
                results[videoFormat.CodecBSTR == "cuda.h264" && results.ContainsKey(true)][false] = resultNoDXVA;
                results[videoFormat.CodecBSTR == "cuda.h264" && results.ContainsKey(true)][true] = resultDXVA;

                // Without a CUDA entry a single pass is enough.
                if (!results.Keys.Contains(true))
                {
                    break;
                }
                // Swaps the codec and loads the matching preset's first option set into
                // videoFormat[0]. The swap also runs after the second pass, so a completed test
                // ends on the starting codec. For example, starting from libx264, pass 1 fills
                // results[false], the format switches to cuda.h264, pass 2 fills results[true],
                // and the format switches back to libx264.
                if (videoFormat.CodecBSTR == "libx264")
                {
                    videoFormat.CodecBSTR = "cuda.h264";
                    videoFormat[0] = LoadCodecPreset(true).Options[0].Options;
                }
                else if (videoFormat.CodecBSTR == "cuda.h264")
                {
                    videoFormat.CodecBSTR = "libx264";
                    videoFormat[0] = LoadCodecPreset(false).Options[0].Options;
                }
                else
                {
                    break;
                }
            }
            Trace.WriteLine("SourceAcceleration end");
            return results;
        }

        /// <summary>
        /// Does nothing unless DXVAStatus is Manual, so automatic DXVA handling is left untouched.
        /// </summary>
        private void SetDXVA(int index)
        {
            Trace.WriteLine("SetDXVA begin");

            if (m_Options.DXVAStatus != Options.DXVAStatusEnum.Manual)
            {
                Trace.WriteLine("SetDXVA end");
                return;
            }

            // With join and several tracks, every input feeds one output. Each video or URL track
            // that has a MediaSource gets the acceleration setting, and only the first queue
            // entry, the single joined source, records it.
            if (m_ConvertProperties.Join && Tracks.Count > 1)
            {
                // update source track format
                foreach (Track track in Tracks)
                {
                    if (track is VideoTrack || track is URLTrack)
                    {
                        if (track.MediaSource != null)
                        {
                            track.MediaSource.Acceleration = m_Options.UseDXVA ? FM_ACCELERATION.FM_ACCELERATION_ON : FM_ACCELERATION.FM_ACCELERATION_OFF;
                        }
                    }
                }
                m_SourceQueue[0].UseDXVA = m_Options.UseDXVA ? ProgressTextLineViewModel.CUDAState.Disable : ProgressTextLineViewModel.CUDAState.Enable;
            }
            else if (m_SourceQueue[index].Track is VideoTrack || m_SourceQueue[index].Track is URLTrack)
            {
                if (m_SourceQueue[index].Track.MediaSource != null)
                {
                    m_SourceQueue[index].Track.MediaSource.Acceleration = m_Options.UseDXVA ? FM_ACCELERATION.FM_ACCELERATION_ON : FM_ACCELERATION.FM_ACCELERATION_OFF;
                }
                m_SourceQueue[index].UseDXVA = m_Options.UseDXVA ? ProgressTextLineViewModel.CUDAState.Disable : ProgressTextLineViewModel.CUDAState.Enable;
            }
            Trace.WriteLine("SetDXVA end");
        }

        /// <summary>
        /// Returns true only on the call that moves the converter into Error because no queued
        /// source is in a state other than Error. An empty queue counts as all failed, because
        /// bCancel is never cleared. Returns false when the converter is already in Error, when any
        /// source has another state, or when cleanup throws; the exception is traced, and the state
        /// may already be Error by then.
        /// </summary>
        private bool CheckConvertErrors()
        {
            try
            {
                if (m_State != OperationState.Error)
                {
                    bool bCancel = true;
                    for (int k = 0; k < m_SourceQueue.Count; ++k)
                    {
                        if (m_SourceQueue[k].State != OperationState.Error)
                        {
                            bCancel = false;
                            break;
                        }
                    }

                    if (bCancel == true)
                    {
                        // The state and error code are set before cleanup, so a later call returns
                        // false even if cleanup below throws.
                        m_State = OperationState.Error;
                        m_Error = ErrorType.ConversionError;
                        RestoreTransformDeleteIntervals();
                        CloseURLTrackMediaSources();

                        if (m_Converter != null)
                        {
                            m_Converter.Close();
                        }

                        // Only DVD and BD runs delete the options' temp folder.
                        if (m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD")
                        {
                            m_Options.DeleteTempFolder();
                        }

                        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CheckConvertError function end", "Converter");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, "CheckConvertErrors Exception: " + ex.ToString(), "Converter");
            }

            return false;
        }

        /// <summary>
        /// Negative progress values are ignored, so the stored progress keeps its last value.
        /// </summary>
        private void UpdateProgress(int progress)
        {
            if (progress >= 0)
            {
                // Because && binds tighter than ||, this reads as (Join and not Youtube), or one
                // track with one queued source, or DVD, or BD. In those cases there is a single
                // progress line, and the reported percent is the overall progress.
                if (m_ConvertProperties.Join && m_ConvertProperties.CurrentFormat != "Youtube"
                    || ((TrackCount == 1 && m_SourceQueue.Count == 1)
                    || m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD"))
                {
                    m_Progress = progress;
                    m_SourceQueue[0].Percent = m_Progress;
                    ed(0);
                }
                else
                {
                    // Weights the current source by its duration against the whole job. For
                    // example, with a total of 300, 100 already converted, and a current source of
                    // 100 at 50%: 100 × (100 + 100 × 50 / 100) / 300 = 50%. The current source's
                    // own line gets the raw percent.
                    m_Progress = 100.0 * (m_ConvertedTracksDuration + (double)(m_SourceQueue[m_CurrentTrackIndex].Duration * progress) / 100.0) / m_TotalDuration;
                    m_SourceQueue[m_CurrentTrackIndex].Percent = progress;
                    ed(m_CurrentTrackIndex);
                }
            }
        }

        /// <summary>
        /// Creates list of converter sources and returns total size
        /// </summary>
        private double CreateSourceQueue()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateSourceQueue function begin", "Converter");

            // Resets the queue and size so that a rebuild does not add to a previous queue or
            // estimate.
            m_SourceQueue.Clear();
            m_SizeInBytes = 0.0;

            switch (m_ConvertProperties.CurrentFormat)
            {
                case "DVD":
                    {
                        ConvertSource source = new ConvertSource();
                        source.Name = m_ConvertProperties.DiscName;

                        // When saving to a folder that already exists, " (n)" is appended with the
                        // lowest unused n from 1 upward. For example, if "Disc" and "Disc (1)"
                        // exist, the result is "Disc (2)". Otherwise output goes to m_DVDPath,
                        // inside TempFolder when one is set.
                        if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
                        {
                            if (Directory.Exists(m_ConvertProperties.OutputPath))
                            {
                                int index = 1;
                                while (Directory.Exists(m_ConvertProperties.OutputPath + " (" + index + ")"))
                                {
                                    index ++;
                                }
                                source.OutputPath = m_ConvertProperties.OutputPath + " (" + index + ")";
                            }
                            else
                            {
                                source.OutputPath = m_ConvertProperties.OutputPath;
                            }
                        }
                        else
                        {
                            if (m_Options.TempFolder != null)
                                source.OutputPath = Path.Combine(m_Options.TempFolder, m_DVDPath);
                            else
                                source.OutputPath = m_DVDPath;
                        }

                        source.VideoFormat = m_ConvertProperties.DVDVideoFormat;
                        source.AudioFormat = m_ConvertProperties.DVDAudioFormat;

                        // prepare source queue according to join option
                        if (m_ConvertProperties.Join && TrackCount > 1)
                        {
                            CreateJoinSource(source);
                        }

                        m_SourceQueue.Add(source);

                        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateSourceQueue function end", "Converter");

                        // The DVD estimate is twice TotalDVDSize(), stored in m_SizeInBytes and
                        // also returned.
                        m_SizeInBytes = m_ConvertProperties.TotalDVDSize() * 2.0;
                        return m_SizeInBytes;
                    }
                case "Youtube":
                    {
                        return CreateYoutubeSourceQueue();
                    }
                case "BD":
                    {
                        BDWriter.BDQualityType BDQuality = BDWriter.BDQualityType.Auto;
                        // BD starts from Auto quality. The quality CreateBluraySourceQueue writes
                        // back is dropped here, and only the size is returned.
                        return CreateBluraySourceQueue(ref BDQuality);
                    }

            }

            // load preset and codec preset
            Preset priviousPreset = LoadPreset();
            // Both presets are loaded once and shared by every per-track source below.
            VideoCodecPreset codecPreset = LoadCodecPreset();

            // join handling
            if (m_ConvertProperties.Join && TrackCount > 1)
            {
                // Join produces one output whose name passes through UniqueFileNames. When
                // rewriting existing files is allowed, no directory is passed; otherwise
                // OutputDirectory is passed. The size then comes from CreateJoinSource.
                ConvertSource source = new ConvertSource();

                List<string> fileNames = new List<string>();
                fileNames.Add(m_ConvertProperties.OutputFileName);

                if (m_ConvertProperties.RewriteExistenedFile)
                {
                    fileNames = ConvertUploadManager.UniqueFileNames(fileNames, null, m_ConvertProperties);
                }
                else
                {
                    fileNames = ConvertUploadManager.UniqueFileNames(fileNames, m_ConvertProperties.OutputDirectory, m_ConvertProperties);
                }              

                source.Name = fileNames[0];
                source.OutputPath = Path.Combine(m_ConvertProperties.OutputDirectory, fileNames[0]);
                source.VideoCodecPreset = codecPreset;

                m_SourceQueue.Add(source);
                return CreateJoinSource(source);
            }

            // One queue entry per track. The duration is converted by
            // TimeSpanToMicroSecsConverter, and ContainsUnwantedSymbols edits the name in place
            // through ref.
            for (int i = 0; i < Tracks.Count; ++i)
            {
                ConvertSource source = new ConvertSource();

                source.Track = Tracks[i];
                source.Duration = TimeSpanToMicroSecsConverter.Convert(Tracks[i].Duration);
                source.Name = Tracks[i].Title;
                ContainsUnwantedSymbols(ref source.Name);
                source.OutputPath = Path.Combine(m_ConvertProperties.OutputDirectory, Tracks[i].OutputFileName);

                // A slideshow track is still queued, but its FillFormats size counts only when
                // UseSlideShow is set.
                if (UseSlideShow || source.Track != SlideShowTrack)
                {
                    m_SizeInBytes += FillFormats(priviousPreset, codecPreset, source);
                }

                source.VideoCodecPreset = codecPreset;

                m_SourceQueue.Add(source);
            }

            return m_SizeInBytes;
        }

        /// <summary>
        /// Gives each track a BD source, then asks OutputBDProperties for all output formats and
        /// the disc quality in one call, which it writes back through BDQuality. In the join path
        /// BDQuality keeps the value passed in, because the one-argument CreateJoinSource is used.
        /// </summary>
        private double CreateBluraySourceQueue(ref BDWriter.BDQualityType BDQuality)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateSourceQueue function begin", "Converter");

            m_SourceQueue.Clear();
            m_SizeInBytes = 0.0;

            // load preset and codec preset
            LoadPreset();
            LoadCodecPreset();

            if (m_ConvertProperties.Join && TrackCount > 1)
            {
                ConvertSource source = new ConvertSource();
                m_SourceQueue.Add(source);
                // Join yields one empty source, and UseSlideShow is forced on before
                // CreateJoinSource fills that source.
                UseSlideShow = true;
                return CreateJoinSource(source);
            }

            List<WelroTo.FormatCodecAudio> trackFormats = new List<WelroTo.FormatCodecAudio>();
            List<WelroTo.FormatCodecVideo> videoFormats = new List<WelroTo.FormatCodecVideo>();

            List<WelroTo.FormatCodecAudio> outputAudioFormats;
            List<WelroTo.FormatCodecVideo> outputVideoFormats;

            List<TimeSpan> durations = new List<TimeSpan>();

            for (int i = 0; i < Tracks.Count; ++i)
            {
                ConvertSource source = new ConvertSource();

                source.Track = Tracks[i];
                source.Duration = TimeSpanToMicroSecsConverter.Convert(Tracks[i].Duration);
                source.Name = Tracks[i].Title;
                ContainsUnwantedSymbols(ref source.Name);

                // Uses the same folder rule as DVD. It is recomputed for each track, but nothing
                // here creates the folder, so every source gets the same path.
                if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
                {
                    if (Directory.Exists(m_ConvertProperties.OutputPath))
                    {
                        int index = 1;
                        while (Directory.Exists(m_ConvertProperties.OutputPath + " (" + index + ")"))
                        {
                            index ++;
                        }
                        source.OutputPath = m_ConvertProperties.OutputPath + " (" + index + ")";
                    }
                    else
                    {
                        source.OutputPath = m_ConvertProperties.OutputPath;
                    }

                }
                else
                {

                    if (m_Options.TempFolder != null)
                        source.OutputPath = Path.Combine(m_Options.TempFolder, m_DVDPath);
                    else
                        source.OutputPath = m_DVDPath;
                }

                // trackFormats, videoFormats and durations stay indexed like Tracks.
                // OutputBDProperties returns its output lists in the same order, and they are read
                // back by i below.
                trackFormats.Add(Tracks[i].AudioFormat);

                // The input video format is built from the track's original size and sample
                // aspect, its frame rate as the time base, and its bitrate.
                WelroTo.FormatCodecVideo videoFormat = new WelroTo.FormatCodecVideo();
                videoFormat.InitBySampleAspect(Tracks[i].OriginalWidth, Tracks[i].OriginalHeight, Tracks[i].SampleAspectX, Tracks[i].SampleAspectY);
                videoFormat.TimeBaseNum = Tracks[i].FrameRate.TimeNum;
                videoFormat.TimeBaseDen = Tracks[i].FrameRate.TimeDen;
                videoFormat.Bitrate = Tracks[i].VideoBitrate;
                videoFormats.Add(videoFormat);
                durations.Add(Tracks[i].Duration);

                m_SourceQueue.Add(source);
            }

            BDQuality = OutputBDProperties(m_ConvertProperties, trackFormats, videoFormats, out outputAudioFormats, out outputVideoFormats, durations);

            for (int i = 0; i < Tracks.Count; ++i)
            {
                m_SourceQueue[i].VideoFormat = outputVideoFormats[i];
                m_SourceQueue[i].AudioFormat = outputAudioFormats[i];

                int videoBitrate = 0;
                // A source without an output video format is sized with a video bitrate of 0.
                if (m_SourceQueue[i].VideoFormat != null)
                {
                    videoBitrate = m_SourceQueue[i].VideoFormat.Bitrate;
                }

                if (UseSlideShow || m_SourceQueue[i].Track != SlideShowTrack)
                {
                    m_SizeInBytes += ConvertProperties.TotalSize(outputAudioFormats[i], videoBitrate, MicroSecsToTimeSpanConverter.Convert(m_SourceQueue[i].Duration));
                }
            }

            // The menu size depends on the menu type and on the number of queued sources.
            m_SizeInBytes += ConvertProperties.BDMenuSize(m_ConvertProperties.BDMenuType, m_SourceQueue.Count);
            return m_SizeInBytes;
        }

        // prepare sources and return size of video
        private double CreateYoutubeSourceQueue()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateYoutubeSourceQueue function begin", "Converter");

            m_SourceQueue.Clear();

            // join handling
            if (m_ConvertProperties.Join)
            {
                m_SizeInBytes = CreateYoutubeJoinSourceQueue();

                return m_SizeInBytes;
            }

            // load preset and codec preset
            Preset previousPreset = LoadPreset();
            VideoCodecPreset codecPreset = LoadCodecPreset();

            // One track may add several queue entries, so the size loop runs over m_SourceQueue
            // rather than Tracks.
            for (int i = 0; i < Tracks.Count; ++i)
            {
                CreateYoutubeSource(Tracks[i]);
            }            

            // Sizes
            for (int i = 0; i < m_SourceQueue.Count; ++i)
            {
                if (UseSlideShow || m_SourceQueue[i].Track != SlideShowTrack)
                {
                    // A FillFormats failure is traced and that source adds nothing, while the
                    // remaining sources are still sized.
                    try
                    {
                        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Fill formats for youtube (before)", "Converter");
                        m_SizeInBytes += FillFormats(previousPreset, codecPreset, m_SourceQueue[i]);
                        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Fill formats for youtube (after)", "Converter");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLineIf(App.ATraceSwitch.TraceError, ex.ToString());
                    }
                }
            }
            return m_SizeInBytes;
        }

        /// <summary>
        /// A track shorter than MaxYoutubeVideoLength becomes one source. A longer one becomes
        /// parts of at most that length, each covering the whole track with a DeleteInterval that
        /// removes everything outside its window, and all parts share a playlist named from the
        /// title. A track exactly at the limit takes the split branch and yields one part with no
        /// cuts.
        /// </summary>
        private void CreateYoutubeSource(Track track)
        {
            if (track.Duration < MaxYoutubeVideoLength)
            {
                ConvertSource s = new ConvertSource();
                s.Track = track;
                s.Name = track.Title;
                s.Duration = TimeSpanToMicroSecsConverter.Convert(track.Duration);
                ContainsUnwantedSymbols(ref s.Name);
                if (m_Options.TempFolder != null)
                {
                    s.OutputPath = Path.Combine(m_Options.TempFolder, track.OutputFileName);
                }
                else
                {
                    // Without a temp folder, the output path is only the cleaned name, with no
                    // folder or extension.
                    s.OutputPath = s.Name;
                }
                m_SourceQueue.Add(s);
            }
            else
            {
                string validName = VideoConverter.Models.Uploader.ValidPlaylistName(track.Title);

                // spanAll is the track's playable length. For video and DVD title tracks,
                // deleteInterval and spanOrigin come from the track's existing cuts and the
                // untrimmed source length. For other tracks no cuts apply and spanOrigin equals
                // spanAll.
                long spanCurr = TimeSpanToMicroSecsConverter.Convert(track.Duration);
                long spanAll = spanCurr;
                int currIndex = 1;
                long spanMax = TimeSpanToMicroSecsConverter.Convert(MaxYoutubeVideoLength);

                DeleteInterval deleteInterval = null;
                long spanOrigin = spanAll;
                if ((track is VideoTrack) || (track is DVDTitleTrack))
                {
                    var videoTrack = (VideoTrack)track;
                    deleteInterval = videoTrack.DeleteInterval;
                    spanOrigin = (videoTrack.MediaSource as MediaSourceFile).DurationOriginal;
                }

                // creating array of paths for multi-segment files
                if (deleteInterval == null)
                {
                    // Example with a length of 25 and a maximum of 10. Part 1 cuts 10–25. Part 2
                    // cuts 0–10 and 20–25. Part 3 cuts 0–20 and lasts 5. spanCurr then reaches −5
                    // and the loop ends.
                    while (spanCurr > 0L)
                    {
                        ConvertSource newSource = new ConvertSource();
                        newSource.Name = MiroVia.Part + " " + currIndex;
                        ContainsUnwantedSymbols(ref newSource.Name);
                        newSource.Track = track;
                        if (m_Options.TempFolder != null)
                        {
                            newSource.OutputPath = Path.Combine(m_Options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) + newSource.Name) + "." + m_ConvertProperties.CurFormatToExt;
                        }
                        else
                        {
                            newSource.OutputPath = Path.GetFileNameWithoutExtension(track.OutputFileName) + newSource.Name + "." + m_ConvertProperties.CurFormatToExt;
                        }
                        DeleteInterval newDelInterval = new DeleteInterval();
                        if (currIndex != 1)
                        {
                            long startSpan = spanAll - spanCurr;
                            newDelInterval.AddInterval(0L, startSpan);
                        }
                        if (spanCurr > spanMax)
                        {
                            long startEndSpan = spanAll - spanCurr + spanMax;
                            long endSpan = spanAll;
                            newDelInterval.AddInterval(startEndSpan, endSpan);
                            newSource.Duration = spanMax;
                        }
                        else
                        {
                            newSource.Duration = spanCurr;
                        }
                        newSource.DelInterval = newDelInterval;
                        newSource.Playlist = validName;
                        m_SourceQueue.Add(newSource);

                        // spanCurr can go negative on the last part. A length of exactly 20 with a
                        // maximum of 10 stops at 0 after two parts.
                        spanCurr -= spanMax;
                        currIndex++;
                    }
                }
                else
                {
                    // Positions are kept on two timelines: the untrimmed source and the result
                    // after the existing cuts. Each part copies the cuts, adds a head cut up to
                    // where the previous part ended, maps its start to the result timeline, adds
                    // spanMax, and maps that back to the source to find its end.
                    long endOnSource = 0L;
                    long startOnSource = 0L;
                    long endOnResult = 0L;

                    // create paths for sources
                    while (true)
                    {
                        ConvertSource newSource = new ConvertSource();
                        newSource.Name = MiroVia.Part + " " + currIndex;
                        ContainsUnwantedSymbols(ref newSource.Name);
                        newSource.Track = track;
                        if (m_Options.TempFolder != null)
                        {
                            newSource.OutputPath = Path.Combine(m_Options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) + newSource.Name) + "." + m_ConvertProperties.CurFormatToExt;
                        }
                        else
                        {
                            newSource.OutputPath = Path.GetFileNameWithoutExtension(track.OutputFileName) + newSource.Name + "." + m_ConvertProperties.CurFormatToExt;
                        }

                        DeleteInterval newDelInterval = deleteInterval.CreateCopy();

                        startOnSource = endOnSource;
                        if (currIndex != 1)
                        {
                            newDelInterval.AddInterval(0L, startOnSource);
                        }

                        long startOnResult = deleteInterval.Source2Result(startOnSource);
                        endOnResult = startOnResult + spanMax;

                        // Once the result end reaches spanAll, the part runs to the end of the
                        // source. Example: source 30 with 5–10 cut, so the result is 25, and a
                        // maximum of 10. If the mappings give source 15 for result 10 and source
                        // 25 for result 20, the parts end at source 15 and 25, and the third part
                        // lasts 25 − 20 = 5.
                        if (endOnResult >= spanAll)
                        {
                            endOnSource = spanOrigin;
                        }
                        else
                        {
                            endOnSource = deleteInterval.Result2Source(endOnResult);
                        }

                        if (endOnSource < spanOrigin)
                        {
                            newDelInterval.AddInterval(endOnSource, spanOrigin);
                            newSource.Duration = spanMax;
                        }
                        else
                        {
                            newSource.Duration = spanAll - startOnResult;
                        }

                        newSource.DelInterval = newDelInterval;
                        newSource.Playlist = validName;
                        m_SourceQueue.Add(newSource);

                        // The loop stops after the part that reaches the source's end.
                        if (!(endOnSource < spanOrigin))
                        {
                            break;
                        }
                        currIndex++;
                    }
                }
            }
        }

        /// <summary>
        ///  Calculates sizes for youtube tracks
        /// </summary>
        private double CreateYoutubeJoinSourceQueue()
        {
            // With no prepared sources it returns 0 before touching the queue.
            if (PreparedTrackSources.Count == 0)
                return 0;

            m_SourceQueue.Clear();

            WelroTo.FormatCodecAudio outputAudioFormat;
            WelroTo.FormatCodecVideo outputVideoFormat;
            Preset previousPreset = LoadPreset();
            VideoCodecPreset codecPreset = LoadCodecPreset();

            // One set of output formats is derived from TrackIndexForJoin's formats and then
            // adjusted by the presets. Every queued source is later given these same format
            // objects.
            TrackIndexForJoin(out outputVideoFormat, out outputAudioFormat);
            outputVideoFormat = OutputFormatVideo(previousPreset, codecPreset, outputVideoFormat);
            outputAudioFormat = OutputFormatAudio(previousPreset, outputAudioFormat);
            WelroTo.FormatFile outputFileFormat = OutputFormatFile(previousPreset);

            List<object> keys = visualisations.Keys.ToList();

            foreach (object key in keys)
            {
                // Each visualisation is initialised with the output video format and the preset of
                // the track at its key's position in PreparedTrackSources. That track must be an
                // AudioTrack.
                visualisations[key].Init(outputVideoFormat, 0, (Tracks[PreparedTrackSources.IndexOf(key)] as AudioTrack).VisualisationPreset);
            }

            // Grouping rules: a track at or over the limit, a track that exceeds the limit
            // together with its successor, and the last track are each handled alone by
            // CreateYoutubeSource, which may split them. Any other track starts a group of
            // consecutive tracks.
            for (int i = 0; i < Tracks.Count; ++i)
            {
                if (Tracks[i].Duration >= MaxYoutubeVideoLength)
                {
                    CreateYoutubeSource(Tracks[i]);
                    continue;
                }

                if (i < Tracks.Count - 1 && Tracks[i].Duration + Tracks[i + 1].Duration > MaxYoutubeVideoLength)
                {
                    CreateYoutubeSource(Tracks[i]);
                    continue;
                }

                if (i >= Tracks.Count - 1)
                {
                    CreateYoutubeSource(Tracks[i]);
                    continue;
                }

                TimeSpan tempSpan = Tracks[i].Duration;
                int beginIndex = i;
                int lastIndex = i + 1;

                // Grows the group while the total stays within the limit. Example with a limit of
                // 15 and tracks 5, 4, 3, 8: the sum goes 9, then 12, and adding 8 would make 20,
                // so tracks 0–2 are joined. Breaking at Tracks.Count avoids reading past the end.
                while (tempSpan + Tracks[lastIndex].Duration <= MaxYoutubeVideoLength)
                {
                    tempSpan += Tracks[lastIndex].Duration;
                    lastIndex++;

                    if (lastIndex == Tracks.Count)
                    {
                        break;
                    }
                }

                // lastIndex steps back to the last included track, and i jumps there so that the
                // loop's ++i continues after the group.
                lastIndex--;
                i = lastIndex;

                // The joined source's Track is the group's last track, whose OutputFileName names
                // the part below.
                MediaSourceJoin currSource = CreateJoin(outputVideoFormat, beginIndex, lastIndex);

                ConvertSource newSource = new ConvertSource();

                newSource.Duration = currSource.Duration;
                newSource.Track = Tracks[i];
                newSource.MediaSourceJoin = currSource;

                m_SourceQueue.Add(newSource);
            }

            // With exactly one queued source, it is named after its track's title and no playlist
            // is set. With several, every source in queue order is renamed to a part number,
            // replacing names set by CreateYoutubeSource, and gets the playlist from JoinTitle.
            if (m_SourceQueue.Count == 1)
            {
                m_SourceQueue[0].FormatFile = outputFileFormat;
                m_SourceQueue[0].AudioFormat = outputAudioFormat;
                m_SourceQueue[0].VideoFormat = outputVideoFormat;
                m_SourceQueue[0].Name = m_SourceQueue[0].Track.Title;
                ContainsUnwantedSymbols(ref m_SourceQueue[0].Name);
                if (m_Options.TempFolder != null)
                {
                    m_SourceQueue[0].OutputPath = Path.Combine(m_Options.TempFolder, m_SourceQueue[0].Track.OutputFileName);
                }
                else
                {
                    m_SourceQueue[0].OutputPath = m_SourceQueue[0].Name;
                }
            }
            else
            {
                for (int i = 0; i < m_SourceQueue.Count; ++i)
                {
                    m_SourceQueue[i].FormatFile = outputFileFormat;
                    m_SourceQueue[i].AudioFormat = outputAudioFormat;
                    m_SourceQueue[i].VideoFormat = outputVideoFormat;
                    m_SourceQueue[i].Name = MiroVia.Part + " " + (i+ 1);
                    ContainsUnwantedSymbols(ref m_SourceQueue[i].Name);
                    if (m_Options.TempFolder != null)
                    {
                        m_SourceQueue[i].OutputPath = Path.Combine(m_Options.TempFolder, Path.GetFileNameWithoutExtension(m_SourceQueue[i].Track.OutputFileName) + m_SourceQueue[i].Name) + "." + m_ConvertProperties.CurFormatToExt;
                    }
                    else
                    {
                        m_SourceQueue[i].OutputPath = Path.GetFileNameWithoutExtension(m_SourceQueue[i].Track.OutputFileName) + m_SourceQueue[i].Name + "." + m_ConvertProperties.CurFormatToExt;
                    }
                    m_SourceQueue[i].Playlist = VideoConverter.Models.Uploader.ValidPlaylistName(m_ConvertProperties.JoinTitle);
                }
            }

            // The size uses the shared output formats and the overall TotalDuration, not the
            // per-source durations.
            return ConvertProperties.TotalSize(outputAudioFormat, outputVideoFormat.Bitrate, m_ConvertProperties.TotalDuration);
        }

        /// <summary>
        /// Starts from Auto quality and discards any quality the other overload writes back, so
        /// only the size is returned.
        /// </summary>
        private double CreateJoinSource(ConvertSource source)
        {
            BDWriter.BDQualityType BDQuality = BDWriter.BDQualityType.Auto;
            return CreateJoinSource(source, ref BDQuality);
        }
    }
}
