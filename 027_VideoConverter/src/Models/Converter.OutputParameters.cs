/*
 * Derives output encoding settings for a conversion from a preset, the input's formats and the
 * selected codec's limits, and rebuilds a track's transform chain when the frame must be resized.
 * Video size comes from preset values or the input's proportions, clamped to the tighter of codec
 * and preset bounds and snapped to the codec's frame multiplicity by SetMultiple. Audio settings
 * form a chain: channels, then sample rate, then sample size, then bitrate, each result set as a
 * filter on the shared static m_AudioProfileManager before the next candidate list is read. Each
 * audio method resets that manager and calls SetFilter before reading, so its settings hold only
 * until the next such call. The OutputSize overloads pick the largest frame among several sources,
 * and OutputSlideShowSize measures an average format for a joined source and caps it to the HD
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using FMTransformBaseLib;
using Common.Presets;
using RalreRia;
using WelroTo;
using FMMediaSourceLib;
using FMMediaUtilsLib;
using Common.CodecProfiles;




namespace VideoConverter.Models
		{
			public partial class Converter
			{
				#region

				/// <summary>
				/// Replaces the transform on track (16, 0) with a new TransformQueue that keeps the
				/// existing transforms and appends a resize to width x height with the given sample
				/// aspect. Nothing changes when the track has no codec format or when its width,
				/// height and aspect already match the targets.
				/// </summary>
				private static void SetResizeToStreams(MediaSourceStreams streams, Stretch stretch, int width, int height, int sampleAspectX, int sampleAspectY)
				{
					if(streams.GetTrackCodecFormat((ushort)16, (ushort)0) != null)
					{
						FormatCodecVideo formatCodecVideo = streams.GetTrackCodecFormat((ushort)16, (ushort)0) as FormatCodecVideo;
						if(formatCodecVideo.Width != width || formatCodecVideo.Height != height || formatCodecVideo.AspectX != sampleAspectX || formatCodecVideo.AspectY != sampleAspectY)
						{
							TransformBase currentTransform = (TransformBase)streams.GetTrackTransform((ushort)16, (ushort)0);
							// The new queue is installed on the track before it is filled, and the
							// previous transform is kept in currentTransform so its contents can
							// be moved into the queue.
							TransformQueue transformQueue = (TransformQueue)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80")));
							streams.SetTrackTransform((ushort)16, (ushort)0, (TransformBase)transformQueue);
							TransformResize transformResize = (TransformResize)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240")));
							TransformSubtitle transformSubtitle = null;
							int subtitleIndex = -1;
							// When the old transform is a queue, the scan keeps the last
							// TransformSubtitle it finds. Only that one is carried over, because
							// the copy loop below skips every subtitle transform.
							if(currentTransform is TransformQueue)
							{
								TransformQueue sourceQueue = (TransformQueue)currentTransform;
								int count = sourceQueue.GetCount();
								for(int index = 0; index < count; ++index)
								{
									TransformBase queuedTransform = sourceQueue.GetAt(index);
									if(queuedTransform is TransformSubtitle)
									{
										subtitleIndex = index;
										transformSubtitle = queuedTransform as TransformSubtitle;
									}
								}
							}
							else if(currentTransform is TransformSubtitle)
							{
								subtitleIndex = 0;
								transformSubtitle = currentTransform as TransformSubtitle;
							}
							bool isDvdSubtitle = false;
							if(subtitleIndex != -1)
							{
								// Checks whether the subtitle source is a DVD subtitle by looking
								// at tracks of type 64. The loop stops at the first track that has
								// both a transform and a format, whether or not it is a DVD
								// subtitle. Any exception is only traced, and isDvdSubtitle stays
								// false.
								try
								{
									int trackCount = streams.GetTrackCount((ushort)64);
									for(int index = 0; index < trackCount; ++index)
									{
										if(streams.GetTrackTransform((ushort)64, (ushort)index) != null && streams.GetTrackCodecFormat((ushort)64, (ushort)index) != null)
										{
											FormatCodecSubtitle formatCodecSubtitle = streams.GetTrackCodecFormat((ushort)64, (ushort)index) as FormatCodecSubtitle;
											if(formatCodecSubtitle != null && formatCodecSubtitle.CodecID == FM_CodecID.FM_CODEC_ID_DVD_SUBTITLE)
											{
												isDvdSubtitle = true;
												break;
											}
											break;
										}
									}
								}
								catch(Exception ex)
								{
									System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "subtitles move exception: " + ex.ToString(), "Converter");
								}
							}
							// Order matters: a DVD subtitle goes in front of the other transforms
							// and the resize, so it is scaled with the picture. Any other subtitle
							// is added after the resize, at output resolution.
							if(isDvdSubtitle && transformSubtitle != null)
								transformQueue.Add((TransformBase)transformSubtitle);
							if(currentTransform != null)
							{
								if(currentTransform is TransformQueue)
								{
									TransformQueue sourceQueue = (TransformQueue)currentTransform;
									int count = sourceQueue.GetCount();
									for(int index = 0; index < count; ++index)
									{
										TransformBase queuedTransform = sourceQueue.GetAt(index);
										if(!(queuedTransform is TransformSubtitle))
											transformQueue.Add(queuedTransform);
									}
								}
								else if(!(currentTransform is TransformSubtitle))
									transformQueue.Add(currentTransform);
							}
							// The old non-subtitle transforms stay in their original order ahead
							// of the resize.
							transformQueue.Add((TransformBase)transformResize);
							if(transformSubtitle != null && !isDvdSubtitle)
								transformQueue.Add((TransformBase)transformSubtitle);
							// Padding is black (0, 0, 0).
							transformResize.SetPadColor((byte)0, (byte)0, (byte)0);
							Stretch stretchMode = stretch;
							// Cut crops and keeps normal aspect, Ignore stretches without keeping
							// aspect, NormalStandard uses automatic aspect, and every other value
							// falls back to normal aspect.
							switch(stretchMode)
							{
								case Stretch.Cut:
									transformResize.SetCrop(100, 0, 0, 0, 0);
									transformResize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_NORMAL;
									break;
								case Stretch.Ignore:
									transformResize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_IGNORE;
									break;
								case Stretch.NormalStandard:
									transformResize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_AUTO;
									break;
								default:
									transformResize.AspectMode = FM_ASPECT_MODE.FM_ASPECT_NORMAL;
									break;
							}
							// The target size and sample aspect are applied last, after the crop
							// and aspect mode are set.
							transformResize.InitBySampleAspect(width, height, sampleAspectX, sampleAspectY);
						}
					}
				}
		#endregion
		
		#region methods
		/// <summary>
		/// Computes the output frame size. With no video section the input size passes through.
		/// Otherwise preset values or the input's proportions are clamped and snapped to the
		/// codec's multiplicity. Both outputs stay 0 for the BD group, and stay 0 on the side that
		/// cannot be derived when an input dimension is 0.
		/// </summary>
		public static void OutputWidthHeight(Preset preset, int inputWidth, int inputHeight, out int outputWidth, out int outputHeight)
		{
			if(preset.Video == null)
			{
				outputWidth = inputWidth;
				outputHeight = inputHeight;
				return;
			}
			outputWidth = 0;
			outputHeight = 0;

			if(preset.GroupName == "BD")
			{
				Trace.WriteLine("Error: output width/height for blu-ray by invalid algorithm", "Converter");
				return;
			}
			// The codec is looked up from the preset's codec profile and the CUDA option, so the
			// limits can differ depending on that option.
			VideoCodec videoCodec = Presets.VideoCodecManager.VideoCodecByCodecSTR(Presets.VideoCodecSTR(preset.Video.CodecProfile, Options.CreateOptions().UseCUDA));

			int multiplicity = videoCodec.FrameMultiplicity;

			int maxWidth = videoCodec.MaxWidth;
			// A preset maximum only tightens the codec maximum, and only when it is positive. A
			// preset minimum only raises the codec minimum.
			if (0 < preset.Video.FrameRect.Width.Max && preset.Video.FrameRect.Width.Max < maxWidth)
			{
				maxWidth = preset.Video.FrameRect.Width.Max;
			}
			int maxHeight = videoCodec.MaxHeight;
			if (0 < preset.Video.FrameRect.Height.Max && preset.Video.FrameRect.Height.Max < maxHeight)
			{
				maxHeight = preset.Video.FrameRect.Height.Max;
			}
			int minWidth = videoCodec.MinWidth;
			if (preset.Video.FrameRect.Width.Min > minWidth)
			{
				minWidth = preset.Video.FrameRect.Width.Min;
			}            
			int minHeight = videoCodec.MinHeight;
			if (preset.Video.FrameRect.Height.Min > minHeight)
			{
				minHeight = preset.Video.FrameRect.Height.Min;
			}
			if (preset.Video.FrameRect.Width.Value > 0 && preset.Video.FrameRect.Height.Value > 0)
			{
				outputWidth = SetMultiple(preset.Video.FrameRect.Width.Value, multiplicity, maxWidth, minWidth);
				outputHeight = SetMultiple(preset.Video.FrameRect.Height.Value, multiplicity, maxHeight, minHeight);
				return;
			}
			// When only the width is fixed, the height follows the input ratio. Example: input
			// 1920x1080, preset width 1280, multiplicity 16 gives 1280 * 1080 / 1920 = 720,
			// already a multiple of 16, so the output is 1280x720.
			if (preset.Video.FrameRect.Width.Value > 0 )
			{
				outputWidth = SetMultiple(preset.Video.FrameRect.Width.Value, multiplicity, maxWidth, minWidth);
				if (inputWidth > 0)
				{
					outputHeight = outputWidth * inputHeight / inputWidth;
					outputHeight = SetMultiple(outputHeight, multiplicity, maxHeight, minHeight);
				}
				return;
			}
			if (preset.Video.FrameRect.Height.Value > 0)
			{
				outputHeight = SetMultiple(preset.Video.FrameRect.Height.Value, multiplicity, maxHeight, minHeight);
				if (inputHeight > 0)
				{
					outputWidth = outputHeight * inputWidth / inputHeight;
					outputWidth = SetMultiple(outputWidth, multiplicity, maxWidth, minWidth);
				}
				return;
			}

			// With no preset size, the input width is snapped and the height follows the ratio. If
			// clamping moves the height by more than one multiple, the width is recomputed from
			// the clamped height. Example: 1920x1080 with maxHeight 576 and multiplicity 16 gives
			// height 576, then width 576 * 1920 / 1080 = 1024.
			outputWidth = SetMultiple(inputWidth, multiplicity, maxWidth, minWidth);
			if (inputWidth > 0)
			{
				int tempOutputHeight = outputHeight = outputWidth * inputHeight / inputWidth;
				outputHeight = SetMultiple(outputHeight, multiplicity, maxHeight, minHeight);
				if (outputHeight < tempOutputHeight - multiplicity || outputHeight > tempOutputHeight + multiplicity)
				{
					outputWidth = outputHeight * inputWidth / inputHeight;
					outputWidth = SetMultiple(outputWidth, multiplicity, maxWidth, minWidth);
				}
			}
		}

		/// <summary>
		/// Clamps inputValue to [minValue, maxValue], treating a bound of 0 as absent, then rounds
		/// it to the nearest multiple of multiplicity. Halves round up. Example: 721 with
		/// multiplicity 16 has remainder 1, so it rounds down to 720. The value 1080 has remainder
		/// 8, so it rounds up to 1088.
		/// </summary>
		private static int SetMultiple(int inputValue, int multiplicity, int maxValue = 0, int minValue = 0)
		{
			if (0 < maxValue && maxValue < inputValue)
			{
				inputValue = maxValue;
			}
			if (0 < minValue && minValue > inputValue)
			{
				inputValue = minValue;
			}
			if (inputValue % multiplicity == 0)
				return inputValue;
			if (inputValue % multiplicity >= multiplicity / 2)
			{
				int tempValue = inputValue + (multiplicity - inputValue % multiplicity);
				if (tempValue > maxValue && maxValue > 0)
				{
					// If rounding up passes the maximum, the result drops to the largest multiple
					// not above it. Example: max 1080 gives 1080 - 8 = 1072.
					tempValue = (maxValue - maxValue % multiplicity);
				}
				return tempValue;
			}
			int res = inputValue - inputValue % multiplicity;
			if (res < minValue && minValue > 0)
			{
				// If rounding down falls below the minimum, the result moves up to the next
				// multiple above the minimum. Example: min 100, multiplicity 16 gives 100 + 12 =
				// 112.
				res = minValue + (multiplicity - minValue % multiplicity);
			}
			return res;
		}
		
		/// <summary>
		/// Chooses the output frame rate. It gives 0/0 when the preset has no video section. A
		/// preset rate with positive numerator and denominator replaces the input rate. The result
		/// is then matched against the codec's allowed rates by the list-based overload.
		/// </summary>
		private void OutputFrameRate(Preset preset, FrameRateStruct inputFrameRate,  out FrameRateStruct outputFrameRate)
		{
			outputFrameRate = new FrameRateStruct();
			if(preset.Video == null)
			{
				outputFrameRate.TimeDen = 0;
				outputFrameRate.TimeNum = 0;
				return;
			}
			if (preset.Video.FrameRate.Value.TimeDen > 0 && preset.Video.FrameRate.Value.TimeNum > 0)
            {
                inputFrameRate.TimeDen = preset.Video.FrameRate.Value.TimeDen;
                inputFrameRate.TimeNum = preset.Video.FrameRate.Value.TimeNum;
            }
			List<FrameRateStruct> frameRates =
				Presets.VideoCodecManager.VideoCodecByCodecSTR(Presets.VideoCodecSTR(preset.Video.CodecProfile, Options.CreateOptions().UseCUDA)).FrameRates;
            // When the codec lists no allowed frame rates, the preset rate (or the input rate if
            // the preset gives none) is used unchanged.
            if (frameRates.Count == 0)
            {
                outputFrameRate.TimeDen = inputFrameRate.TimeDen;
                outputFrameRate.TimeNum = inputFrameRate.TimeNum;
                return;
            }
			
			outputFrameRate = OutputFrameRate(frameRates , inputFrameRate , preset.Video.FrameRate.Min , preset.Video.FrameRate.Max);
		}
		
		/// <summary>
		/// Derives channels and sample rate first, so the sample size is filtered against the same
		/// values the other audio methods would produce.
		/// </summary>
		public static int OutputSampleSize(Preset preset, FormatCodecAudio inputAudioCodec)
        {
			return OutputSampleSize(preset, inputAudioCodec, OutputChannels(preset, inputAudioCodec),
				OutputSampleRate(preset, inputAudioCodec));
        }

		/// <summary>
		/// Returns 0 when the preset has no audio section. Otherwise the requested bit depth is
		/// matched against the depths the profile manager allows for this format, group, codec,
		/// rate and channel count.
		/// </summary>
		public static int OutputSampleSize(Preset preset, FormatCodecAudio inputAudioCodec, int channels, int SampleRate)
		{
			if(preset.Audio == null)
				return 0;

			
			m_AudioProfileManager.SetDefaultProperties();
			m_AudioProfileManager.Format = preset.FormatFile.Format;
			m_AudioProfileManager.Group = preset.GroupName.ToUpper();
			m_AudioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
			m_AudioProfileManager.SamplePerSec = SampleRate;
			m_AudioProfileManager.Channels = unchecked((byte)channels);
			m_AudioProfileManager.GUIView = 1;
			m_AudioProfileManager.SetFilter();
			// Defaults to 16 bits. A positive preset sample size replaces the default.
			int inputValue = 16;
			if(preset.Audio.SampleSize.Value > 0)
			{
				inputValue = preset.Audio.SampleSize.Value;
			}
			else if(inputAudioCodec != null)
			{
				int sampleFormatSize = Converter.SampleFormatToInt(inputAudioCodec.SampleFormat);
				if(sampleFormatSize <= 0)
				{
					inputValue = 16;
				}
			}
			// The manager returns bytes, which are widened to ints so they can be passed to
			// OutputValue together with the preset's min and max.
			List<byte> bitsPerSample = m_AudioProfileManager.GetBitsPerSample();
			List<int> bitsList = new List<int>();
			foreach( byte item  in bitsPerSample)
			{
				bitsList.Add(item);
			}
			return OutputValue(bitsList, inputValue, preset.Audio.SampleSize.Min, preset.Audio.SampleSize.Max);
		}

		/// <summary>
		/// Computes the channel count first, so the sample rate is filtered for that count.
		/// </summary>
		public static int OutputSampleRate(Preset preset, FormatCodecAudio inputAudioCodec)
		{
			return OutputSampleRate(preset , inputAudioCodec , OutputChannels(preset , inputAudioCodec ));
		}

		/// <summary>
		/// Returns 0 without an audio section. The requested rate is matched against the rates the
		/// profile manager allows for the format, group, codec and channel count.
		/// </summary>
		public static int OutputSampleRate(Preset preset, FormatCodecAudio inputAudioCodec, int channels)
		{
			if(preset.Audio == null)
			{
				return 0;
			}
			m_AudioProfileManager.SetDefaultProperties();
			m_AudioProfileManager.Format = preset.FormatFile.Format;
			m_AudioProfileManager.Group = preset.GroupName.ToUpper();
			m_AudioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
			m_AudioProfileManager.Channels = unchecked((byte)channels);
			m_AudioProfileManager.GUIView = 1;
			m_AudioProfileManager.SetFilter();
			
			// Defaults to 48000. A positive preset rate wins, and otherwise a positive input rate
			// is used.
			int inputValue = 48000;
			if(preset.Audio.SampleRate.Value > 0)
			{
				inputValue = preset.Audio.SampleRate.Value;
			}
			else if (inputAudioCodec != null && inputAudioCodec.SampleRate > 0)
            {
                inputValue = inputAudioCodec.SampleRate;				
            }
			List<int> samplePerSec = m_AudioProfileManager.GetSamplePerSec();
			
			return OutputValue(samplePerSec, inputValue, preset.Audio.SampleRate.Min, preset.Audio.SampleRate.Max);
		}

		/// <summary>
		/// Runs the full audio chain so the bitrate is filtered with the channel count, rate and
		/// sample size the other methods would choose.
		/// </summary>
		public static int OutputAudioBitrate(Preset preset, FormatCodecAudio inputAudioCodec)
        {
			int channels = OutputChannels(preset, inputAudioCodec);
			int sampleRate = OutputSampleRate(preset, inputAudioCodec, channels);
			int sampleSize = OutputSampleSize(preset, inputAudioCodec, channels, sampleRate);
			return OutputAudioBitrate(preset, inputAudioCodec, channels, sampleRate, sampleSize);
        }

		public static int OutputAudioBitrate(Preset preset, FormatCodecAudio inputAudioCodec, int channels, int sampleRate, int sampleSize)
		{
			if(preset.Audio == null)
			{
				return 0;
			}
			// Maps the channel count to a weight for the default bitrate: 1→1, 2→2, 6→4, 8→5. Any
			// other count, 7 included, keeps weight 1.
			int channelFactor = 1;
			switch(channels)
			{
				case 1:
					channelFactor = 1;
					break;
				case 2:
					channelFactor = 2;
					break;
				case 6:
					channelFactor = 4;
					break;
				case 8:
					channelFactor = 5;
					break;
				case 7:
					break;
			}
			int inputValue;
			if(preset.Audio.Bitrate.Value > 0)
			{
				inputValue = preset.Audio.Bitrate.Value;
			}
			else
			{
				// The default bitrate is weight * 2.5 * sampleRate. Example: stereo at 48000 gives
				// 2 * 2.5 * 48000 = 240000.
				inputValue = (int)((double)channelFactor * 2.5 * (double)sampleRate);
			}
			// For a codec that accepts any bitrate, the requested value is returned before the
			// manager is reconfigured and without any min/max matching.
			if(m_AudioProfileManager.isAnyBitrate(preset.Audio.CodecSTR))
			{
				return inputValue;
			}
			// The filter uses every earlier choice (channels, rate, bits), so the allowed byte
			// rates reflect the whole chain.
			m_AudioProfileManager.SetDefaultProperties();
			m_AudioProfileManager.GUIView = 1;
			m_AudioProfileManager.Format = preset.FormatFile.Format;
			m_AudioProfileManager.Group = preset.GroupName.ToUpper();
			m_AudioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
			m_AudioProfileManager.Channels = unchecked((byte)channels);
			m_AudioProfileManager.SamplePerSec = sampleRate;
			m_AudioProfileManager.BitsPerSample = unchecked((byte)sampleSize);
			m_AudioProfileManager.SetFilter();
			List<int> bytesPerSec = m_AudioProfileManager.GetBytesPerSec();
			
			return OutputValue(bytesPerSec, inputValue, preset.Audio.Bitrate.Min, preset.Audio.Bitrate.Max);
		}

		/// <summary>
		/// Chooses the channel count, the first link of the audio chain. It returns 0 without an
		/// audio section. The filter here uses only format, group and codec.
		/// </summary>
		public static int OutputChannels(Preset preset, FormatCodecAudio inputAudioCodec)
		{
			if(preset.Audio == null)
			{
				return 0;
			}
			// Defaults to 2 channels. A positive preset value wins, and otherwise a positive input
			// channel count is used.
			int inputValue = 2;
			if(preset.Audio.Channels.Value > 0)
			{
				inputValue = preset.Audio.Channels.Value;
			}
			else if(inputAudioCodec != null && inputAudioCodec.Channels > 0)
			{
				inputValue = inputAudioCodec.Channels;
			}
			m_AudioProfileManager.SetDefaultProperties();
			m_AudioProfileManager.Format = preset.FormatFile.Format;
			m_AudioProfileManager.Group = preset.GroupName.ToUpper();
			m_AudioProfileManager.GUIView = 1;
			m_AudioProfileManager.CodecsGUID = preset.Audio.CodecSTR;
			m_AudioProfileManager.SetFilter();
			List<int> channelList = new List<int>();
			List<byte> channels = m_AudioProfileManager.GetChannels();
			foreach(byte channel in channels)
			{
				channelList.Add((int)channel);
			}
			return OutputValue(channelList, inputValue, preset.Audio.Channels.Min, preset.Audio.Channels.Max);
		}
		
		/// <summary>
		/// Flattens the formats into parallel width and height lists. A null entry becomes 2x2, so
		/// each list index still matches its format's index.
		/// </summary>
		public static int OutputSize(List<FormatCodecVideo> videoFormats, out int width, out int height)
		{
			int retVal = -1;
			List<int> listWidth = new List<int>();
			List<int> listHeght = new List<int>();
			for(int i = 0; i < videoFormats.Count; i++ )
			{
				FormatCodecVideo v = videoFormats[i];
				if (v != null)
				{
					listWidth.Add(v.Width);
					listHeght.Add(v.Height);
				}
				else
				{
					listWidth.Add(2);
					listHeght.Add(2);
				}
				
			}
			retVal = OutputSize(listWidth, listHeght , out width , out height);
			return retVal;
		}
		/// <summary>
		/// Picks the widest entry and, among equal widths, the tallest. It returns that entry's
		/// index and sets width and height to its size. Example: widths [1280, 1920, 1920] with
		/// heights [720, 800, 1080] returns 2 with 1920x1080. It returns -1 for empty lists.
		/// </summary>
		public static int OutputSize(List<int> widthList, List<int> heightList, out int width, out int height)
		{
			width = 0;
			height = 0;
			
			// Lists of different lengths are logged and give 0 with a 0x0 size.
			if(widthList.Count != heightList.Count)
			{
				Trace.WriteLineIf( App.ATraceSwitch.TraceError , "OutputSize error" , "Converter");
				return 0;
			}
			int num = -1;
				
			for(int i = 0 ; i < widthList.Count ; i++)
			{
				// A new, larger width resets the height to that entry's height. A smaller width
				// leaves both unchanged.
				if(width != widthList[i])
				{
					width = Math.Max(width , widthList[i]);
					if(width == widthList[i])
					{
						height = heightList[i];
						num = i;
					}
				}
				else
				{
					height = Math.Max(height , heightList[i]);
					if(height == heightList[i])
					{
						num = i;
					}
				}
			}
			return num;
		}
		
		/// <summary>
		/// Finds the largest frame among mixed sources and returns its index. Entries that are not
		/// a MediaSource count as null formats, so indexes stay aligned with sources.
		/// </summary>
		public static int OutputSize(List<object> sources, out int width, out int height)
		{
			width = 0;
			height = 0;
			int retVal = -1;
			Dictionary<int, int> widths = new Dictionary<int, int>();
			Dictionary<int, int> heights = new Dictionary<int, int>();
			Dictionary<int, int> aspectsX = new Dictionary<int, int>();
			Dictionary<int, int> aspectsY = new Dictionary<int, int>();
			List<FormatCodecVideo> videoFormats = new List<FormatCodecVideo>();
			for(int i = 0; i < sources.Count; i++)
			{
				MediaSource mediaSource = sources[i] as MediaSource;
				if(mediaSource == null)
					videoFormats.Add(null);
				if(mediaSource != null)
				{
					FormatCodecVideo formatCodecVideo = (FormatCodecVideo)mediaSource.GetTrackCodecFormat(MediaTrackTypeVideo, 0);
					videoFormats.Add(formatCodecVideo);
					if(formatCodecVideo != null)
					{
						// For a MediaSourceFile whose video transform is a TransformRotate with
						// bit 8 or bit 2 set, the saved width, height and frame aspect are swapped
						// on the format object, so the comparison uses the rotated frame.
						if(mediaSource is MediaSourceFile && (mediaSource as MediaSourceFile).GetTrackTransform(MediaTrackTypeVideo, 0) is TransformRotate)
						{
							TransformRotate transformRotate = (TransformRotate)(mediaSource as MediaSourceFile).GetTrackTransform(MediaTrackTypeVideo, 0);
							if((transformRotate.RotateMode & 8u) != 0u || (transformRotate.RotateMode & 2u) != 0u)
							{
								widths.Add(i, formatCodecVideo.Width);
								heights.Add(i, formatCodecVideo.Height);
								aspectsX.Add(i, formatCodecVideo.FrameAspectX);
								aspectsY.Add(i, formatCodecVideo.FrameAspectY);
								formatCodecVideo.InitByFrameAspect(formatCodecVideo.Height, formatCodecVideo.Width, formatCodecVideo.FrameAspectY, formatCodecVideo.FrameAspectX);
							}
						}
					}
				}
			}
			// After the size is chosen, every swapped format is given back its saved width, height
			// and aspect, keyed by source index.
			retVal = Converter.OutputSize(videoFormats, out width, out height);
			List<int> rotatedIndexes = widths.Keys.ToList<int>();
			foreach(int index in rotatedIndexes)
			{
				videoFormats[index].InitByFrameAspect(widths[index], heights[index], aspectsX[index], aspectsY[index]);
			}
			return retVal;
		}

		/// <summary>
		/// Runs DetectAverageFormat on the joined source to get a representative frame size. It
		/// gives 0x0 when no video format is detected, and scales the result down to fit within
		/// HDWidth by HDHeight.
		/// </summary>
		public void OutputSlideShowSize(MediaSourceJoin join, out int width, out int height)
		{
			Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Now: " + DateTime.Now.ToString() + " CalculateOutputSlideShowSize begin", "Converter");
			var detector = new DetectAverageFormat();
			detector.SetSource(join);
			detector.Search();
			// Search runs until Progress reports -1. The loop polls every 50 ms and calls
			// App.DoEvents between polls.
			while (detector.Progress != -1)
			{
				Thread.Sleep(50);
				App.DoEvents();
			}
			var formatCodecVideo = detector.GetTrackCodecFormat(MediaTrackTypeVideo, 0) as FormatCodecVideo;
			if (formatCodecVideo != null)
			{
				width = formatCodecVideo.Width;
				height = formatCodecVideo.Height;
			}
			else
			{
				width = 0;
				height = 0;
			}
			// Width is capped first, then height, scaling the other side by the same ratio.
			// Example: a frame twice as wide as HDWidth has its height halved.
			if (width > HDWidth)
			{
				height = height * HDWidth / width;
				width = HDWidth;
			}
			if (height > HDHeight)
			{
				width = width * HDHeight / height;
				height = HDHeight;
			}
			Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Now: " + DateTime.Now.ToString() + " CalculateOutputSlideShowSize end", "Converter");
		}
		#endregion
	}
}
