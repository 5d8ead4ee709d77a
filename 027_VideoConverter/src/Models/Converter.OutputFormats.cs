/*
 * Builds the output container, audio and video formats for one conversion from a preset and the
 * source's own formats, estimates bitrates and the resulting file size, and drives pausing,
 * resuming, cancelling and progress reporting. FillFormats is the main path: it opens or reuses
 * the prepared source for a track, then calls OutputFormatFile, OutputFormatAudio and
 * OutputFormatVideo and stores the results on the ConvertSource. OutputFormatVideo in turn relies
 * on OutputFrameRate, OutputWidthHeight and OutputVideoBitrate, and FillFormats may then rescale
 * the bitrate with CorrectVideoBitrate before estimating total size. The chosen target format in
 * m_ConvertProperties.CurrentFormat steers many branches, and Pause, Resume and Cancel share
 * m_State, m_Timer, m_SourceQueue and m_CurrentTrackIndex.
 */
namespace VideoConverter.Models
{
    using VideoConverter.Presets;
    using FMTransformBaseLib;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Threading;
    using VideoConverter.Models.Preview;
    using VideoConverter.DataConverters;
    using VideoConverter.Properties;
    using ValviNia;
    using FMMediaSourceLib;
    using Common.CodecProfiles;
    using Common.Presets;
    using VideoConverter;
    using WelroTo;
    using System.Windows;
    using FMMediaPlayerLib;
    using Common;
    using VideoConverter.Models.Playlists;
    using System.Linq;
    using System.Text;
    using System.Windows.Media;
    using VideoConverter.Commands;

