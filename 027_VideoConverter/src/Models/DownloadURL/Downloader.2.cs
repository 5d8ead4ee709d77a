/*
 * Downloads a list of URL tracks in two timed phases and reports per-item and overall progress to
 * the UI through the mediator. Download builds a queue with one DownloadSource per track, and a
 * 250 ms dispatcher timer runs CheckDetectStatus until every track's page parser has finished. The
 * tick handler is then switched to CheckDownloadStatus, which keeps up to five download actions
 * running and turns their end states into IsCompleted or Error. Each DownloadSource carries a
 * State and an Operation, and DetectTrack, DownloadTrack, UpdateProgress and the cancel and pause
 * code all pick entries by that pair. Pause and Resume only change these flags; a BackgroundWorker
 * passes them on to the download actions, and CheckCancelState completes a cancel once
 * UpdateProgress reports every entry as settled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using Common;
using Common.DravotoDialogs;
using Common.Presets;
using DownloaderCommon;
using DownloaderCommon.Actions;
using DownloaderCommon.ErrorHandlers;
using AlvaLin;
using WelroTo;
using FMMediaSourceLib;
using NLog;
using Toggling;
using VideoConverter.Models.ConvertSettings;
using QualityInfo = AlvaLin.QualityInfo;
using Analytics;
using Analytics.Events.FVC;
using TrackDownloaderLib;
using SingleVideoInfo = AlvaLin.SingleVideoInfo;

namespace VideoConverter.Models.DownloadURL
{
	public class Downloader : DownloaderBase
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Returns the live list that the timer handlers mutate, so callers see entries change
		/// state between ticks.
		/// </summary>
		public override List<DownloadSource> DownloadSourceQueue { get { return _downloadSourceQueue; } }

		public Downloader(SettingsBase cProps, IOptions options, ApplicationSettings applicationSettings, IAnalytics analytics)
			: base(cProps)
		{
			_convertProperties = cProps;
			_options = options;
			_applicationSettings = applicationSettings;
			_analytics = analytics;
			_downloadSourceQueue = new List< DownloadSource >();

			// No Tick handler is attached to this timer; Init replaces it with one wired to
			// CheckDetectStatus, so Init must run before Download for the ticks to do anything.
			_timer = new System.Windows.Threading.DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 250) };

			_pauseResumeWorker = new BackgroundWorker();
			_pauseResumeWorker.DoWork += PauseResumeWorkerDoWork;

			// Any CANCEL message sent through the mediator calls Cancel with the message argument.
			Mediator.Instance.Register(Cancel, ViewModelMessage.CANCEL);
		}

		/// <summary>
		/// Resets the run state so the instance can be reused; the queue is emptied and the timer
		/// is recreated, with detection as its first handler.
		/// </summary>
		public override void Init()
		{
			State = OperationState.None;
			_progress = 0;
			_downloadSourceQueue.Clear();
			_currentTrackIndex = -1;
			_totalDuration = 0;

			_timer = new System.Windows.Threading.DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 250) };
			_timer.Tick += CheckDetectStatus;

			AssignGlobalSettings.SetDefaultGlobalSettings();
		}

		public override void UpdateSettings(ISettings settings)
		{
			_convertProperties = settings;
		}

		/// <summary>
		/// Builds one entry per track in the order of Tracks, each waiting for detection (None,
		/// Detect) with audio extraction off. The foreach casts every item to URLTrack, so any
		/// other URLTrackBase in Tracks throws InvalidCastException here.
		/// </summary>
		private void CreateDownloadSourceQueue()
		{
			_downloadSourceQueue.Clear();
			
			foreach (URLTrack track in Tracks)
			{
				DownloadSource fSource = new DownloadSource(_options);

				// With ConvertSettings the name gets the preset's file extension, e.g. "clip" with
				// extension "mp4" becomes "clip.mp4"; other settings keep the bare title.
				if (_convertProperties is ConverterCommon.Models.ConvertSettings.ConvertSettings)
				{
					ConverterCommon.Models.ConvertSettings.ConvertSettings settings = (_convertProperties as ConverterCommon.Models.ConvertSettings.ConvertSettings);
					fSource.Name = track.Title + "." + settings.Preset.FormatFile.Extension;
				}
				else
				{
					fSource.Name = track.Title;
				}
				
				fSource.State = OperationState.None;
				fSource.Operation = OperationType.Detect;
				fSource.Track = track;
				fSource.TryExtractAudio = false;

				// This sum is the divisor UpdateProgress uses to weight each entry's percent by
				// its duration.
				_totalDuration += fSource.Duration;

				// Quality is chosen now from whatever links the track holds before detection, so
				// the start event can report format, size and dimensions; ChooseURLsToDownload
				// chooses it again after detection.
				ConverterCommon.Models.QualityInfo qInfo = QualityInfoToDownload(fSource.Track, _convertProperties);
				fSource.QualityInfo = qInfo;
				
				_downloadSourceQueue.Add(fSource);
				// Tracks with neither an audio nor a video stream stay in the queue but send no
				// start event. The event below reports zero dimensions when there is no video
				// stream.
				if (qInfo?.Audio == null && qInfo?.Video == null)
				{
					continue;
				}
				QualityInfo qinfo = ( QualityInfo ) fSource.QualityInfo.DownloaderQInfo;
				_analytics.HandleEvent(new FvcStartVideoDownloadEvent($"{qinfo?.m_formatType}", fSource.Duration.ToString(), fSource.QualityInfo.Video?.Width ?? 0, fSource.QualityInfo.Video?.Height ?? 0, qinfo?.m_size ?? 0, qinfo.UseDash));
			}
		}

		/// <summary>
		/// An empty list completes at once and starts no timer. Otherwise the queue is built and
		/// the first detection pass runs right away instead of waiting for the first 250 ms tick.
		/// </summary>
		public override bool Download(List<URLTrackBase> tracks)
		{
			Tracks = tracks;
			_currentTrackIndex = -1;

			if (tracks.Count > 0)
			{
				State = OperationState.InProgress;
			}
			else
			{
				State = OperationState.IsCompleted;
				return true;
			}

			CreateDownloadSourceQueue();
			CheckDetectStatus(null, null);
			
			_timer.Start();

			return true;
		}

		/// <summary>
		/// Claims the first entry still waiting for detection by marking it InProgress and
		/// announcing its index; nothing here starts a parser. Returns without effect when no entry
		/// is waiting.
		/// </summary>
		private void DetectTrack()
		{
			_logger.Info("DetectTrack");

			int index = -1;
			for (int i = 0; i < _downloadSourceQueue.Count(); i++)
			{
				if (_downloadSourceQueue [ i ].State == OperationState.None && _downloadSourceQueue [ i ].Operation == OperationType.Detect)
				{
					index = i;
					break;
				}
			}

			if (index == -1)
				return;

			_downloadSourceQueue [ index ].Operation = OperationType.Detect;
			_downloadSourceQueue [ index ].State = OperationState.InProgress;

			_logger.Info("Track index = " + index);

			Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, index);
		}

		/// <summary>
		/// Starts a download for the first ready entry: one awaiting a download step (None with
		/// DownloadWithExtract, ExtractAudio or MergeStreams) or one whose detection has completed.
		/// Each &amp;&amp; pair binds tighter than ||, so every state is tested with its own
		/// operation. Returns without effect when no entry is ready.
		/// </summary>
		private void DownloadTrack()
		{
			_logger.Debug("DownloadTrack");

			int index = -1;
			for (int i = 0; i < _downloadSourceQueue.Count(); i++)
			{
				if (_downloadSourceQueue [ i ].State == OperationState.None &&
				    _downloadSourceQueue[ i ].Operation == OperationType.DownloadWithExtract ||
				    _downloadSourceQueue [ i ].State == OperationState.None &&
				    _downloadSourceQueue[ i ].Operation == OperationType.ExtractAudio ||
				    _downloadSourceQueue [ i ].State == OperationState.None &&
				    _downloadSourceQueue[ i ].Operation == OperationType.MergeStreams ||
				    _downloadSourceQueue [ i ].State == OperationState.IsCompleted &&
				    _downloadSourceQueue[ i ].Operation == OperationType.Detect)
				{
					index = i;
					break;
				}
			}

			if (index == -1)
				return;

			QualityInfo qInfo = ( QualityInfo )_downloadSourceQueue [ index ].QualityInfo.DownloaderQInfo;
			SingleVideoInfo sInfo = ((_downloadSourceQueue [ index ].Track as URLTrack).LinkInfo as SingleVideoInfo);
			// For MP3 output with extraction enabled, the stream is saved to the entry's temporary
			// path, and CheckDownloadStatus later pulls the audio out of it into OutputPath.
			if (_convertProperties.Format == "MP3" && _downloadSourceQueue [ index ].TryExtractAudio )
			{
				QualityInfoActionCreator actionCreator = new QualityInfoActionCreator(sInfo, new DownloaderErrorHandler(), false, null, _downloadSourceQueue [ index ].TempPath,
						new MediaPathCreator("MiroViaTemp"), _applicationSettings.SegmentsCount, new SimpleFileOperations(), _analytics);

				qInfo.Visit(actionCreator);

				_downloadSourceQueue [ index ].Downloader = actionCreator.DownloadAction;
				actionCreator.DownloadAction.Start(null);

				_downloadSourceQueue [ index ].Operation = OperationType.ExtractAudio;
				_logger.Info("Try download audio " + Path.GetFileName(_downloadSourceQueue [ index ].TempPath));
			}
			else
			{
				// This branch writes straight to OutputPath. An entry that was marked ExtractAudio
				// here is retrying after a failed extraction and moves to MergeStreams; any other
				// entry moves to DownloadWithExtract.
				QualityInfoActionCreator actionCreator = new QualityInfoActionCreator(sInfo, new DownloaderErrorHandler(), false, null, _downloadSourceQueue [ index ].OutputPath,
						new MediaPathCreator("MiroViaTemp"), _applicationSettings.SegmentsCount, new SimpleFileOperations(), _analytics);

				qInfo.Visit(actionCreator);
				
				_downloadSourceQueue [ index ].Operation = _downloadSourceQueue[ index ].Operation == OperationType.ExtractAudio
						? OperationType.MergeStreams
						: OperationType.DownloadWithExtract;
				_downloadSourceQueue [ index ].Downloader = actionCreator.DownloadAction;
				actionCreator.DownloadAction.Start(null);

				_logger.Info("Download video " + Path.GetFileName(_downloadSourceQueue [ index ].OutputPath));
			}
			// The entry becomes InProgress only after its action has started, which is how
			// CheckDownloadStatus knows to poll it.
			_downloadSourceQueue [ index ].State = OperationState.InProgress;
		}

		/// <summary>
		/// Recomputes each entry's percent and the overall _progress, and notifies the UI for every
		/// entry that is running or paused. Returns true when every entry counts as settled;
		/// entries not yet started (None) and Cancelled entries count as settled, which lets a
		/// cancel finish without waiting for them.
		/// </summary>
		private bool UpdateProgress()
		{
			_logger.Debug("UpdateProgress");
			double progress = 0;
			long percent = 0;
			int itemsDone = 0;

			if (_progress > 100)
			{
				_logger.Debug("too big progress");
			}

			List< int > changedItem = new List< int >();
			for (int i = 0; i < _downloadSourceQueue.Count; i++)
			{
				IDownloadAction downloadAction = (IDownloadAction) _downloadSourceQueue [ i ].Downloader;

				switch (_downloadSourceQueue [ i ].State)
				{
					case OperationState.None:
						_downloadSourceQueue [ i ].Percent = 0;
						itemsDone++;
						break;

					case OperationState.InProgress:
					case OperationState.Paused:
						switch (_downloadSourceQueue [ i ].Operation)
						{
							case OperationType.DownloadWithExtract:
								_logger.Debug(downloadAction.State.ToString());

								if (downloadAction.Error != null)
								{
									// Bits 16, 32 and 128 of the error code are only logged here;
									// the code's effect on the entry's outcome is decided in
									// CheckDownloadStatus.
									if ((downloadAction.Error.Error & 16u) != 0)
										_logger.Info(downloadAction.Error);

									if ((downloadAction.Error.Error & 32u) != 0)
										_logger.Info(downloadAction.Error);

									if ((downloadAction.Error.Error & 128u) != 0)
										_logger.Info(downloadAction.Error);
								}

								if (downloadAction.State == DownloaderCommon.State.Error || downloadAction.State == DownloaderCommon.State.Finished || downloadAction.State == DownloaderCommon.State.Initialized ||
								    downloadAction.State == DownloaderCommon.State.Stopped)
								{
									itemsDone++;
									percent = 100;
								}
								else
								{
									try
									{
										// Progress is scaled into 1..100 so a running download
										// never shows 0: Progress 0 gives 1, 50 gives 4950/100+1 =
										// 50, and 100 gives 100.
										percent = (long)(( IProgressable ) downloadAction).Progress*99/100 + 1;
									}
									catch (Exception e)
									{
										_logger.InfoException(_downloadSourceQueue [ i ].State.ToString(), e);
									}
								}
								break;

							case OperationType.ExtractAudio:
								percent = (long)(( IProgressable ) downloadAction).Progress;
								_logger.Debug(downloadAction.State.ToString());

								if (downloadAction.Error != null && (downloadAction.Error.Error & 16u) != 0)
									_logger.Info(downloadAction.Error);

								if (downloadAction.State == DownloaderCommon.State.Error || downloadAction.State == DownloaderCommon.State.Finished || downloadAction.State == DownloaderCommon.State.Initialized ||
								    downloadAction.State == DownloaderCommon.State.Stopped)
								{
									itemsDone++;
									percent = ExtractAudioPercent;
								}
								else
								{
									// Extraction fills only the first ExtractAudioPercent points
									// of the bar; for example, Progress 50 shows half of
									// ExtractAudioPercent.
									percent = ((percent*ExtractAudioPercent)/100);
								}
								break;

							case OperationType.MergeStreams:
								percent = (long)(( IProgressable ) downloadAction).Progress;
								_logger.Info(downloadAction.State.ToString());

								if (downloadAction.Error != null && (downloadAction.Error.Error & 16u) != 0)
									_logger.Info(downloadAction.Error);

								if (downloadAction.State == DownloaderCommon.State.Error || downloadAction.State == DownloaderCommon.State.Finished || downloadAction.State == DownloaderCommon.State.Initialized ||
								    downloadAction.State == DownloaderCommon.State.Stopped)
								{
									itemsDone++;
									percent = 100;
								}
								else
								{
									// The merge step after a failed extraction adds up to 10
									// points on top of ExtractAudioPercent; Progress 50 gives
									// ExtractAudioPercent + 5.
									percent = (ExtractAudioPercent + ((percent*10)/100));
								}
								break;

							// A running detection shows 0 percent, but it already counts as
							// settled once its parser reports completion.
							case OperationType.Detect:
								percent = 0;
								if (((URLTrack) _downloadSourceQueue [ i ].Track).Parser.IsCompleted)
								{
									itemsDone++;
								}
								break;
						}
						_downloadSourceQueue [ i ].Percent = percent;

						// Entries with a known duration are weighted by it; e.g. durations 60 and
						// 120 at 100 and 50 percent give (6000 + 6000) / 180 = 66.7. An entry with
						// no duration adds its raw percent.
						if (_downloadSourceQueue [ i ].Duration > 0)
						{
							progress += _downloadSourceQueue [ i ].Duration * percent;
						}
						else
						{
							progress += percent;
						}
						changedItem.Add(i);
						break;

					case OperationState.IsCompleted:
					case OperationState.Error:
						itemsDone++;
						switch (_downloadSourceQueue [ i ].Operation)
						{
							case OperationType.Detect:
								// A finished detection shows 1 percent, so the bar moves once
								// detection ends even before any bytes arrive.
								percent = 1;
								break;
							case OperationType.ExtractAudio:
							case OperationType.MergeStreams:
							case OperationType.DownloadWithExtract:
								percent = 100;
								break;
						}
						_downloadSourceQueue [ i ].Percent = Math.Min(percent, 100);
						if (_downloadSourceQueue [ i ].Duration > 0)
						{
							progress += _downloadSourceQueue [ i ].Duration*percent;
						}
						else
						{
							progress += percent;
						}
						break;

					case OperationState.Cancelled:
						itemsDone++;
						break;
				}
			}
			// With no known total duration the overall value is forced to 100; in every case it is
			// then clamped to 0..100.
			if (_totalDuration > 0)
			{
				progress /= _totalDuration;
			}
			else
			{
				progress = 100;
			}
			
			_progress = Math.Max(0, Math.Min(progress,100));
			
			foreach (int item in changedItem)
			{
				Mediator.Instance.NotifyColleagues(ViewModelMessage.PROGRESS_UPDATED, item);
			}

			_logger.Debug("UpdateProgress: " + _progress);

			return itemsDone == _downloadSourceQueue.Count;
		}

		/// <summary>
		/// Timer handler for the detection phase. The first pass marks up to five entries for
		/// detection (five of an eight-track queue, the rest staying None). Later passes settle
		/// finished parsers, and each finished parser claims the next waiting entry, so no more
		/// than five detections are in progress at once.
		/// </summary>
		private void CheckDetectStatus(object obj, EventArgs e)
		{
			_logger.Debug("CheckDetectStatus");

			if (_downloadSourceQueue.Count == 0)
				return;

			// The first entry stays None until the first pass, so this test marks that first pass.
			if (_downloadSourceQueue [ 0 ].State == OperationState.None && _downloadSourceQueue [ 0 ].Operation == OperationType.Detect)
			{
				for (int i = 0; i < Math.Min(5, _downloadSourceQueue.Count); i++)
				{
					DetectTrack();
				}
				return;
			}

			// UpdateProgress runs before the cancel check so the bar keeps moving; while a cancel
			// is pending nothing else in this pass runs.
			bool cancelled = CheckCancelState(UpdateProgress());
			if (cancelled)
				return;

			int active = 0;
			for (int i = 0; i < _downloadSourceQueue.Count; i++)
			{
				switch (_downloadSourceQueue [ i ].State)
				{
					case OperationState.InProgress:
						if (((URLTrack) _downloadSourceQueue [ i ].Track).Parser.IsCompleted)
						{
							MediaSiteParser.ParsingResult result = ((URLTrack) _downloadSourceQueue [ i ].Track).Parser.LastError;
							// A successful parse is completed and tagged MultipleVideo if the
							// parser used FFmpeg detection, otherwise DownloadableVideo.
							if (result == MediaSiteParser.ParsingResult.Success)
							{
								_downloadSourceQueue [ i ].State = OperationState.IsCompleted;

								URLTrackBase.DetectResultType type;
								if (((URLTrack) _downloadSourceQueue [ i ].Track).Parser.Operation ==
								    MediaSiteParser.OperationType.FFmpegDetect)
								{
									type = URLTrackBase.DetectResultType.MultipleVideo;
								}
								else
								{
									type = URLTrackBase.DetectResultType.DownloadableVideo;
								}
								_downloadSourceQueue [ i ].Track.DetectResult = type;
							}
							else
							{
								// A failed parse still gets a detect result, but the entry is
								// marked Error and its parser result is kept for ShowErrorMessage.
								// If every entry has now failed, the whole downloader goes to
								// Error.
								_downloadSourceQueue [ i ].Track.DetectResult = URLTrackBase.DetectResultType.DownloadableVideo;
								_logger.Error("Detect error: Track " + _downloadSourceQueue [ i ].Name + " detected with error " + result);

								_lastParserError = result;
								_downloadSourceQueue [ i ].State = OperationState.Error;

								if (CheckDownloadErrors())
									State = OperationState.Error;

								Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, i);
							}
							// An entry settled in this pass counts toward the total right away,
							// and DetectTrack claims the next waiting entry in its slot.
							active++;
							DetectTrack();
						}
						break;
					case OperationState.IsCompleted:
					case OperationState.Error:
						active++;
						break;
				}
			}
			// Once every entry is completed or failed, the tick handler is swapped. The download
			// handler is attached only if ChooseURLsToDownload accepts the result; otherwise the
			// timer stays stopped.
			if (active == _downloadSourceQueue.Count())
			{
				_timer.Stop();
				_timer.Tick -= CheckDetectStatus;

				if (ChooseURLsToDownload())
				{
					_timer.Tick += CheckDownloadStatus;
					_timer.Start();
				}
			}
		}

		/// <summary>
		/// Timer handler for the download phase. It polls every running download action, settles
		/// finished ones, starts replacements up to five active downloads, and ends the run when
		/// every entry has completed or failed.
		/// </summary>
		private void CheckDownloadStatus(object obj, EventArgs e)
		{
			_logger.Debug("CheckDownloadStatus");

			bool cancelled = CheckCancelState(UpdateProgress());
			if (cancelled)
				return;

			int active = 0;
			for (int i = 0; i < _downloadSourceQueue.Count; i++)
			{
				if (_downloadSourceQueue [ i ].State == OperationState.InProgress)
				{
					switch (_downloadSourceQueue[ i ].Operation)
					{
						case OperationType.ExtractAudio:
						case OperationType.MergeStreams:
						case OperationType.DownloadWithExtract:
							active++;
							DownloaderCommon.State state = ((IDownloadAction) _downloadSourceQueue [ i ].Downloader).State;

							// A failed MP3 temporary download is retried locally: if its error
							// code maps to None, audio track 0 is extracted from TempPath into
							// OutputPath with the chosen stream's codec.
							if (state == DownloaderCommon.State.Error && _convertProperties.Format == "MP3" && _downloadSourceQueue [ i ].TryExtractAudio)
							{
								DownloadError error = DownloadErrorFromUInt(((IDownloadAction) _downloadSourceQueue [ i ].Downloader).Error.Error);
								
								if (error == DownloadError.None)
								{
									_logger.Info("Try extract audio to " + Path.GetFileName(_downloadSourceQueue [ i ].OutputPath));
									var mediaSourceFile = new MediaSourceFile();
									error = DownloadErrorFromUInt (
										AudioExtractor.ExtractAudioTrack(_downloadSourceQueue [ i ].TempPath, _downloadSourceQueue [ i ].OutputPath,
												new TrackDownloadInfo { TrackType = FM_TrackType.FM_Track_Audio, TrackNumber = 0 }, 
												(( QualityInfo ) _downloadSourceQueue [ i ].QualityInfo.DownloaderQInfo).m_audio.CodecID, mediaSourceFile));
								}
								
								// Success and InternetProblems leave the state at Error, so the
								// block below settles the entry from the download action's own
								// error code. After a successful extraction that code maps to
								// None, so the entry completes as long as OutputPath exists.
								switch (error)
								{
										case DownloadError.None:
											_logger.Info("Audio extract success");
											break;
										case DownloadError.InternetProblems:
											_logger.Info("Audio extract internet problems");
											break;
										default:
											_logger.Info("Audio extract error " + error + ". Try download video");
											// Any other extraction result resets the entry to
											// fetch the full stream. Its operation is set to
											// ExtractAudio so DownloadTrack moves it to
											// MergeStreams, and state is set to Working so the
											// entry is not settled in this pass.
											_downloadSourceQueue [ i ].TryExtractAudio = false;
											_downloadSourceQueue [ i ].State = OperationState.None;
											_downloadSourceQueue [ i ].Operation = OperationType.ExtractAudio;
											DownloadTrack();
											state = DownloaderCommon.State.Working;
											break;
								}
							}

							if (state == DownloaderCommon.State.Error || state == DownloaderCommon.State.Finished || state == DownloaderCommon.State.Initialized || state == DownloaderCommon.State.Stopped)
							{
								uint downloaderError = 0;
								if (((IDownloadAction) _downloadSourceQueue [ i ].Downloader).Error != null)
								{
									downloaderError = ((IDownloadAction) _downloadSourceQueue [ i ].Downloader).Error.Error;
								}
								DownloadError downloadError = DownloadErrorFromUInt(downloaderError);
								_logger.Info("Download finished " + Path.GetFileName(_downloadSourceQueue [ i ].OutputPath));

								// A download with no error code still fails if OutputPath was
								// never written.
								if (downloadError == DownloadError.None && !File.Exists(_downloadSourceQueue [ i ].OutputPath))
								{
									_logger.Info("Now download error, but output file doesn't exist");
									downloadError = DownloadError.OtherError;
								}

								if (downloadError != DownloadError.None)
								{
									_logger.Error("Download error " + i + ": Track " + _downloadSourceQueue [ i ].Name + " downloaded with error " + downloaderError);

									_lastDownloaderError = downloadError;
									_downloadSourceQueue [ i ].State = OperationState.Error;

									QualityInfo qinfo = _downloadSourceQueue [ i ].QualityInfo.DownloaderQInfo as QualityInfo;
									_analytics.HandleEvent(new FvcDownloadingErrorEvent($"{qinfo?.m_formatType}"));
								}
								else
								{
									_downloadSourceQueue [ i ].State = OperationState.IsCompleted;

									var qinfo = ( QualityInfo ) _downloadSourceQueue[ i ].QualityInfo.DownloaderQInfo;
									_analytics.HandleEvent(new FvcFinishVideoDownloadEvent($"{qinfo?.m_formatType}", _downloadSourceQueue [i].Duration.ToString(),
										_downloadSourceQueue [ i ].QualityInfo.Video?.Width ?? 0, _downloadSourceQueue [ i ].QualityInfo.Video?.Height ?? 0, qinfo?.m_size ?? 0,
										qinfo.UseDash));
								}

								// The slot freed here is refilled at once by DownloadTrack; the
								// loop below only adds downloads while fewer than five were
								// counted active.
								Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, i);
								Mediator.Instance.NotifyColleagues(ViewModelMessage.DOWNLOAD_FINISHED, i);
								DownloadTrack();
							}

							break;

						default:
							break;
					}
				}
			}

			// For example, with two active downloads this loop makes three more calls, and each
			// call starts the next ready entry if there is one.
			for (int i=active; i < 5; i++)
				DownloadTrack();

			int completed = 0;
			int errorTracks = 0;
			for (int i = 0; i < _downloadSourceQueue.Count; i++)
			{
				switch (_downloadSourceQueue [ i ].State)
				{
					case OperationState.IsCompleted:
						completed++;
						break;
					case OperationState.Error:
						errorTracks++;
						break;
				}
			}
			
			// The run ends when every entry is completed or failed; it is reported as Error only
			// when all entries failed.
			if (completed + errorTracks == _downloadSourceQueue.Count)
			{
				_timer.Stop();
				_progress = 100;
				if (errorTracks == _downloadSourceQueue.Count)
				{
					State = OperationState.Error;
				}
				else
				{
					State = OperationState.IsCompleted;
				}

				if (Configuration.IsEnabled<FoundlingBuildConfigToggle>())
				{
					if (_downloadSourceQueue.Any(t => t.Track.IsPlaylistTrack))
					{
						_analytics.HandleEvent(new FvcFinishPlaylistDownloadEvent(_downloadSourceQueue.Count, completed));
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when the downloader is not already in Error and every entry is in
		/// Error; with an empty queue the loop does not run and it returns true. Exceptions are
		/// logged and give false.
		/// </summary>
		private bool CheckDownloadErrors()
		{
			try
			{
				if (State != OperationState.Error)
				{
					bool download = true;
					for (int i = 0; i < _downloadSourceQueue.Count; i++)
					{
						if (_downloadSourceQueue [ i ].State != OperationState.Error)
						{
							download = false;
							break;
						}
					}
					return download;
				}
			}
			catch (Exception ex)
			{
				_logger.ErrorException("CheckConvertErrors Exception: ", ex);
			}
			return false;
		}

		/// <summary>
		/// Returns true for every tick while a cancel is pending, which stops the callers'
		/// remaining work. Only when UpdateProgress reports all entries settled does it finish the
		/// cancel: it stops the timer and marks Cancelled each entry that is not failed, not
		/// finished downloading and not a detection that never started.
		/// </summary>
		private bool CheckCancelState(bool allSourcesFree)
		{
			if (State == OperationState.Cancelling)
			{
				if (allSourcesFree)
				{
					State = OperationState.Cancelled;

					_logger.Debug("Converter cancelled");
					_timer.Stop();

					for (int i = 0; i < _downloadSourceQueue.Count; i++)
					{
						if (_downloadSourceQueue [ i ].State != OperationState.Error &&
						    !(_downloadSourceQueue [ i ].State == OperationState.IsCompleted &&
						      _downloadSourceQueue [ i ].Operation == OperationType.DownloadWithExtract) &&
						    !(_downloadSourceQueue [ i ].State == OperationState.IsCompleted &&
						      _downloadSourceQueue [ i ].Operation == OperationType.MergeStreams) &&
						    !(_downloadSourceQueue [ i ].State == OperationState.IsCompleted &&
						      _downloadSourceQueue [ i ].Operation == OperationType.ExtractAudio) &&
						    !(_downloadSourceQueue [ i ].State == OperationState.None &&
						      _downloadSourceQueue[ i ].Operation == OperationType.Detect))
						{
							_downloadSourceQueue [ i ].State = OperationState.Cancelled;
							Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, i);
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Called once after detection. It chooses quality again for each entry without a detect
		/// error, now from the links the parser gathered, and sums the stream sizes of entries that
		/// will take the MP3 extraction path. It returns false and sets Error when every entry
		/// failed, or when some entry failed and joining is on for a format other than "Youtube",
		/// or the format is BD or DVD. The &amp;&amp; is evaluated before the two || tests.
		/// </summary>
		private bool ChooseURLsToDownload()
		{
			long size = 0;
			int errorCount = 0;
			for (int i = 0; i < _downloadSourceQueue.Count; i++)
			{
				if (_downloadSourceQueue [ i ].State == OperationState.Error)
				{
					errorCount++;
					continue;
				}
				
				_downloadSourceQueue [ i ].QualityInfo = QualityInfoToDownload(_downloadSourceQueue [ i ].Track, _convertProperties);
				

				// Only entries on the MP3 extraction path add to the size sent with
				// CHOSE_URLS_FOR_DOWNLOADING_COMPLETE.
				if (_convertProperties.Format == "MP3" && _downloadSourceQueue [ i ].TryExtractAudio)
				{
					size += (( QualityInfo ) _downloadSourceQueue [ i ].QualityInfo.DownloaderQInfo).m_size;
				}
				Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, i);
			}

			if (errorCount == _downloadSourceQueue.Count)
			{
				_timer.Stop();
				State = OperationState.Error;
				return false; ;
			}
			if (errorCount > 0)
			{
				if (JoinSettings.Join && _convertProperties.Format != "Youtube" 
				    || _convertProperties.Format == "BD" || _convertProperties.Format == "DVD")
				{
					_timer.Stop();
					State = OperationState.Error;
					return false;
				}
			}

			Mediator.Instance.NotifyColleagues(ViewModelMessage.CHOSE_URLS_FOR_DOWNLOADING_COMPLETE, size);
			return true;
		}

		/// <summary>
		/// Has effect only while InProgress. It stops the timer, flags running entries as Paused,
		/// resets the shown percent of HTTP entries to 0, and leaves the actual pausing to the
		/// background worker.
		/// </summary>
		public override void Pause()
		{
			if (State == OperationState.InProgress)
			{
				State = OperationState.Paused;
				_timer.Stop();
				_logger.Debug("Before download pause: " + DateTime.Now);
				for (int i = 0; i < _downloadSourceQueue.Count; i++)
				{
					if (_downloadSourceQueue [ i ].State == OperationState.InProgress)
					{
						_downloadSourceQueue [ i ].State = OperationState.Paused;
						if (_downloadSourceQueue [ i ].QualityInfo != null && (_downloadSourceQueue [ i ].QualityInfo.DownloaderQInfo as QualityInfo)?.m_protocol == Protocol.Http)
						{
							_downloadSourceQueue [ i ].Percent = 0;
						}
						Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, i);
					}
				}

				// A worker that is still looping reads the new State on its next pass, so it needs
				// no restart.
				if (!_pauseResumeWorker.IsBusy)
				{
					_pauseResumeWorker.RunWorkerAsync();	
				}
				_logger.Debug("After download pause: " + DateTime.Now);
			}
		}

		/// <summary>
		/// The reverse of Pause, for Paused state only: the entries go back to InProgress, the
		/// worker resumes their actions, and polling restarts.
		/// </summary>
		public override void Resume()
		{
			if (State == OperationState.Paused)
			{
				State = OperationState.InProgress;
				for (int i = 0; i < _downloadSourceQueue.Count; i++)
				{
					if (_downloadSourceQueue [ i ].State == OperationState.Paused)
					{
						_downloadSourceQueue [ i ].State = OperationState.InProgress;
						Mediator.Instance.NotifyColleagues(ViewModelMessage.STATUS_CHANGED, i);
					}
				}

				if (!_pauseResumeWorker.IsBusy)
				{
					_pauseResumeWorker.RunWorkerAsync();
				}
				_timer.Start();
			}
		}

		/// <summary>
		/// A cancel from a running, finished or paused state sends the download action of every
		/// active download entry a Stop and moves the downloader to Cancelling; CheckCancelState
		/// completes it on a later tick. From any other state the cancel is immediate.
		/// </summary>
		public override void Cancel(object obj = null)
		{
			if (State == OperationState.InProgress || State == OperationState.Finished || State == OperationState.Paused)
			{
				if (State == OperationState.Paused)
				{
					// A paused run has its timer stopped, so the timer is restarted here; without
					// ticks CheckCancelState would never move Cancelling to Cancelled.
					_timer.Start();
				}
				State = OperationState.Cancelling;

				for (int i = 0; i < _downloadSourceQueue.Count; i++ )
				{
					if (_downloadSourceQueue [ i ].Operation == OperationType.Detect)
						continue;

					if (_downloadSourceQueue [ i ].State == OperationState.InProgress || _downloadSourceQueue[ i ].State == OperationState.Paused )
					{
						if (_downloadSourceQueue [ i ].Operation == OperationType.Detect )
						{
							((URLTrack) _downloadSourceQueue [ i ].Track).Parser.Cancel();

							_logger.Info("Track " + i + " cancel detecting");
							_downloadSourceQueue [ i ].State = OperationState.Cancelled;
						}
						else
						{
							_logger.Info("Track " + i + " cancel downloading");
							((IDownloadAction) _downloadSourceQueue [ i ].Downloader).Stop();
							_logger.Info("Cancel returned");
						}
					}
				}
			}
			else
			{
				_timer.Stop();
				State = OperationState.Cancelled;
			}
		}

		/// <summary>
		/// Runs on a worker thread and calls Pause or Resume on the action of every non-detect
		/// entry, again and again, for as long as State stays Paused or InProgress. It exits on
		/// Cancelling or Cancelled, or on any other state, since then no call sets resume.
		/// </summary>
		private void PauseResumeWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			bool resume = true;
			while (resume)
			{
				if (State == OperationState.Cancelling || State == OperationState.Cancelled)
				{
					break;
				}
				resume = false;
				for (int i = 0; i < _downloadSourceQueue.Count; i++)
				{
					if (_downloadSourceQueue [ i ].Operation == OperationType.Detect)
					{
						continue;
					}

					IDownloadAction downloadAction = (IDownloadAction) _downloadSourceQueue [ i ].Downloader;
					if (State == OperationState.Paused)
					{
						downloadAction.Pause();
						resume = true;
					}
					else if (State == OperationState.InProgress)
					{
						downloadAction.Resume();
						resume = true;
					}
				}
			}
		}

		/// <summary>
		/// Maps a downloader error code to DownloadError. Bit 128 is checked first, so 144 (128+16)
		/// gives InternetProblems. Codes with bit 16 map by exact value, e.g. 17 gives
		/// NoFreeSpaceLeft and 20 gives OtherError. A nonzero code with neither bit, such as 1,
		/// maps to None.
		/// </summary>
		static private DownloadError DownloadErrorFromUInt(uint error)
		{
			if (error == 0)
			{
				return DownloadError.None;
			}
			if ((error & 128u) != 0)
			{
				return DownloadError.InternetProblems;
			}
			if ((error & 16u) != 0)
			{
				switch (error)
				{
					case 17u : 
						return DownloadError.NoFreeSpaceLeft;
					case 19u :
						return DownloadError.NotEnoughDiskSpace;
					case 18u :
						return DownloadError.NoOutputSpace;
					case 21u :
						return DownloadError.TooLargeFile;
					default:
						return DownloadError.OtherError;
				}
			}
			return DownloadError.None;
		}

		/// <summary>
		/// Uses the reported size when it is positive; otherwise it estimates duration seconds
		/// times video bitrate, e.g. 60 s at 1000 gives 60000. Returns 0 for an audio-only stream
		/// with no size.
		/// </summary>
		private long SizeOfFileInBytes(QualityInfo qInfo, TimeSpan duration)
		{
			if (qInfo.m_size > 0)
			{
				return qInfo.m_size;
			}

			if (qInfo.m_video != null)
			{
				return (long)(duration.TotalSeconds * qInfo.m_video.Bitrate);
			}

			return 0;
		}

		/// <summary>
		/// Picks which link of a track to download. It first sets a target raster from the output
		/// format, then chooses the best video link for video formats or the best audio link for
		/// MP3. It falls back to the first link, and returns null when the track has no links; a
		/// null track gives an empty QualityInfo.
		/// </summary>
		public static QualityInfo QualityInfoToDownloadStatic(URLTrack track, ISettings cProps, bool useCuda)
		{
			if (track == null)
			{
				return new QualityInfo();
			}
			Preset outputPreset = cProps.LoadPreset();
			int width = 0, height = 0;
			
			switch (cProps.Format)
			{
				case "Youtube":
				case "BD":
					width = ConverterBase.HDWidth;
					height = ConverterBase.HDHeight;
					break;

				case "DVD":
					// The DVD target is at least the standard raster, widened by the frame aspect
					// with integer division. For example, height 480 at 16:9 gives width max(720,
					// 480*16/9=853) = 853 and height max(480, 720*9/16=405) = 480.
					int outRasterHeight = (cProps as DVDSettings).VideoFormat.Height;
					switch (outRasterHeight)
					{
						case 240:
							width = Math.Max(352, 240 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							height = Math.Max(240, 352 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						case 288:
							width = Math.Max(352, 288 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							height = Math.Max(288, 352 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						case 480:
							width = Math.Max(720, 480 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							height = Math.Max(480, 720 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						case 576:
							width = Math.Max(720, 576 * (cProps as DVDSettings).VideoFormat.FrameAspectX / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							height = Math.Max(576, 720 * (cProps as DVDSettings).VideoFormat.FrameAspectY / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						default:
							width = 64;
							height = 36;
							break;
					}
					break;

				case "MP3":
					width = height = 0;
					break;
				default:
					OutputPropertiesCalcBase.OutputWidthHeight(outputPreset, ConverterBase.HDWidth, ConverterBase.HDHeight, ref width, ref height, useCuda);
					break;
			}

			QualityInfo chosenQInfo = null;
			if (cProps.Format != "MP3")
			{
				QualityInfo altQInfo = null;
				foreach (QualityInfo qInfo in track.LinkInfo.VideoLink)
				{
					if (qInfo.m_video != null)
					{
						_logger.Debug("Size of file: " + qInfo.m_size);
						// Only a link with a positive size can become the first choice; a wider
						// link of that kind is kept as an alternative.
						if (chosenQInfo == null)
						{
							if (qInfo.m_size > 0)
							{
								if (qInfo.m_video.Width <= ConverterBase.HDWidth)
								{
									chosenQInfo = qInfo;
								}
								else
								{
									altQInfo = qInfo;
								}
							}
						}
						else
						{
							_logger.Debug("Size = " + qInfo.m_video.Width + "x" + qInfo.m_video.Height);
							// Once a link is chosen, any link within HDWidth is compared with it,
							// whatever its size. A wider link replaces it only if the current
							// choice misses the target, and a narrower or equal link replaces it
							// only if it still meets the target. With a 1280x720 target and links
							// of 640x360, 1280x720 and 854x480, all within HDWidth, the result is
							// 1280x720.
							if (qInfo.m_video.Width <= ConverterBase.HDWidth)
							{
								if (qInfo.m_video.Width > chosenQInfo.m_video.Width)
								{
									if (chosenQInfo.m_video.Width < width || chosenQInfo.m_video.Height < height)
									{
										chosenQInfo = qInfo;
									}
								}
								else
								{
									if (qInfo.m_video.Width >= width && qInfo.m_video.Height >= height)
									{
										chosenQInfo = qInfo;
									}
								}
							}
						}
					}
				}
				// A link wider than HDWidth is used only if no link was chosen at all.
				if (altQInfo != null && chosenQInfo == null)
				{
					chosenQInfo = altQInfo;
				}
			}
			else
			{
				foreach (QualityInfo qInfo in track.LinkInfo.VideoLink)
				{
					if (qInfo.m_audio != null)
					{
						_logger.Debug("Audio codec " + qInfo.m_audio.CodecID);
						_logger.Debug("Audio bitrate " + qInfo.m_audio.Bitrate);
						if (chosenQInfo == null)
						{
							chosenQInfo = qInfo;
						}
						else
						{
							// For MP3 the highest audio bitrate wins, and on a tie an AAC stream
							// in an MP4 container replaces the current choice.
							if (qInfo.m_audio.Bitrate > chosenQInfo.m_audio.Bitrate)
							{
								chosenQInfo = qInfo;
							}
							else if (qInfo.m_audio.Bitrate == chosenQInfo.m_audio.Bitrate && qInfo.m_audio.CodecID == CodecID.CODEC_ID_AAC &&
							         qInfo.m_formatType == AlvaLin.FormatType.MP4)
							{
								chosenQInfo = qInfo;
							}
						}
					}
				}
			}

			if (chosenQInfo == null && track.LinkInfo.VideoLink.Count > 0)
			{
				chosenQInfo = track.LinkInfo.VideoLink [ 0 ];
			}

			if (chosenQInfo != null)
			{
				if (chosenQInfo.m_video != null)
					_logger.Debug("Chosen size = " + chosenQInfo.m_video.Width + "x" + chosenQInfo.m_video.Height);

				if (chosenQInfo.m_audio != null)
				{
					_logger.Debug("Chosen audio codec = " + chosenQInfo.m_audio.CodecID);
					_logger.Debug("Chosen audio bitrate = " + chosenQInfo.m_audio.Bitrate);
				}
			}

			return chosenQInfo;
		}

		/// <summary>
		/// Tracks other than URLTrack get an empty QualityInfo; otherwise the choice is made with
		/// the CUDA option and wrapped for the converter side.
		/// </summary>
		public override ConverterCommon.Models.QualityInfo QualityInfoToDownload(URLTrackBase track, ISettings cProps)
		{
			if (!(track is URLTrack))
			{
				return new ConverterCommon.Models.QualityInfo();
			}
			return DownloadQInfoToQualityInfo(QualityInfoToDownloadStatic(( URLTrack ) track, cProps, _options.UseCUDA));
		}

		/// <summary>
		/// Wraps the downloader's stream description in the converter's QualityInfo. When the input
		/// is null or has neither stream, the result carries only the raw object (null in the first
		/// case) with no Video, Audio or Extension.
		/// </summary>
		public static ConverterCommon.Models.QualityInfo DownloadQInfoToQualityInfo(QualityInfo downloaderInfo)
		{
			ConverterCommon.Models.QualityInfo qInfo = new ConverterCommon.Models.QualityInfo();
			qInfo.DownloaderQInfo = downloaderInfo;

			if (downloaderInfo?.m_video == null && downloaderInfo?.m_audio == null)
			{
				return qInfo;
			}

			if (downloaderInfo.m_video != null)
			{
				qInfo.Video = new FormatCodecVideo();
				qInfo.Video.CodecBSTR = downloaderInfo.m_video.CodecBSTR;
				// The display aspect comes from the sample aspect if both parts are positive, else
				// from the frame aspect, else square pixels (1:1).
				if (downloaderInfo.m_video.AspectX > 0 && downloaderInfo.m_video.AspectY > 0)
				{
					qInfo.Video.InitBySampleAspect(downloaderInfo.m_video.Width, downloaderInfo.m_video.Height, downloaderInfo.m_video.AspectX,
							downloaderInfo.m_video.AspectY);
				}
				else if (downloaderInfo.m_video.FrameAspectX > 0 && downloaderInfo.m_video.FrameAspectY > 0)
				{
					qInfo.Video.InitByFrameAspect(downloaderInfo.m_video.Width, downloaderInfo.m_video.Height, downloaderInfo.m_video.FrameAspectX,
							downloaderInfo.m_video.FrameAspectY);
				}
				else
				{
					qInfo.Video.InitBySampleAspect(downloaderInfo.m_video.Width, downloaderInfo.m_video.Height, 1, 1);
				}
				
				qInfo.Video.TimeBaseDen = downloaderInfo.m_video.TimeBaseDen;
				qInfo.Video.TimeBaseNum = downloaderInfo.m_video.TimeBaseNum;
				qInfo.Video.Bitrate = downloaderInfo.m_video.Bitrate;
			}

			if (downloaderInfo.m_audio != null)
			{
				qInfo.Audio = new FormatCodecAudio();
				qInfo.Audio.CodecBSTR = downloaderInfo.m_audio.CodecBSTR;
				qInfo.Audio.SampleRate = downloaderInfo.m_audio.SampleRate;
				qInfo.Audio.FrameSize = downloaderInfo.m_audio.FrameSize;
				qInfo.Audio.Channels = downloaderInfo.m_audio.Channels;
				qInfo.Audio.Bitrate = downloaderInfo.m_audio.Bitrate;

				// Only AAC, the MP3 variants and AMR set an extraction extension; any other codec
				// leaves it unset.
				switch (downloaderInfo.m_audio.CodecID)
				{
					case CodecID.CODEC_ID_AAC:
						qInfo.ExtractAudioExtension = "aac";
						break;
					case CodecID.CODEC_ID_MP3:
					case CodecID.CODEC_ID_MP3ADU:
					case CodecID.CODEC_ID_MP3ON4:
						qInfo.ExtractAudioExtension = "mp3";
						break;
					case CodecID.CODEC_ID_AMR_NB:
					case CodecID.CODEC_ID_AMR_WB:
						qInfo.ExtractAudioExtension = "amr";
						break;
				}
			}

			// The container extension is the name of the format enum value.
			qInfo.Extension = downloaderInfo.m_formatType.ToString();

			return qInfo;
		}

		/// <summary>
		/// Shows one dialog for the last recorded error. A connection problem from the parser takes
		/// priority, then the parser's NoLinks result, then downloader errors. The no-video message
		/// for NoLinks or NoOutputSpace appears only when a single track was requested; every other
		/// case falls through to the generic download error.
		/// </summary>
		public override void ShowErrorMessage()
		{
			_logger.Info("ParserError: " + _lastParserError + "  DownloaderError: " + _lastDownloaderError);
			switch (_lastParserError)
			{
				case MediaSiteParser.ParsingResult.InternetProblems:
					DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError);
					return;
				case MediaSiteParser.ParsingResult.NoLinks:
					if (Tracks.Count == 1)
					{
						DravotoDialog.Show(QuavaLia.MsgTitleNoVideo, QuavaLia.MsgTextNoVideo);
						return;
					}
					break;
			}

			switch (_lastDownloaderError)
			{
				case DownloadError.NoOutputSpace:
					if (Tracks.Count == 1)
					{
						DravotoDialog.Show(QuavaLia.MsgTitleNoVideo, QuavaLia.MsgTextNoVideo);
						return;
					}
					break;
				case  DownloadError.InternetProblems:
					DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError);
					return;
			}
			
			DravotoDialog.Show(QuavaLia.MsgTitleDownloadingError, MiroVia.MsgTextDownloadError);
		}
	}
}
