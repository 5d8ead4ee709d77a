/*
 * Converts tracks for YouTube and splits any track of MaxYoutubeVideoLength or longer into parts
 * that each fit under that length. CreateSourceQueue fills SourceQueue with ConvertSource entries
 * and estimates their total size. PrepareToConvert creates the converter object, and Convert gives
 * each source a unique temp output path and starts the timer. From then on CheckConvertStatus runs
 * on each timer tick and works as a polling state machine. It starts one source at a time through
 * CurrentTrackIndex and marks it Finished or Failed from whether its output file exists. It also
 * keeps _progress and _convertedTracksDuration in step with TotalDuration. Pause, Resume and
 * Cancel change State and the timer, and the tick handler completes a cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelroTo;
using FMMediaSourceLib;
using FMTransformBaseLib;
using ValviNia;
using Dravoto.Uploaders.YouTubeUploader.Uploader;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using QuavaLia.Commands;
using ConverterCommon.DataConverters;
using Common.Logger;
using Common.Presets;
using Common.CodecProfiles;
using NLog;

namespace VideoConverter.Models
{
	public class YoutubConverter : ConverterBase
	{
		private readonly YoutubSettings _youtubeSettings;
		/// <summary>
		/// Tracks shorter than 14:30 become a single source. A track of exactly 14:30 goes through
		/// the split path and comes out as one part.
		/// </summary>
		public TimeSpan MaxYoutubeVideoLength = TimeSpan.FromMinutes(14) + TimeSpan.FromSeconds(30);

		public YoutubConverter(YoutubSettings youtubeSettings)
			: base(youtubeSettings)
		{
			_youtubeSettings = youtubeSettings;
		}

		public override string OutputFolder
		{
			// Returns an empty string both when there are no settings and when TempFolder is null.
			get { return _youtubeSettings != null ? Options.Instance.TempFolder ?? string.Empty : ""; }
		}

		/// <summary>
		/// Resets all per-run state before base.Init. A leftover _tmpNoImagePath file is removed,
		/// and if the delete fails it is only logged so that Init still completes.
		/// </summary>
		public override void Init()
		{
			_logger.Info("Init");
			SlideShowTrack = null;
			_progress = 0;
			State = OperationState.NotStarted;
			TotalDuration = 0;
			_convertedTracksDuration = 0;
			SourceQueue.Clear();

			_URLTracksInJoin = null;

			Tracks.Clear();
			if (File.Exists(_tmpNoImagePath))
			{
				try
				{
					File.Delete(_tmpNoImagePath);
				}
				catch (Exception)
				{
					_logger.Info("Can not delete no image");
				}
			}
			base.Init();
		}

		/// <summary>
		/// Creates the converter object from a CLSID. CurrentTrackIndex -1 tells CheckConvertStatus
		/// that no source has started yet, so it will look for the first NotStarted one. This
		/// method always returns true.
		/// </summary>
		public override bool PrepareToConvert(int trackCount)
		{
			_logger.Info("PrepareToConvert function begin");
			TrackCount = trackCount;

			_converter = (ValviNia.VideoConverter)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("3777ECF9-632B-4580-9963-0E71C60C64AA")));
			CurrentTrackIndex = -1;
			State = OperationState.NotStarted;

			return true;
		}

		/// <summary>
		/// Only prepares the run and starts the timer; the conversion itself is driven from
		/// CheckConvertStatus on each tick. With zero tracks the run is marked Finished at once.
		/// </summary>
		public override void Convert()
		{
			_logger.Info("Convert function begin");

			if (TrackCount == 0)
			{
				State = OperationState.Finished;
				return;
			}

			foreach (ConvertSource source in SourceQueue)
			{
				// Moves each output into the temp folder and appends the current tick count. For
				// example, "clipPart 1.mp4" becomes "clipPart 1" + ticks + "." + the preset's
				// extension.
				source.OutputPath = Path.Combine(_options.TempFolder ?? string.Empty, Path.GetFileNameWithoutExtension(source.OutputPath) + DateTime.Now.Ticks + "." + _youtubeSettings.Preset.FormatFile.Extension);
			}

			State = OperationState.Processing;
			_timer.Start();

			_logger.Info("Convert function end");
		}

		/// <summary>
		/// Uses a new conversion Guid for each call and reads SourceQueue[CurrentTrackIndex], so it
		/// needs a valid current index.
		/// </summary>
		private void SendConvertationStatistics()
		{
			Guid conversionId = Guid.NewGuid();
			new ConverterCommon.Statistics.FvcStatisticsCollectorBuilder()
								.WithStatisticsSender(ConverterCommon.Statistics.StatisticsSenders.Instance.Conversion)
								.SetConversionInfo(conversionId, SourceQueue[CurrentTrackIndex].Track, _youtubeSettings.Preset.Video.CodecProfile, _youtubeSettings.Preset.Audio.CodecSTR, _youtubeSettings, _options)
								.GetCollector().SendMessage();
		}

		/// <summary>
		/// The code treats a converter progress of -1 as meaning that no job is running. When State
		/// is Processing, such a tick either starts the next NotStarted source or closes out the
		/// one that just ended.
		/// </summary>
		public override void CheckConvertStatus(object obj, EventArgs e)
		{
			App.DoEvents();
			_logger.Debug("CheckConvertStatus");

			if (CheckDelayPause())
			{
				return;
			}

			if (_converter != null)
			{
				_logger.Debug("Before progress");
				int progress = ConvertProgress;

				_logger.Debug("CheckConvertStatus:      Progress " + progress + "          State: " + State);
				// A Cancel request only sets Canceled. It is completed here once the converter
				// reports -1: the partial output is deleted, the converter is closed, and State
				// becomes Cancelled.
				if (State == OperationState.Canceled && progress == -1)
				{
					_logger.Info("Convert cancelled");
					if (CurrentTrackIndex >= 0 && File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
					{
						_logger.Info("Delete cancelled file");
						try
						{
							File.Delete(SourceQueue[CurrentTrackIndex].OutputPath);
						}
						catch (Exception ex)
						{
							_logger.WarnException(" Can not delete file ", ex);
						}
					}
					Close();
					State = OperationState.Cancelled;
					_logger.Info("Converter cancelled");
					return;
				}

				// No sources and no expected tracks gives NoInputMedia. There is no return here,
				// so the rest of the tick still runs.
				if (SourceQueue.Count == 0 && TrackCount == 0)
				{
					Close();
					Error = ErrorType.NoInputMedia;
				}

				if (progress == -1 && State == OperationState.Processing && SourceQueue.Count > 0)
				{
					// This is the first source of the run. When joining, the start waits for later
					// ticks until every expected track has been added to Tracks. If no source is
					// NotStarted, the index goes back to -1.
					if (CurrentTrackIndex == -1)
					{
						_progress = 0;
						if (TrackCount != Tracks.Count && JoinSettings.Join &&
							TrackCount > 0)
						{
							return;
						}

						CurrentTrackIndex = 0;

						while (CurrentTrackIndex < SourceQueue.Count)
						{
							if (SourceQueue[CurrentTrackIndex].State == OperationState.NotStarted)
							{
								SourceQueue[CurrentTrackIndex].State = OperationState.Processing;
								_logger.Info("ConvertTrack");
								ConvertTrack();
								break;
							}
							CurrentTrackIndex++;
						}

						if (CurrentTrackIndex == SourceQueue.Count)
						{
							CurrentTrackIndex = -1;
						}
						return;
					}

					// The converter is idle while this source is still marked Processing, so its
					// job has ended. Whether the output file exists decides between Finished and
					// Failed.
					if (SourceQueue[CurrentTrackIndex].State == OperationState.Processing)
					{
						if (File.Exists(SourceQueue[CurrentTrackIndex].OutputPath))
						{
							SourceQueue[CurrentTrackIndex].ConversionEndTime = DateTime.Now;
							LogConversionParams();

							SourceQueue[CurrentTrackIndex].State = OperationState.Finished;
							// A URL track's own output is hidden when it is adult. A joined output
							// is hidden if any of the joined URL tracks is adult.
							if (SourceQueue[CurrentTrackIndex].Track is URLTrack)
							{
								if ((SourceQueue[CurrentTrackIndex].Track as URLTrack).IsAdultVideo && _options.MakeAdultVideoHidden)
								{
									File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath,
													   FileAttributes.Hidden);
								}
							}
							else
							{
								if (JoinSettings.Join && Tracks.Count > 1 && _options.MakeAdultVideoHidden)
								{
									for (int i = 0; i < Tracks.Count; i++)
									{
										if (Tracks[i] is URLTrack && ((URLTrack) Tracks[i]).IsAdultVideo)
										{
											File.SetAttributes(SourceQueue[CurrentTrackIndex].OutputPath,
															   FileAttributes.Hidden);
											break;
										}
									}
								}
							}
						}
						else
						{
							_logger.Error("Convert error: After converting output file doesn't exist");
							SourceQueue[CurrentTrackIndex].State = OperationState.Failed;
						}

						ConvertFinishedCall(CurrentTrackIndex);
						_convertedTracksDuration += SourceQueue[CurrentTrackIndex].Duration;
						// Progress is weighted by duration. For example, with sources of 60 s and
						// 30 s (TotalDuration 90 s), finishing the first gives 100*60/90 = 66.7.
						_progress = 100.0 * _convertedTracksDuration / TotalDuration;
						_logger.Info("Convert track finished");
					}

					// Moves on to the next NotStarted source. The run finishes only when the queue
					// is exhausted and all expected tracks are present, and only if
					// CheckConvertErrors reports no error.
					if (CurrentTrackIndex < SourceQueue.Count - 1)
					{
						CurrentTrackIndex++;
						while (CurrentTrackIndex < SourceQueue.Count)
						{
							if (SourceQueue[CurrentTrackIndex].State == OperationState.NotStarted)
							{
								SourceQueue[CurrentTrackIndex].State =
									OperationState.Processing;
								StateChangedCall(CurrentTrackIndex);
								ConvertTrack();
								break;
							}
							CurrentTrackIndex++;
						}

						if (CurrentTrackIndex == SourceQueue.Count && Tracks.Count == TrackCount)
						{
							Close();
							if (!CheckConvertErrors())
							{
								State = OperationState.Finished;
							}
						}
					}
					else if (Tracks.Count == TrackCount)
					{
						Close();
						if (!CheckConvertErrors())
						{
							State = OperationState.Finished;
						}
					}
				}

				if (State == OperationState.Failed)
				{
					Close();
				}
				UpdateProgress(progress);
			}
		}

		/// <summary>
		/// Negative values such as the idle -1 are ignored. With a single track and a single
		/// source, the converter's percent is used directly.
		/// </summary>
		public override void UpdateProgress(int progress)
		{
			if (progress >= 0)
			{
				if (TrackCount == 1 && SourceQueue.Count == 1)
				{
					_progress = progress;
					SourceQueue[0].Percent = _progress;
					PercentChangedCall(0);
				}
				else
				{
					// For example, with 60 s already done, a current source of 30 s at 50% and a
					// total of 90 s: 100*(60+15)/90 = 83.3.
					_progress = 100.0 * (_convertedTracksDuration + SourceQueue[CurrentTrackIndex].Duration * (double)progress / 100) / TotalDuration;
					SourceQueue[CurrentTrackIndex].Percent = progress;
					PercentChangedCall(CurrentTrackIndex);
				}
			}
		}

		/// <summary>
		/// Returns the summed size estimate that is also stored in _sizeInBytes.
		/// </summary>
		public override double CreateSourceQueue()
		{
			_logger.Info("CreateSourceQueue function begin");
			SourceQueue.Clear();
			_sizeInBytes = 0;
			return CreateYoutubeSourceQueue();
		}

		private double CreateYoutubeSourceQueue()
		{
			SourceQueue.Clear();
			// Joining builds its own queue and size through CreateYoutubeJoinSourceQueue.
			if (JoinSettings.Join)
			{
				_sizeInBytes = CreateYoutubeJoinSourceQueue();
				return _sizeInBytes;
			}

			Preset preset = LoadPreset();
			VideoCodecPreset codecPreset = LoadCodecPreset(_youtubeSettings);
			foreach (Track track in Tracks)
			{
				CreateYoutubeSource(track);
			}

			for (int index = 0; index < SourceQueue.Count; index++)
			{
				try
				{
					_logger.Debug("Fill formats for youtube (before)");
					// A failure for one source is logged and that source adds no size, so the
					// remaining sources are still counted.
					_sizeInBytes += FillFormats(preset, codecPreset, SourceQueue[index]);
					_logger.Debug("Fill formats for youtube (after)");
				}
				catch (Exception ex)
				{
					_logger.Error(ex.ToString());
				}
			}
			return _sizeInBytes;
		}

		/// <summary>
		/// Short tracks become one source named by the title. Longer tracks become "Part N" sources
		/// that share one playlist name, and each part has a DeleteInterval that removes everything
		/// outside its span.
		/// </summary>
		private void CreateYoutubeSource(Track track)
		{
			ConvertSource oneSource;
			if (track.Duration < MaxYoutubeVideoLength)//no need to cut video, create source and add it to queue
			{
				oneSource = new ConvertSource();
				oneSource.Track = track;
				oneSource.Name = track.Title;
				oneSource.Duration = TimeSpanToMicroSecsConverter.Convert(track.Duration);
				ContainsUnwantedSymbols(ref oneSource.Name);
				if (_options.TempFolder != null)
				{
					oneSource.OutputPath = Path.Combine(_options.TempFolder, track.OutputFileName);
				}
				else
				{
					oneSource.OutputPath = oneSource.Name;
				}

				SourceQueue.Add(oneSource);
				return;
			}

			string playlistName = Uploader.ValidPlaylistName(track.Title);
			long trackLengthLeft = TimeSpanToMicroSecsConverter.Convert(track.Duration);
			long trackLengthOriginal = trackLengthLeft;
			int currentPart = 1;
			long maxYoutubeVideoLength = TimeSpanToMicroSecsConverter.Convert(MaxYoutubeVideoLength);
			DeleteInterval delInterval = null;
			// For a VideoTrack this is the full media length, which can be longer than
			// track.Duration once cuts are removed.
			long videoFileLength = trackLengthOriginal;

			if(track is VideoTrack)
			{
				delInterval = ((VideoTrack) track).DeleteInterval;
				videoFileLength = ((MediaSourceFile)track.MediaSource).DurationOriginal;
			}

			// With no user cuts, each part deletes everything before its start and after its end.
			// For example, a 30 min track at 14.5 min per part gives: part 1 deletes [14.5,30];
			// part 2 deletes [0,14.5] and [29,30]; part 3 deletes [0,29] and lasts 1 min.
			if (delInterval == null)//we don't have cut intervals on video, cut usual cuts
			{
				while (trackLengthLeft > 0) //break it on pieces
				{
					oneSource = new ConvertSource();
					oneSource.Name = MiroVia.Part + " " + currentPart; //"Part N" name, so split files will be suffix "PartN".
					ContainsUnwantedSymbols(ref oneSource.Name);

					oneSource.Track = track;
					if (_options.TempFolder != null)
					{
						oneSource.OutputPath =
							Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) + oneSource.Name) +
							"." + _youtubeSettings.Preset.FormatFile.Extension;
					}
					else
					{
						oneSource.OutputPath =
							Path.GetFileNameWithoutExtension(track.OutputFileName) + oneSource.Name + "." +
							_youtubeSettings.Preset.FormatFile.Extension;
					}

					DeleteInterval delInt = (DeleteInterval)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E010F47E-EA65-44DF-8FF5-BAF2C9E102D6")));
					if (currentPart != 1)
					{
						delInt.AddInterval(0, trackLengthOriginal - trackLengthLeft);
					}
					//create cut intervals
					long end;
					long start;
					// Here end is where this part stops and start is the track's end, so the added
					// interval removes the remainder of the track.
					if (trackLengthLeft > maxYoutubeVideoLength)
					{
						end = trackLengthOriginal - trackLengthLeft + maxYoutubeVideoLength;
						start = trackLengthOriginal;
						delInt.AddInterval(end, start);
						oneSource.Duration = maxYoutubeVideoLength;
					}
					else
					{
						oneSource.Duration = trackLengthLeft;
					}

					oneSource.DelInterval = delInt;

					oneSource.Playlist = playlistName;
					SourceQueue.Add(oneSource);

					// The remaining length can drop below zero after the last part, and that ends
					// the loop.
					trackLengthLeft -= maxYoutubeVideoLength;
					currentPart++;
				}
			}
			else //if we have videotrack with cut intervals
			{
				// Here start is a source-time position. Source2Result and Result2Source map
				// positions between the media and the cut result, so each part spans
				// maxYoutubeVideoLength of result time.
				long start = 0;
				while (true) //break it on pieces
				{
					oneSource = new ConvertSource();
					oneSource.Name = MiroVia.Part + " " + currentPart; //"Part N" name, so split files will be suffix "PartN".
					ContainsUnwantedSymbols(ref oneSource.Name);

					oneSource.Track = track;
					if (_options.TempFolder != null)
					{
						oneSource.OutputPath =
							Path.Combine(_options.TempFolder, Path.GetFileNameWithoutExtension(track.OutputFileName) + oneSource.Name) +
							"." + _youtubeSettings.Preset.FormatFile.Extension;
					}
					else
					{
						oneSource.OutputPath =
							Path.GetFileNameWithoutExtension(track.OutputFileName) + oneSource.Name + "." +
							_youtubeSettings.Preset.FormatFile.Extension;
					}


					// This part's bounds are added to the object returned by CreateCopy, while
					// delInterval is still used for the time mapping below.
					DeleteInterval delInt = delInterval.CreateCopy();
					if (currentPart != 1)
					{
						delInt.AddInterval(0, start);
					}
					long resStart = delInterval.Source2Result(start);
					long resEnd = resStart + maxYoutubeVideoLength;

					// When the end in result time reaches the cut track's length, this is the last
					// part and it runs to the end of the file.
					if (resEnd >= trackLengthOriginal)
					{
						start = videoFileLength;
					}
					else
					{
						start = delInterval.Result2Source(resEnd);
					}
					//create cut intervals
					if (start < videoFileLength)
					{
						delInt.AddInterval(start, videoFileLength);
						oneSource.Duration = maxYoutubeVideoLength;
					}
					else
					{
						// The last part gets whatever result time is left after its start.
						oneSource.Duration = (trackLengthOriginal - resStart);
					}

					oneSource.DelInterval = delInt;

					oneSource.Playlist = playlistName;
					SourceQueue.Add(oneSource);

					if (start >= videoFileLength)
					{
						return;
					}

					currentPart++;
				}
			}
		}

		/// <summary>
		/// Builds a slideshow stream: the images are joined with fades and sized to the output
		/// frame. Optional audio is looped or trimmed to the slideshow length and gets a fade-in
		/// and fade-out.
		/// </summary>
		public override MediaSourceStreams OpenEditedSource(SlideShowTrack track, Preset preset)
		{
			_logger.Info("OpenEditedSource(SlideShowTrack) function begin");

			MediaSourceImage image = track.MediaSources[0];
			image.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval);

			MediaSourceJoin vJoin = (MediaSourceJoin)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("ECE91A65-C03B-42AF-BE5B-0258E47EFB7D")));
			List<object> imageSourceList = new List<object>();
			for (int i = 0; i < track.ImageFileNameList.Count; i++)// here list with copies of base mediasourceimage
			{
				imageSourceList.Add(track.MediaSources[i]);
			}
			for (int i = 0; i < track.ImageFileNameList.Count; i++) // and here transition time logic
			{
				image = imageSourceList[i] as MediaSourceImage;

				// The first and last images get half the transition time added, and the others the
				// full time. For example, an interval of 3 s with a 1000 ms transition gives 3.5 s
				// at the ends and 4 s in the middle.
				if (i == 0 || i == track.ImageFileNameList.Count - 1)
				{
					image.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 500;
				}
				else
				{
					image.DurationOriginal = TimeSpanToMicroSecsConverter.Convert(track.Interval) + track.TransitionTimeMillisec * 1000;
				}
				// Every image except the last is joined to the next with a fade of the transition
				// length.
				if (i < track.ImageFileNameList.Count - 1)
				{
					vJoin.Add(image, FM_TRANSITION.FM_TRANSITION_FADE, track.TransitionTimeMillisec * 1000);
				}
				else
				{
					vJoin.Add(image, FM_TRANSITION.FM_TRANSITION_NONE, 0);
				}

			}

			string format = _youtubeSettings.Format;
			int width, height;

			// MP3 output uses a 2x2 frame. Otherwise the track size is used, waiting with message
			// pumping while it is still being calculated; the wait stops if the run is cancelled.
			switch (format)
			{
				case "MP3":
					width = 2;
					height = 2;
					break;
				default:
					if (track.VideoFormat.Width <= 0 || track.VideoFormat.Height <= 0)
					{
						if (track.IsSizeCalculating)
						{
							while (track.IsSizeCalculating)
							{
								App.DoEvents();
								if (State == OperationState.Cancelled || State == OperationState.Canceled)
								{
									break;
								}
							}
						}
					}
					width = track.VideoFormat.Width;
					height = track.VideoFormat.Height;
					if (preset != null)
					{
						OutputPropertiesCalcBase.OutputWidthHeight(preset, width, height, out width, out height);
					}
					break;
			}

			_slideShowWidth = width;
			_slideShowHeight = height;

			// Every image is set to the chosen frame size with a 1:1 sample aspect.
			for (int i = 0; i < imageSourceList.Count; i++)
			{
				((MediaSourceImage)imageSourceList[i]).SetSizeBySampleAspect(width, height, 1, 1);
			}

			MediaSourceSyncReader reader = (MediaSourceSyncReader)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("28BE759F-B95F-4AD5-8748-0550CF9F9A0B")));
			reader.AddTrack(16, 0, vJoin, 0);

			// The volume ramps from 5 to 100 over FadeStart at the beginning and from 100 to 5
			// over FadeEnd at the end.
			TransformAudioFade start = (TransformAudioFade)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("27CB0CB2-ABC2-41A8-8A43-211163A92CD9")));
			start.SetTimeAction(0, TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeStart));
			start.VolumeStart = 5;
			start.VolumeEnd = 100;

			TransformAudioFade end = (TransformAudioFade)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("27CB0CB2-ABC2-41A8-8A43-211163A92CD9")));
			end.SetTimeAction(vJoin.Duration - TimeSpanToMicroSecsConverter.Convert(SlideShowTrack.FadeEnd), vJoin.Duration);
			end.VolumeStart = 100;
			end.VolumeEnd = 5;

			TransformQueue queue = (TransformQueue)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("EBDF4619-C280-497B-8365-D63AEDA9D37E")));
			queue.Add((TransformBase)start);
			queue.Add((TransformBase)end);

			// Audio is added only when a file name is set, IsAudio is true and the file exists.
			if (!string.IsNullOrEmpty(track.AudioFileName) && track.IsAudio && File.Exists(track.AudioFileName))
			{
				MediaSourceFile file = (MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D277BB23-C17D-49C3-9991-052911DBF47A")));
				file.Open(track.AudioFileName);
				if (vJoin.Duration > file.Duration)
				{
					MediaSourceJoin joinMono = (MediaSourceJoin)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("ECE91A65-C03B-42AF-BE5B-0258E47EFB7D")));
					// For example, with 100 s of video and 30 s of audio, numIter is 4, giving 120
					// s of audio. Everything after the video's length is then deleted.
					int numIter = (int)(vJoin.Duration / file.Duration) + 1;
					for (int i = 0; i < numIter; i++)
					{
						joinMono.Add(file, FM_TRANSITION.FM_TRANSITION_NONE, 0);
					}
					DeleteInterval delInterval = (DeleteInterval)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E010F47E-EA65-44DF-8FF5-BAF2C9E102D6")));
					delInterval.AddInterval(vJoin.Duration + 1, joinMono.Duration);
					joinMono.SetDeleteInterval(delInterval);
					joinMono.SetTrackTransform(32, 0, queue);
					reader.AddTrack(32, 0, joinMono, 0);
				}
				else
				{
					DeleteInterval delInterval = (DeleteInterval)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E010F47E-EA65-44DF-8FF5-BAF2C9E102D6")));
					delInterval.AddInterval(vJoin.Duration + 1, file.Duration);
					file.SetDeleteInterval(delInterval);
					file.SetTrackTransform(32, 0, queue);
					reader.AddTrack(32, 0, file, 0);
				}
			}
			_logger.Info("OpenEditedSource(SlideShowTrack) function end");
			return reader as MediaSourceStreams;
		}

		public override VideoCodecPreset LoadCodecPreset()
		{
			return LoadCodecPreset(_youtubeSettings);
		}

		/// <summary>
		/// Pausing is possible only from Processing. If the converter cannot pause yet, the pause
		/// is only recorded in _delayPause and the state stays Pausing.
		/// </summary>
		public override void Pause()
		{
				if (State == OperationState.Processing)
				{
					State = OperationState.Pausing;
					if (!CanPause)
					{
						_delayPause = true;
						return;
					}
					_timer.Stop();
					if(0 <= CurrentTrackIndex && CurrentTrackIndex < SourceQueue.Count && SourceQueue[CurrentTrackIndex].State == OperationState.Processing)
					{
						SourceQueue[CurrentTrackIndex].State = OperationState.Pausing;
						_converter.Pause();
						StateChangedCall(CurrentTrackIndex);
					}
				}
		}

		public override void Resume()
		{
			// A pause that was recorded but never applied is simply dropped, and the converter is
			// not told to resume.
			if (_delayPause)
			{
				_delayPause = false;
				State = OperationState.Processing;
				return;
			}
			if (State == OperationState.Pausing && CanPause)
			{
				State = OperationState.Processing;
				_timer.Start();
				if (0 <= CurrentTrackIndex && CurrentTrackIndex < SourceQueue.Count && SourceQueue[CurrentTrackIndex].State == OperationState.Pausing)
				{
					SourceQueue[CurrentTrackIndex].State = OperationState.Processing;
					_converter.Resume();
					StateChangedCall(CurrentTrackIndex);
				}
			}
		}

		/// <summary>
		/// An active run asks the converter to cancel and leaves State as Canceled. The timer is
		/// restarted when paused so that CheckConvertStatus can see the idle -1 and complete the
		/// cancellation. An inactive run is closed at once.
		/// </summary>
		public override void Cancel()
		{
			_logger.Info("Cancel function begin");

			if (State == OperationState.Processing || State == OperationState.Pausing)
			{
				_logger.Info("Cancel");
				_converter.Cancel();

				if (CurrentTrackIndex != -1)
				{
					SourceQueue[CurrentTrackIndex].State = OperationState.Cancelled;
					ConvertFinishedCall(CurrentTrackIndex);
				}

				if (State == OperationState.Pausing)
				{
					_timer.Start();
				}

				State = OperationState.Canceled;
			}
			else
			{
				State = OperationState.Cancelled;
				Close();
			}
			_logger.Info("Cancel function end");
		}

		/// <summary>
		/// Any exception from the converter, including a null _converter, is logged and reported as
		/// 0. CheckConvertStatus does not treat 0 as idle.
		/// </summary>
		public override int ConvertProgress
		{
			get
			{
				try
				{
					return _converter.Progress;
				}
				catch (Exception e)
				{
					_logger.InfoException("ConvertProgress get property", e);
					return 0;
				}
			}
		}

		private static Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Both join indices start at -1 until they are set.
		/// </summary>
		private class YoutubeConvertSource : ConvertSource
		{
			public int FirstIndexInJoin { get; set; }

			public int LastIndexInJoin { get; set; }

			public YoutubeConvertSource()
			{
				FirstIndexInJoin = -1;
				LastIndexInJoin = -1;
			}
		}
	}
}