    public partial class Converter
    {
        /// <summary>
        /// Gives a lower bound for video bitrate: a quadratic in the geometric mean side of the
        /// frame, scaled by a frame rate factor. For 1920x1080, d is 1440 and the base is about
        /// 2,342,345. At 30 fps that base is returned unchanged, at 15 fps it is multiplied by
        /// 0.75, and at 60 fps it is doubled.
        /// </summary>
        public static int MinVideoBitrate(int width, int height, double framerate)
        {
            const double x1 = 0.000994186435778;
            const double k1 = 0.19499989879073;
            const double b1 = 0;

            // The square root of the area stands in for one side, so frames of equal area get the
            // same bound whatever their shape.
            double d = Math.Sqrt(width * height);
            double br = (x1 * d * d + k1 * d + b1) * 1000;
            int res = (int)br;
            // Below 30 fps the factor is 1 minus ((fps - 30) / 30) squared, so it falls towards
            // zero as the rate nears 0 and reaches 0 at exactly 0 fps.
            if (framerate < 30)
            {
                double t = (framerate - 30) / 30;
                double k = Math.Pow(t, 2);
                res = (int)((1 - k) * br);
            }
            else if (framerate > 30)
            {
                // Above 30 fps the same squared term is added instead, so 90 fps gives a factor of
                // 5.
                double t = (framerate - 30) / 30;
                double k = Math.Pow(t, 2);
                res = (int)((1 + k) * br);
            }
            return res;
        }
        /// <summary>
        /// Picks the preset's fixed bitrate when it has one, or else estimates one from the frame
        /// size and rate with the codec's formula. The result is then raised to at least
        /// MinVideoBitrate and the preset minimum, and finally capped at the codec maximum, so the
        /// cap wins if the two conflict.
        /// </summary>
        public static int OutputVideoBitrate(Preset preset, int width, int height, double framerate)
        {
            // bitrate by preset
            int res = -1;
            // The floor is worked out first because it is used whichever branch sets the bitrate
            // below.
            int videoBitrateMin = MinVideoBitrate(width, height, framerate);
            // The codec is looked up from the preset's profile, with the CUDA option taken into
            // account, and may be null; then no formula runs and no cap applies.
            VideoCodec codec = Presets.VideoCodecManager.VideoCodecByCodecSTR(Presets.VideoCodecSTR(preset.Video.CodecProfile, Options.CreateOptions().UseCUDA));
            // A positive preset bitrate is used as given, still subject to the floor and cap
            // below.
            if (preset.Video.Bitrate.Value > 0)
            {
                res = (int)(preset.Video.Bitrate.Value);
            }
            else
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CalculateVideoBitrate: width = " + width.ToString() + "   height = " + height.ToString() + "   framerate = " + framerate.ToString());
                if (codec != null)
                {
                    // The codec chooses its own formula number, and any value other than 1 uses
                    // the diagonal formula.
                    switch (codec.BitrateFormulaNum)
                    {
                        // Diagonal times 2000, scaled by the square root of fps over 24: 1920x1080
                        // at 24 fps gives about 4,405,814.
                        default:
                            //0
                            res = (int)(Math.Sqrt(width * width + height * height) * 2000 * Math.Sqrt(framerate / (float)24));
                            break;
                        case 1:
                            // The quadratic below has its lowest point near a side of 79.4, so the
                            // side is held at 79 or more; smaller frames then get about 857,625
                            // rather than climbing back up the left branch. For 1920x1080 the
                            // result is about 24,996,893.
                            double maxSide = Math.Max(Math.Sqrt(width * height), 79);
                            res = ((int)((13.04 * maxSide * maxSide) - (2071.34 * maxSide) + 939878.7));
                            break;
                    }
                }
            }
            //not greater than codec allows
            res = Math.Max(Math.Max(videoBitrateMin, preset.Video.Bitrate.Min), res);
            // When neither a preset bitrate nor a codec is available, res is still -1 here after
            // the line above raises it to the floor.
            if (codec != null && codec.MaxBitrate>0) res = Math.Min(codec.MaxBitrate, res);
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "VideoBitrate = " + res.ToString());
            return res;
        }

        /// <summary>
        /// Fills not all converter formats. IOverlayParam, IVideoFilterParam, IOutput (filename, formats), IAttachedPictures, ISubtitle and chapters are swapped
        /// </summary>
        /// <returns>Output file size</returns>
        private double FillFormats(Preset preset, VideoCodecPreset codecPreset, ConvertSource source)
        {
            // The returned size comes from the output audio format and the final video bitrate
            // over the source duration.
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "FillFormats function begin", "Converter");
            double totalSize = 0;

            Track track = source.Track;
            // Prepared sources are cached by the track's position in Tracks, so a second call for
            // the same track reuses the opened source.
            int index = Tracks.IndexOf(source.Track);
            MediaSource mediaSource;
            if (PreparedTrackSources[index] != null)
            {
                mediaSource = PreparedTrackSources[index] as MediaSource;
            }
            else
            {
                // The track is passed as a SlideShowTrack, which the as operator turns into null
                // for any other kind of track.
                PreparedTrackSources[index] = OpenEditedSource(track as SlideShowTrack, preset);
                mediaSource = PreparedTrackSources[index] as MediaSource;
            }

            //output FormatFile
            FormatFile inputFormatFile = null;
            // Only file sources give an input container format, whose tags are carried over into
            // the output file.
            if (track.MediaSource is MediaSourceFile)
            {
                inputFormatFile = (track.MediaSource as MediaSourceFile).GetFormat() as FormatFile;
            }
            FormatFile ff = OutputFormatFile(preset, inputFormatFile);
            if (ff != null)
            {
                source.FormatFile = ff;
            }

            //output FormatAudio
            FormatCodecAudio formatAudio = (FormatCodecAudio)mediaSource.GetTrackCodecFormat(32, 0);

            if (formatAudio == null)
            {
                // A silent track is only added for MP3 output, or for Sony output with the
                // h264_psp profile, so those outputs still get an audio track.
                bool needSilenceTrack = false;
                if (m_ConvertProperties.CurrentFormat == "MP3")
                    needSilenceTrack = true; //to make a good audio track to convert to mp3
                else if (m_ConvertProperties.CurrentFormat == "Sony" && preset.Video != null && preset.Video.CodecProfile == "h264_psp")
                    needSilenceTrack = true;

                if (needSilenceTrack)
                {
                    Guid guid = new Guid("6B71CC33-C2A8-4F11-8661-EA31A6C113D8");

                    MediaSource audioSource = mediaSource;
                    // The COM class registered under this CLSID is created to produce silence
                    // lasting as long as the source.
                    MediaSourceAudioSilence silenceAudio = Activator.CreateInstance(Type.GetTypeFromCLSID(guid)) as MediaSourceAudioSilence;
                    silenceAudio.DurationOriginal = audioSource.Duration;
                    // A sync reader source can take the silent track directly; any other source is
                    // wrapped in a new sync reader together with its video track.
                    if (audioSource is MediaSourceSyncReader)
                    {
                        (audioSource as MediaSourceSyncReader).AddTrack(32, 0, silenceAudio, 0);
                    }
                    else
                    {
                        guid = new Guid("44957D10-42CD-4EE6-8F56-B2A151F26EBB");
                        MediaSourceSyncReader multiMediaSource = Activator.CreateInstance(Type.GetTypeFromCLSID(guid)) as MediaSourceSyncReader;
                        multiMediaSource.AddTrack(MediaTrackTypeVideo, 0, mediaSource, 0);
                        multiMediaSource.AddTrack(32, 0, silenceAudio, 0);
                        audioSource = multiMediaSource as MediaSource;
                    }
                    // In the sync reader case the silent track was added to mediaSource itself, so
                    // reading the audio format again picks up that track.
                    formatAudio = (FormatCodecAudio)mediaSource.GetTrackCodecFormat(32, 0);
                }
            }

            // The output audio format may be null, for example when the preset has no audio part,
            // and the size estimate below then takes that null format.
            FormatCodecAudio fa = OutputFormatAudio(preset, formatAudio);
            source.AudioFormat = fa;

            FormatCodecVideo formatVideo = null;
            // Video formats are only built when the output is not MP3 and the preset has a video
            // part; otherwise the source's video format is cleared.
            if ((m_ConvertProperties.CurrentFormat != "MP3") && (preset.Video != null))
            {
                FormatCodecVideo inputVideoFormat = null;
                // The input video format is only read when the preset names a codec or the target
                // is Youtube; left null, OutputFormatVideo falls back to a default size.
                if (!String.IsNullOrWhiteSpace(Presets.VideoCodecSTR(preset.Video.CodecProfile, Options.CreateOptions().UseCUDA)) || (m_ConvertProperties.CurrentFormat == "Youtube"))
                {
                    inputVideoFormat = (FormatCodecVideo)mediaSource.GetTrackCodecFormat(MediaTrackTypeVideo, 0);
                }
                int srcWidth = 0;
                int srcHeight = 0;
                int srcAspectX = 0;
                int srcAspectY = 0;
                if (inputVideoFormat != null)
                {
                    // The original size and aspect are saved here so they can be put back after
                    // the temporary changes below.
                    srcWidth = inputVideoFormat.Width;
                    srcHeight = inputVideoFormat.Height;
                    srcAspectX = inputVideoFormat.FrameAspectX;
                    srcAspectY = inputVideoFormat.FrameAspectY;

                    if (track is VideoTrack)
                    {
                        FM_TRANSFORM_ROTATE rt = ((VideoTrack)track).RotateMode;
                        // Rotations by 90 and 270 degrees, and the two further mode values listed,
                        // swap width with height and aspect X with aspect Y, so the output is
                        // sized for the turned picture.
                        switch (rt)
                            {
                                case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_90_DEG:
                                case FM_TRANSFORM_ROTATE.FM_TRANSFORM_ROTATE_270_DEG:
                                case (FM_TRANSFORM_ROTATE)18:
                                case (FM_TRANSFORM_ROTATE)34:
                                    inputVideoFormat.InitByFrameAspect(srcHeight, srcWidth, srcAspectY, srcAspectX);
                                    break;
                            }
                    }
                    else if (track is SlideShowTrack)
                    {
                        // A slideshow is sized from the slideshow dimensions with square pixels
                        // rather than from the source picture.
                        inputVideoFormat.InitBySampleAspect(SlideShowWidth, SlideShowHeight, 1, 1);
                    }
                    else if (track is AudioTrack && (track as AudioTrack).IsImageVisualisation)
                    {
                        // An oversized picture is scaled down first by width and then by height,
                        // keeping its shape with integer division, so one twice the width limit
                        // ends up with both sides halved.
                        if (srcWidth > HDWidth) 
                        {
                            srcHeight = srcHeight * HDWidth / srcWidth;
                            srcWidth = HDWidth; 
                        }

                        if (srcHeight > HDHeight) 
                        { 
                            srcWidth = srcWidth * HDHeight / srcHeight;
                            srcHeight = HDHeight; 
                        }
                        inputVideoFormat.InitBySampleAspect(srcWidth, srcHeight, 1, 1);
                    }
                }
                // The output format is derived from the input format as adjusted above.
                formatVideo = OutputFormatVideo(preset, codecPreset, inputVideoFormat);
                //set original video width and height
                if (inputVideoFormat != null)
                {
                    // The saved size and aspect are put back on the input format object, but only
                    // when all four were non-zero, so a missing aspect does not overwrite it with
                    // zeros.
                    if (srcWidth != 0 && srcHeight != 0 && srcAspectX != 0 && srcAspectY != 0)
                    {
                        inputVideoFormat.InitByFrameAspect(srcWidth, srcHeight, srcAspectX, srcAspectY);
                    }
                }
                // For an audio track without an image, the visualisation for this source is set up
                // with the output video format, and a single pass is forced.
                if (track is AudioTrack && !(track as AudioTrack).IsImageVisualisation)
                {
                    visualisations[mediaSource].Init(formatVideo, 0, visualisations[mediaSource].GetActivePreset());
                    formatVideo.PassCount = 1;
                    
                }
                if (formatVideo != null)
                {
                    source.VideoFormat = formatVideo;
                    // A correctness factor of exactly 1 leaves the estimated bitrate as it is; any
                    // other value rescales it to approach a target size.
                    if (m_ConvertProperties.CorrectnessFileSizeFactor != 1)
                    {
                        CorrectVideoBitrate(preset, formatVideo, fa, MicroSecsToTimeSpanConverter.Convert(source.Duration), 0);
                    }
                }
            }
            else
            {
                source.VideoFormat = null;
            }

            // totalSize is 0 at this point, so the estimate is always made from the final audio
            // format and video bitrate.
            if (totalSize == 0)
            {
                totalSize = ConvertProperties.TotalSize(fa, formatVideo != null ? formatVideo.Bitrate : 0, MicroSecsToTimeSpanConverter.Convert(source.Duration));
            }

            return totalSize;
        }

        /// <summary>
        /// Returns the audio bitrate to use in file size estimates: for lossless codecs it is
        /// computed from rate, sample size and channels, and for lossy ones it is the format's own
        /// bitrate. A null format gives 0.
        /// </summary>
        public static int AudioBitrateForFileSize(FormatCodecAudio formatAudio)
        {
            int fileSizeBitrate = 0;
            if (formatAudio != null)
            {
                if (m_AudioProfileManager.isLossless(Presets.AudioCodecSTRForAudioManager(formatAudio.CodecBSTR)))
                {
                    switch (formatAudio.CodecBSTR)
                    {
                        case "pcm_u8":
                            // PCM bitrate is the sample rate times bits per sample times channels:
                            // 44100 Hz 16-bit stereo gives 1,411,200.
                            fileSizeBitrate = formatAudio.SampleRate * 8 * formatAudio.Channels;
                            break;
                        case "pcm_s16le":
                            fileSizeBitrate = formatAudio.SampleRate * 16 * formatAudio.Channels;
                            break;
                        case "pcm_s24le":
                            fileSizeBitrate = formatAudio.SampleRate * 24 * formatAudio.Channels;
                            break;
                        case "pcm_s32le":
                            fileSizeBitrate = formatAudio.SampleRate * 32 * formatAudio.Channels;
                            break;
                        case "flac":
                            // FLAC is counted as about 10.77 bits per sample per channel, so 44100
                            // Hz stereo gives 949,914.
                            fileSizeBitrate = (int)(formatAudio.SampleRate * 10.77 * formatAudio.Channels);
                            break;
                        case "WMMEDIASUBTYPE_WMAudio_Lossless":
                            // Three quarters of the uncompressed rate is used, which keeps the
                            // estimate above zero.
                            fileSizeBitrate = (int)(formatAudio.SampleRate * SampleFormatToInt(formatAudio.SampleFormat) * formatAudio.Channels * 0.75);//just not to get zero
                            break;
                        default:
                            // Other lossless codecs take the bits per sample from the format's
                            // sample format.
                            fileSizeBitrate = formatAudio.SampleRate * SampleFormatToInt(formatAudio.SampleFormat) * formatAudio.Channels;
                            break;
                    }
                }
                else
                {
                    fileSizeBitrate = formatAudio.Bitrate;
                }
            }
            return fileSizeBitrate;
        }

        /// <summary>
        /// Creates a new container format, taking the preset's format name or mp4 when that is null
        /// or empty, and copies the album, artist, author, title, track and year tags from the
        /// input file when there is one.
        /// </summary>
        private FormatFile OutputFormatFile(Preset preset, FormatFile inputFormatFile)
        {
            Guid guid = new Guid("EAE6BDD0-FCFC-43AC-8D71-C80EF67CA956");

            FormatFile outputFormatFile = Activator.CreateInstance(Type.GetTypeFromCLSID(guid)) as FormatFile;
            if (preset.FormatFile.Format != "" && preset.FormatFile.Format != null)
                outputFormatFile.FormatBSTR = preset.FormatFile.Format;
            else
                outputFormatFile.FormatBSTR = "mp4";

            outputFormatFile.Comment = "www.dravoto.com";
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Format: " + outputFormatFile.FormatBSTR, "Converter");
            
            if (inputFormatFile != null)
            { 
                outputFormatFile.Album = inputFormatFile.Album;
                outputFormatFile.Artist = inputFormatFile.Artist;
                outputFormatFile.Author = inputFormatFile.Author;
                outputFormatFile.Title = inputFormatFile.Title;
                outputFormatFile.Track = inputFormatFile.Track;
                outputFormatFile.Year = inputFormatFile.Year;
            }
            return outputFormatFile;
        }

        /// <summary>
        /// For several candidate inputs, OutputSize chooses which one to build from, and its
        /// position is passed back in index; the width and height it returns are not used here. MP3
        /// output has no video, so null is returned with index 0.
        /// </summary>
        public FormatCodecVideo OutputFormatVideo(Preset preset, VideoCodecPreset codecPreset, List<FormatCodecVideo> inputFormatVideoList, out int index)
        {
            index = 0;
            if (m_ConvertProperties.CurrentFormat == "MP3")
            {
                return null;
            }
            else
            {
                int width, height;
                index = OutputSize(inputFormatVideoList, out width, out height);
                return OutputFormatVideo(preset, codecPreset, inputFormatVideoList[index]);
            }
        }
        /// <summary>
        /// Builds the video output format from the preset, the codec preset and an optional input
        /// format. It returns null when the preset has no video part.
        /// </summary>
        public FormatCodecVideo OutputFormatVideo(Preset preset, VideoCodecPreset codecPreset, FormatCodecVideo inputFormatVideo)
        {
            if (preset.Video == null) return null;

            Guid guid = new Guid("DF87B62C-E1EA-4ABF-99A5-8176C0F258E1");
            FormatCodecVideo outputFormatVideo = Activator.CreateInstance(Type.GetTypeFromCLSID(guid)) as FormatCodecVideo;
            
            int width = 0, height = 0;
            // With no input format, a blank one is created with a 1/25 time base and a default
            // size of 640x360 for Youtube, or 1920x1080 for anything else.
            if (inputFormatVideo == null)
            {
                inputFormatVideo = Activator.CreateInstance(Type.GetTypeFromCLSID(guid)) as FormatCodecVideo;
                if (m_ConvertProperties.CurrentFormat == "Youtube")
                {
                    width = 640;
                    height = 360;
                }
                else
                {
                    width = 1920;
                    height = 1080;
                }
                inputFormatVideo.TimeBaseNum = 1;
                inputFormatVideo.TimeBaseDen = 25;
            }
            else
            {
                width = inputFormatVideo.Width;
                height = inputFormatVideo.Height;
                // With a known frame aspect, the stored size is widened to the display shape:
                // 720x576 at 16:9 becomes 1024x576. A taller than wide aspect instead sets the
                // height from the width.
                if (inputFormatVideo.FrameAspectX > 0 && inputFormatVideo.FrameAspectY > 0)
                {
                    if (width < height * inputFormatVideo.FrameAspectX / inputFormatVideo.FrameAspectY)
                    {
                        width = height * inputFormatVideo.FrameAspectX / inputFormatVideo.FrameAspectY;
                    }
                    else if (inputFormatVideo.FrameAspectY > inputFormatVideo.FrameAspectX)
                    {
                        height = width * inputFormatVideo.FrameAspectY / inputFormatVideo.FrameAspectX;
                    }
                }
            }

            // codec
            string codec = ""; ;
            
            codec = Presets.VideoCodecSTR(preset.Video.CodecProfile, Options.CreateOptions().UseCUDA);

            // A blank codec string from the preset falls back to libxvid.
            if (!String.IsNullOrWhiteSpace(codec)) outputFormatVideo.CodecBSTR = codec;
            else outputFormatVideo.CodecBSTR = "libxvid";

            // pass count
            if (m_ConvertProperties.CurrentFormat == "BD")
            {
                outputFormatVideo.PassCount = 1;
            }
            else if (codecPreset.PassCount > 0)
            {
                outputFormatVideo.PassCount = codecPreset.PassCount;
            }
            else if ((outputFormatVideo.CodecBSTR == "libx264") || (outputFormatVideo.CodecBSTR == "vc1") || (outputFormatVideo.CodecBSTR == "mpeg4"))
            {
                // libx264, vc1 and mpeg4 default to two passes, but use one when a single track or
                // a joined output has a visualisation for every track.
                outputFormatVideo.PassCount = 2;
                if (((TrackCount == 1) || (m_ConvertProperties.Join)) && (visualisations.Count == TrackCount))
                {
                    outputFormatVideo.PassCount = 1;
                }
            }
            else
            {
                outputFormatVideo.PassCount = 1;
            }

            //Video codec additional options
            foreach (VideoCodecOptions option in codecPreset.Options)
            {
                // Pass indexes in the options are 1-based, so options for pass 1 go into slot 0.
                outputFormatVideo[option.PassIndex - 1] = option.Options;
            }

            // frame rate
            FrameRateStruct inputFrameRate = new FrameRateStruct();
            // The output frame rate is derived from the input time base, which is the 1/25 default
            // when there was no input format.
            inputFrameRate.TimeNum = inputFormatVideo.TimeBaseNum;
            inputFrameRate.TimeDen = inputFormatVideo.TimeBaseDen;

            FrameRateStruct outputFrameRate;
            OutputFrameRate(preset, inputFrameRate, out outputFrameRate);
            outputFormatVideo.TimeBaseDen = outputFrameRate.TimeDen;
            outputFormatVideo.TimeBaseNum = outputFrameRate.TimeNum;

            // pixel format
            outputFormatVideo.PixelFormat = FM_PixelFormat.FM_PIX_FMT_YUV420P;

            // output size
            if ((width == 0) || (height == 0))
            {
                width = 1920;//HD
                height = 1080;
            }
            int outputWidth, outputHeight;
            OutputWidthHeight(preset, width, height, out outputWidth, out outputHeight);
            // Output is always set up with square pixels at the computed size.
            outputFormatVideo.InitBySampleAspect(outputWidth, outputHeight, 1, 1);

            // bitrate
            outputFormatVideo.Bitrate = OutputVideoBitrate(preset, outputWidth, outputHeight, outputFormatVideo.FrameRate);

            TraceWriteFormatVideo(outputFormatVideo);
            return outputFormatVideo;
        }
        /// <summary>
        /// Rescales the video bitrate so the estimated file size moves towards a target, then
        /// clamps it between the preset minimum and a maximum and stores it on the format. It
        /// returns 0 without changing anything when there is no video format or the codec is
        /// unknown.
        /// </summary>
        public int CorrectVideoBitrate(Preset preset, FormatCodecVideo outputFormatVideo, FormatCodecAudio outputFormatAudio, TimeSpan duration, int maxVideoBitrate = 0)
        {
            if (outputFormatVideo == null) return 0;

            double totalFileSize = ConvertProperties.TotalSize(outputFormatAudio, (outputFormatVideo != null) ? outputFormatVideo.Bitrate : 0, duration);
            VideoCodec videoCodec = Presets.VideoCodecManager.VideoCodecByCodecSTR(Presets.VideoCodecSTR(preset.Video.CodecProfile, Options.CreateOptions().UseCUDA));
            if (videoCodec == null) return 0;

            // A maximum of 0 means none was passed in: the codec maximum is used, tightened by a
            // positive preset maximum; when only the preset has one, that value is used.
            if (maxVideoBitrate == 0)
            {
                maxVideoBitrate = videoCodec.MaxBitrate;
                if (preset.Video.Bitrate.Max > 0)
                {
                    if (maxVideoBitrate > 0)
                        maxVideoBitrate = Math.Min(maxVideoBitrate, preset.Video.Bitrate.Max);
                    else
                        maxVideoBitrate = preset.Video.Bitrate.Max;
                }
            }

            //if many tracks and no Join is selected - totalFileSize must equal of target file size
            if ((Tracks.Count > 1) && (!m_ConvertProperties.Join))
            {
                // In a batch of separate outputs, the size is blended with the size at one end of
                // the bitrate range, weighted by the batch factor. With a weight of 0.25, a
                // current size of 100 and a size of 200 at maximum bitrate, the result is 175.
                double totalFileSizeMax, totalFileSizeMin;
                if (m_ConvertProperties.CorrectnessFileSizeFactor>1)
                {
                    totalFileSizeMax = ConvertProperties.TotalSize(outputFormatAudio, maxVideoBitrate, duration);
                    totalFileSize = totalFileSize * m_ConvertProperties.CorrectnessBatchSizeFactor + totalFileSizeMax * (1 - m_ConvertProperties.CorrectnessBatchSizeFactor);
                } else
                {
                    // With a file size factor of 1 or less, the blend is taken towards the size at
                    // MinVideoBitrate for the output's own size and rate.
                    int videoBitrateMin = MinVideoBitrate(outputFormatVideo.Width, outputFormatVideo.Height, outputFormatVideo.FrameRate);
                    totalFileSizeMin = ConvertProperties.TotalSize(outputFormatAudio, videoBitrateMin, duration);
                    totalFileSize = totalFileSizeMin * m_ConvertProperties.CorrectnessBatchSizeFactor + totalFileSize * (1 - m_ConvertProperties.CorrectnessBatchSizeFactor);
                }
            }
            else
            {
                // For a single or joined output the size is scaled directly: a factor of 1.5 turns
                // 100 into 150.
                totalFileSize = totalFileSize * m_ConvertProperties.CorrectnessFileSizeFactor;
            }
            // The target size is turned back into a video bitrate, given the audio format and the
            // duration.
            long newVideoBitrate = ConvertProperties.VideoBitrate(outputFormatAudio, totalFileSize, duration);

            //not to set bitrate greater than max allowed by preset
            newVideoBitrate = Math.Max(preset.Video.Bitrate.Min, newVideoBitrate);
            // The maximum is applied after the minimum, so it wins if the preset minimum is higher
            // than the maximum.
            if (maxVideoBitrate > 0) newVideoBitrate = Math.Min(maxVideoBitrate, newVideoBitrate);

            outputFormatVideo.Bitrate = (int)newVideoBitrate;
            return outputFormatVideo.Bitrate;
        }

        //this function does not fit for mpeg2, vidx, avc1 and probably wm7
        public static void CorrectWidthHeihgtToBitrate(int aspectX, int aspectY, double framerate, int bitrate, out int outputWidth, out int outputHeight)
        {
            
            // Any aspect width of 7 or below, or a non-positive rate, takes the aspect numbers as
            // the size itself. Either way the size is then rounded to even numbers.
            if (framerate > 0 && aspectX > 7 && aspectY>0)
            {
                // This reverses the default diagonal bitrate formula used in OutputVideoBitrate.
                // At 4,000,000 bps, 24 fps and a 16:9 aspect, the diagonal is 2000, one aspect
                // unit is about 108.9, and the size comes out near 1743x980 before rounding.
                double sideAB = bitrate * Math.Sqrt(24 / framerate) / 2000 / Math.Sqrt(aspectX * aspectX + aspectY * aspectY);
                outputWidth = (int)(sideAB * aspectX);
                outputHeight = (int)(sideAB * aspectY);
            }
            else
            {
                outputWidth = aspectX;
                outputHeight = aspectY;
            }
            outputWidth = SetMultiple(outputWidth, 2, 0, 0);
            outputHeight = SetMultiple(outputHeight, 2, 0, 0);
            
        }

        /// <summary>
        /// Returns null unless there is both an input audio format and an audio part in the preset.
        /// The codec comes from the preset; failing that the input codec ID is kept, and libmp3lame
        /// is used when the input has none.
        /// </summary>
        public static FormatCodecAudio OutputFormatAudio(Preset preset, FormatCodecAudio inputFormatAudio)
        {
            FormatCodecAudio outputFormatAudio = null;
            if ((inputFormatAudio != null) && (preset.Audio != null))
            {
                Guid guid = new Guid("56199E11-B614-4FA6-844D-CE10A9C43DE2");

                outputFormatAudio = Activator.CreateInstance(Type.GetTypeFromCLSID(guid)) as FormatCodecAudio;
                if (preset.Audio.CodecSTR != null && preset.Audio.CodecSTR != "")
                {
                    outputFormatAudio.CodecBSTR = preset.Audio.CodecSTR;
                }
                else if (inputFormatAudio != null)
                {
                    if(inputFormatAudio.CodecID!=FM_CODEC_ID.CODEC_ID_NONE)
                        outputFormatAudio.CodecID = inputFormatAudio.CodecID;
                    else
                        outputFormatAudio.CodecBSTR = "libmp3lame";
                }
                else
                {
                    outputFormatAudio.CodecBSTR = "libmp3lame";
                }
                // A blank input language is not copied, so the output keeps whatever language its
                // new format object starts with.
                if (!String.IsNullOrWhiteSpace(inputFormatAudio.Language)) outputFormatAudio.Language = inputFormatAudio.Language;

                // The order matters: sample rate depends on the channel count, sample size on
                // both, and bitrate on all three.
                outputFormatAudio.Channels = OutputChannels(preset, inputFormatAudio);
                outputFormatAudio.SampleRate = OutputSampleRate(preset, inputFormatAudio, outputFormatAudio.Channels);
                outputFormatAudio.SampleFormat = IntToSampleFormat(OutputSampleSize(preset, inputFormatAudio, outputFormatAudio.Channels, outputFormatAudio.SampleRate));
                outputFormatAudio.Bitrate = OutputAudioBitrate(preset, inputFormatAudio, outputFormatAudio.Channels, outputFormatAudio.SampleRate, SampleFormatToInt(outputFormatAudio.SampleFormat));

                TraceWriteFormatAudio(outputFormatAudio);
            }
            return outputFormatAudio;
        }
        /// <summary>
        /// Builds the audio output from one entry of a list of candidate inputs, and passes back
        /// that entry's position in index. It returns null with index 0 for a null or empty list, a
        /// preset without audio, or a list holding only nulls.
        /// </summary>
        public FormatCodecAudio OutputFormatAudio(Preset preset, List<FormatCodecAudio> inputFormatAudioList, out int index)
        {
            FormatCodecAudio outputFormatAudio = null;
            index = 0;
            if ((inputFormatAudioList != null) && (preset.Audio != null) && (inputFormatAudioList.Count != 0))
            {
                int i = -1;
                int nullFormats = 0;
                foreach (FormatCodecAudio fa in inputFormatAudioList)
                {
                    // i ends as the position, as IndexOf finds it, of the last non-null entry in
                    // the list.
                    if (fa != null) i = inputFormatAudioList.IndexOf(fa);
                    else nullFormats++;
                }
                if (nullFormats == inputFormatAudioList.Count) { index = 0; return null; }
                outputFormatAudio = OutputFormatAudio(preset, inputFormatAudioList[i]);
                index = i;
            }
            return outputFormatAudio;
        }

        /// <summary>
        /// Pause only acts while a conversion is in progress. The state becomes Paused at once, but
        /// when CanPause is false the request is only recorded and the timer and engine keep
        /// running until Resume.
        /// </summary>
        public void Pause()
        {
            if (m_State == OperationState.InProgress)
            {
                m_State = OperationState.Paused;
                if (!CanPause)
                {
                    _delayPause = true;
                    return;
                }
                // Stopping the timer before pausing the engine keeps it from ticking during the
                // pause.
                m_Timer.Stop();
                // The queue item is only updated when the current index is in range and that item
                // is still in progress.
                if ((0 <= m_CurrentTrackIndex) && (m_CurrentTrackIndex < m_SourceQueue.Count) && (m_SourceQueue[m_CurrentTrackIndex].State == OperationState.InProgress))
                {
                    m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Paused;
                    // DVD and BD output are paused through their menu builders, and every other
                    // format through the main converter.
                    switch (m_ConvertProperties.CurrentFormat)
                    {
                        case "DVD":
                            m_DVDMenu.Pause();
                            break;
                        case "BD":
                            m_BDMenu.Pause();
                            break;
                        default:
                            m_Converter.Pause();
                            break;
                    }
                    ec(m_CurrentTrackIndex);
                }
            }
        }
        public void Resume()
        {
            // A pending delayed pause stopped nothing, so clearing it and setting the state back
            // to InProgress is enough.
            if (_delayPause)
            {
                _delayPause = false;
                m_State = OperationState.InProgress;
                return;
            }
            // A real resume needs the Paused state and CanPause, and reverses Pause step by step:
            // timer, queue item, then the engine for the format.
            if (m_State == OperationState.Paused && CanPause)
            {
                m_State = OperationState.InProgress;
                m_Timer.Start();                
                if ((0 <= m_CurrentTrackIndex) && (m_CurrentTrackIndex < m_SourceQueue.Count) && (m_SourceQueue[m_CurrentTrackIndex].State == OperationState.Paused))
                {
                    m_SourceQueue[m_CurrentTrackIndex].State = OperationState.InProgress;
                    switch (m_ConvertProperties.CurrentFormat)
                    {
                        case "DVD":
                            m_DVDMenu.Resume();
                            break;
                        case "BD":
                            m_BDMenu.Resume();
                            break;
                        default:
                            m_Converter.Resume();
                            break;
                    }
                    ec(m_CurrentTrackIndex);
                }
            }
        }
        /// <summary>
        /// While a conversion is running or paused, Cancel stops the engine for the current format,
        /// marks the current item cancelled and moves the state to Cancelling. In any other state
        /// it sets Cancelled and closes straight away.
        /// </summary>
        public void Cancel()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Cancel function begin", "Converter");
            if (m_State == OperationState.InProgress || m_State == OperationState.Paused)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Cancel", "Converter");
                switch (m_ConvertProperties.CurrentFormat)
                {
                    case "DVD":
                        m_DVDMenu.Cancel();
                        break;
                    case "BD":
                        m_BDMenu.Cancel();
                        break;
                    default:
                        m_Converter.Cancel();
                        break;
                }
                if (m_CurrentTrackIndex != -1)
                {
                    m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Cancelled;
                    eb(m_CurrentTrackIndex);
                }
                // Pause stopped the timer, so it is started again when cancelling from a paused
                // state.
                if (m_State == OperationState.Paused) m_Timer.Start();
                m_State = OperationState.Cancelling;
            }
            else
            {
                m_State = OperationState.Cancelled;
                Close();
            }
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Cancel function end", "Converter");
        }
        /// <summary>
        /// Reads progress from the DVD or BD menu builder or from the main converter, depending on
        /// the format. Any exception is traced and 0 is returned instead.
        /// </summary>
        private int ConvertProgress
        {
            get
            {
                try
                {
                    switch (m_ConvertProperties.CurrentFormat)
                    {
                        case "BD":
                            return m_BDMenu.GetProgress();
                        case "DVD":
                            return m_DVDMenu.GetProgress();
                        default:
                            return m_Converter.Progress;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "ConvertProgress get property", "Converter");
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, ex.ToString(), "Converter");
                    return 0;
                }
            }
        }
    }
}
