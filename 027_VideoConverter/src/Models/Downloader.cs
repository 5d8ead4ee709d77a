/*
 * Runs the download stage for a list of URL tracks. Each track becomes a DownloadSource in a queue
 * and is first detected, with at most MaxTasks detections running at once. It then gets a chosen
 * quality and is handed to DownloadManager. One DispatcherTimer polls every 250 ms: its Tick
 * handler is CheckDetectStatus during detection and becomes CheckDownloadStatus once every source
 * has finished detecting and ChooseURLsToDownload succeeds. Per-source progress is combined into a
 * duration-weighted total and announced through Mediator messages. Pause, Resume and Cancel change
 * the shared states, while a BackgroundWorker makes the actual pause and start calls on the
 * downloaders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using MediaSiteParser;
using NLog;
using System.Windows.Threading;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;

using MyDownloader.Core;
using AlvaLin;
using Common;

namespace VideoConverter.Models {
	public partial class Downloader : DownloaderBase {
		/// <summary>
		/// Polling timer shared by the detection and download phases. The one created in the
		/// constructor has no Tick handler; Init replaces it with one that has CheckDetectStatus
		/// attached, so Init must run before Download.
		/// </summary>
		private DispatcherTimer _timer;
		private readonly BackgroundWorker _pauseResumeWorker;
		/// <summary>
		/// Set when Pause or Resume is called while the worker is still busy, so
		/// PauseResumeWorkerCompleted runs the worker once more with the newest State.
		/// </summary>
		private bool _pauseResumePending;
		/// <summary>
		/// Also bounds the first burst in CheckDetectStatus: with 8 tracks, 5 detections start at
		/// once and each finished one starts the next.
		/// </summary>
		private const int MaxTasks = 5; // максимально количество одновременных процессов
		// Переменные, отвечающие за распределение процентов
		// При обработке будет виден прогресс анализа + 1 % на загрузку + конвертирование -- попрогресу загрузки + сохранение
		private const long DetectPercent = 1;		// доля отведённая на обработку процесса загрузки
		/// <summary>
		/// Audio-extraction progress fills 0–90 of a source's percent and the resumed stage fills
		/// 90–100. A plain download fills DetectPercent–100.
		/// </summary>
		private const long ExtractAudioPercent = 90; // доля отведённая на обработку оставновившегося процесса загрузки
		// 100-ExtractAudioPercent - проценты для обработки процесса завершения загрузки 

		private readonly List<DownloadSource> _downloadSourceQueue;  // очередь источников по трекам
		/// <summary>
		/// Indexes into this list are the values sent with ChangeURL and Progress messages, so its
		/// order must stay the order of Tracks.
		/// </summary>
		public override List<DownloadSource> DownloadSourceQueue { get { return _downloadSourceQueue; } }

		private readonly SettingsBase _convertProperties;

		/// <summary>
		/// The last failures seen. ShowErrorMessage reads these to pick which dialog to show.
		/// </summary>
		private ParsingResult _lastParserError;
		private DownloadError _lastDownloaderError;

		private static Logger _logger = LogManager.GetCurrentClassLogger();
		
		/// <summary>
		/// Cancel is registered with the Mediator here, so a Cancel message from the view model
		/// reaches this instance for its whole lifetime.
		/// </summary>
		public Downloader (SettingsBase cProps) : base (cProps) {
			_convertProperties = cProps;

			_downloadSourceQueue = new List<DownloadSource>();

			_timer					= new DispatcherTimer();
			_timer.Interval			= new TimeSpan(0, 0, 0, 0, 250); // одна четвертая секунды

			_pauseResumeWorker		= new BackgroundWorker();
			_pauseResumeWorker.DoWork += new DoWorkEventHandler(PauseResumeWorkerDoWork);
			_pauseResumeWorker.RunWorkerCompleted += PauseResumeWorkerCompleted;

			Mediator.Instance.Register( Cancel, ViewModelMessage.Cancel );
		}


		#region Interface implementation

		/// <summary>
		///  All parameters to zero
		/// </summary>
		public override void Init () {
			// Resets the run so the same instance can be reused for another Download call.
			State       = OperationState.Ready;
			_progress	= 0;

			_downloadSourceQueue.Clear();

			// -1 means no track is being processed yet.
			_currentTrackIndex				= -1;

			_totalDuration	= 0;
			// The timer is replaced rather than reused, so the handler swap made by a previous run
			// (CheckDownloadStatus) does not carry over.
			_timer			= new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 0, 250)};
			_timer.Tick		+= CheckDetectStatus;	// обработчик один раз установим; потом будем только останавливать и запускать

			AssignGlobalSettings.SetDefaultGlobalSettings();
		}

		/// <summary>
		/// Downloader initialization -- detector
		/// </summary>
		private void CreateDownloadSourceQueue () {
			// Builds one Ready/Detect source per track in Tracks order, which keeps queue indexes
			// equal to track indexes.
			_downloadSourceQueue.Clear();

			foreach (URLTrack track in Tracks) {
				var curTrack			= new DownloadSource();

				if (_convertProperties is ConvertSettings) {
					// Only ConvertSettings carries a preset, so only then is the output extension
					// appended; other settings keep the bare title.
					curTrack.Name		= track.Title + "." + (_convertProperties as ConvertSettings).Preset.FormatFile.Extension;
				} else {
					curTrack.Name		= track.Title;
				}

				curTrack.State			= OperationState.Ready;
				curTrack.Operation		= OperationType.Detect;
				curTrack.Track			= track;
				curTrack.TryExtractAudio= false;

				// Summed here because UpdateProgress divides the weighted sum by this total.
				_totalDuration			+= curTrack.Duration;

				_downloadSourceQueue.Add(curTrack);
			}
		}

		/// <summary>
		/// Downloader initialization
		/// </summary>
		/// <returns>Result of downloading</returns>
		public override bool Download(List<URLTrackBase> tracks) {
			// An empty list finishes at once with Success and never starts the timer.
			Tracks			    = tracks;
			_currentTrackIndex	= -1; // url download index stoped

			if ( tracks.Count > 0 )
				State           = OperationState.InProcess;
			else {
				State           = OperationState.Success;
				return true;
			}

			// The direct call to CheckDetectStatus starts the first detections now instead of
			// waiting for the first 250 ms tick.
			CreateDownloadSourceQueue();	// инициализация списка URL
			CheckDetectStatus(null, null);

			_timer.Start();

			return true;

		}

		/// <summary>
		/// Выполнить детектирование трека. Если есть ещё треки, для детектирования -- обрабатывает следующую
		/// </summary>
		private void DetectTrack() {
			// Claims the first source still waiting for detection, marks it InProcess and sends
			// ChangeURL with its index. Nothing else is started here. CheckDetectStatus later
			// watches that track's parser for completion.
			_logger.Info("DetectTrack");

			var trackIndex = -1;
			for (var i = 0; i < _downloadSourceQueue.Count(); i++) // ищем треки у которых на руках ссылки не актуали и они готовы для загрузки
				if ( _downloadSourceQueue[i].State			== OperationState.Ready
				     &&
				     _downloadSourceQueue[i].Operation	== OperationType.Detect ) {
					trackIndex = i;
					break;
				}

			// Returns quietly when nothing is waiting, so extra calls from the MaxTasks loop are
			// harmless.
			if ( trackIndex == -1 ) // all tracks has actual URLs
				return;

            _downloadSourceQueue[trackIndex].Operation  = OperationType.Detect;
			_downloadSourceQueue[trackIndex].State		= OperationState.InProcess;
			_logger.Info("Track index = " + trackIndex);

            Mediator.Instance.NotifyColleagues(ViewModelMessage.ChangeURL, trackIndex);
		}

		/// <summary>
		/// Выполняет следующий загрузку следующего трека и/или распределения процентов
		/// </summary>
		private void DownloadTrack() {
			// Picks the first source ready to transfer: one in a Ready download or extraction
			// stage, or one whose detection just succeeded. It starts that source in
			// DownloadManager and marks it InProcess. One call starts at most one source.
			_logger.Debug("DownloadTrack");

			var trackIndex = -1;
			for (var i = 0; i < _downloadSourceQueue.Count(); i++) // ищем треки у которых на руках ссылки не актуали и они готовы для загрузки
				if ( ( _downloadSourceQueue[i].State		== OperationState.Ready
				       &&
				       _downloadSourceQueue[i].Operation	== OperationType.Download ) ||
				     ( _downloadSourceQueue[i].State		== OperationState.Ready
				       &&
				       _downloadSourceQueue[i].Operation	== OperationType.ExtractAudio ) ||
					 ( _downloadSourceQueue[i].State		== OperationState.Ready
				       &&
				       _downloadSourceQueue[i].Operation	== OperationType.ResumeExtractAudio ) ||
				     ( _downloadSourceQueue[i].State			== OperationState.Success
				       &&
				       _downloadSourceQueue[i].Operation	== OperationType.Detect ) ) // трек на этом этапе детектирован, состояние показывает этап, а операция - доступных источник
				{
					trackIndex = i;
					break;
				}

			if ( trackIndex == -1 ) // no tracks for downloading
				return;

			// Needs QualityInfo, which ChooseURLsToDownload fills in. Its DownloaderQInfo is cast
			// to the AlvaLin type expected by ResourceLocation.
			var location = ResourceLocation.FromQualityInfo( ((URLTrack)_downloadSourceQueue[trackIndex].Track).LinkInfo, (AlvaLin.QualityInfo)_downloadSourceQueue[trackIndex].QualityInfo.DownloaderQInfo );
			// For MP3 with TryExtractAudio set, only audio track 0 is fetched into TempPath.
			// Otherwise the whole file goes to OutputPath.
			if (_convertProperties.Format == "MP3" && _downloadSourceQueue[trackIndex].TryExtractAudio) {
				var da				= new TrackDownloadInfo();
				da.TrackType		= FM_TrackType.TYPE_AUDIO;
				da.TrackNumber		= 0;
				_downloadSourceQueue[trackIndex].Downloader = DownloadManager.Instance.Add( location, _downloadSourceQueue[trackIndex].TempPath, true, da );
				_downloadSourceQueue[trackIndex].Operation  = OperationType.ExtractAudio;
				_logger.Info("Try download audio " + System.IO.Path.GetFileName(_downloadSourceQueue[trackIndex].TempPath));
			} else {
				// нужно изменить возможные предыдущие состояния загрузок Extarctaudio
				if (_downloadSourceQueue[trackIndex].Operation == OperationType.ExtractAudio)
					_downloadSourceQueue[trackIndex].Operation  = OperationType.ResumeExtractAudio;
				else
					_downloadSourceQueue[trackIndex].Operation  = OperationType.Download;

				_downloadSourceQueue[trackIndex].Downloader		= DownloadManager.Instance.Add( location, _downloadSourceQueue[trackIndex].OutputPath, true, 0 ); // ставим на закачку

				_logger.Info("Download video " + System.IO.Path.GetFileName(_downloadSourceQueue[trackIndex].OutputPath));
			}

			_downloadSourceQueue[trackIndex].State				= OperationState.InProcess;
		}

		/// <summary>
		/// Обновить общий прогресс и прогресс треков 
		/// </summary>
		/// <returns>true если все файлы скачаны</returns>
		private bool UpdateProgress () {
			// Recomputes every source's Percent and the overall _progress. It returns true only
			// when every source counts as idle: Ready, Stopped, Success, Error, a finished parser,
			// or a downloader that is not working.
			_logger.Debug("UpdateProgress");

			var totalProgress		= 0.0;
			long allTotalPercent	= 0;			// общие проценты распределенные для данной дорожки
			var totalCount			= 0;

			if (_progress > 100)
				_logger.Debug("too big progress");

			var changed = new List<int>();

			// A source's Downloader is read only in the InProcess/Paused branches for non-Detect
			// operations, which are the only states in which DownloadTrack has set one.
			for ( var i = 0; i <_downloadSourceQueue.Count; i++ ){ // проверяем статусы закачек
				var downloader = (MyDownloader.Core.Downloader) _downloadSourceQueue[i].Downloader; // объект который загружает файл

				switch ( _downloadSourceQueue[i].State ) {
					// Sources not started add 0 to the total but still count as idle.
					case OperationState.Ready: // файл не закачивается
						_downloadSourceQueue[i].Percent	= 0;
						totalCount++;
						break;
					case OperationState.InProcess:
						case OperationState.Paused: // закачка для файла остановлена

						// в зависимости от стадии закачки определим какие проценты читать
						var operation = _downloadSourceQueue[i].Operation; // дополнительная переменная для обработки кейсов
						switch (operation) {
							case OperationType.Download:

								_logger.Debug(downloader.State.ToString());
								// The error word is tested bit by bit only to log it under the
								// matching enum. These checks do not change any state.
								if ((downloader.Error & 16U) != 0)
								{
									_logger.Info(((DownloaderError)downloader.Error).ToString());
								}

								if ((downloader.Error & 32) != 0) {
									_logger.Info(((DetectorError)downloader.Error).ToString());
								}

								if ((downloader.Error & 128U) != 0 ) {
									_logger.Info(((ConnectionError)downloader.Error).ToString());
								}
								// Any non-working downloader state counts the source as idle and
								// its share as complete, so a paused or prepared download reports
								// 100 here.
								if ( downloader.State == DownloaderState.Ended
									|| downloader.State == DownloaderState.EndedWithError
									|| downloader.State == DownloaderState.Paused
									|| downloader.State == DownloaderState.NeedToPrepare
									|| downloader.State == DownloaderState.Prepared ) {
									totalCount++;
									allTotalPercent = 100;
								} else {
									try{
										// Maps downloader progress into DetectPercent–100: a
										// progress of 50 gives 50*99/100+1 = 50, and 0 gives 1.
										allTotalPercent = (long)downloader.Progress * (100 - DetectPercent) / 100 + DetectPercent;
									}
									catch( Exception we ) {
										_logger.InfoException(_downloadSourceQueue[i].State.ToString(), we );
									}
								}
								break;
							case OperationType.ExtractAudio: // 100% percents = downloader - 90% and extract audio - 10%
								// Extraction progress is scaled into 0–90: a progress of 50 gives
								// 50*90/100 = 45. An idle downloader reports exactly 90.
								allTotalPercent				= (long)downloader.Progress;
								_logger.Debug(downloader.State.ToString());
								if ((downloader.Error & 16U) != 0) {
									_logger.Info<DownloaderError>((DownloaderError)(downloader.Error ));
								}

								if ( downloader.State == DownloaderState.Ended
									|| downloader.State == DownloaderState.EndedWithError
									|| downloader.State == DownloaderState.Paused
									|| downloader.State == DownloaderState.NeedToPrepare
									|| downloader.State == DownloaderState.Prepared ) {
									totalCount++;
									allTotalPercent = ExtractAudioPercent;
								} else
									allTotalPercent = ( allTotalPercent * ExtractAudioPercent /* 90 */ ) / 100 ;
								break;
							case OperationType.ResumeExtractAudio: // 100% percents = downloader - 90% and extract audio - 10%
								// The resumed stage fills the last 10 percent: a progress of 50
								// gives 50*10/100+90 = 95. An idle downloader reports 100.
								allTotalPercent				= (long)downloader.Progress;
								_logger.Info(downloader.State.ToString());
								if ((downloader.Error & 16U) != 0) {
									_logger.Info<DownloaderError>((DownloaderError)downloader.Error);
								}

								if ( downloader.State == DownloaderState.Ended
									|| downloader.State == DownloaderState.EndedWithError
									|| downloader.State == DownloaderState.Paused
									|| downloader.State == DownloaderState.NeedToPrepare
									|| downloader.State == DownloaderState.Prepared ) {
									totalCount++;
									allTotalPercent = 100;
								} else
									allTotalPercent = ( allTotalPercent * (100-ExtractAudioPercent) /* 10 */ ) / 100 + ExtractAudioPercent /* 90 */ ;
								break;
							// A source still detecting contributes 0 percent. It counts as idle
							// once its parser reports completion.
							case OperationType.Detect:  // не обрабатывается
								allTotalPercent		= 0;
								if (((URLTrack)_downloadSourceQueue[i].Track).Parser.IsCompleted) {
									totalCount++;
								}
								break;
						}
						_downloadSourceQueue[i].Percent	= allTotalPercent;

						// Weighting by duration makes long tracks dominate. With durations 60 and
						// 40 at 50% and 100%, the sum is 3000+4000, and dividing by a total of 100
						// gives 70.
						if ( _downloadSourceQueue[i].Duration > 0 ) {
							totalProgress	+= _downloadSourceQueue[i].Duration * allTotalPercent;
						} else {
							totalProgress	+= allTotalPercent;
						}
						// Only InProcess/Paused sources are reported to the view on each pass.
						// Finished sources keep their last Percent.
						changed.Add(i);

						break;
					case OperationState.Success: // обработка файла завершена
					case OperationState.Error: // ошибка обработки файла
						// Finished or failed transfers count as 100, while a finished or failed
						// detection counts only DetectPercent.
						totalCount++;
						switch ( _downloadSourceQueue[i].Operation ) {
							case OperationType.Download:
							case OperationType.ExtractAudio:
							case OperationType.ResumeExtractAudio:
								allTotalPercent = 100;
								break;
							case OperationType.Detect:
								allTotalPercent = DetectPercent;
								break;
						}
						// Percent is capped at 100 here, but the uncapped value feeds
						// totalProgress.
						_downloadSourceQueue[i].Percent	= Math.Min( allTotalPercent, 100 );

						if ( _downloadSourceQueue[i].Duration > 0 )	totalProgress	+= _downloadSourceQueue[i].Duration * allTotalPercent;
						else										totalProgress	+= allTotalPercent;

						break;
					case OperationState.Stopped: // стадия Canceled, но дорожка уже не сраюатывала
						totalCount++;
						break;
				}
			}

			/// totalDuration некоторое время равна нулю при детектировании -- это способ избавиться от такой проблемы
			if (_totalDuration > 0)
				totalProgress			/= _totalDuration;
			else
				totalProgress			= 100;

			// The total is clamped to 0–100 before use.
			_progress						= Math.Max(0, Math.Min(totalProgress, 100));

			foreach (int index in changed) // все значения по процентам -- как они расчитаны
				Mediator.Instance.NotifyColleagues(ViewModelMessage.Progress, index);

			_logger.Debug("UpdateProgress: " + _progress);

			// The count includes idle states, so true also means nothing is currently
			// transferring. CheckCancelState relies on this to know when cancelling can finish.
			return totalCount == _downloadSourceQueue.Count;
		}

		/// <summary>
		/// Статус детектирования
		/// </summary>
		private void CheckDetectStatus (object obj, EventArgs e) {
		// Timer handler for the detection phase. It starts the first batch of detections, then on
		// each tick settles completed parsers, tops up running detections, and switches to the
		// download phase when all sources are settled.
		_logger.Debug("CheckDetectStatus");

			if (_downloadSourceQueue.Count == 0) 
				return;

			// The first source being Ready/Detect marks the very first call, from Download. The
			// loop then starts min(MaxTasks, count) detections; with 3 tracks only 3 calls are
			// made.
			if ( _downloadSourceQueue[0].State	== OperationState.Ready
			     &&
			     _downloadSourceQueue[0].Operation == OperationType.Detect ) {
				int trackIndex;
				for ( trackIndex = 0; trackIndex < Math.Min( MaxTasks, _downloadSourceQueue.Count ); trackIndex++ ) // detect max tracks
					DetectTrack();
				return;
			}

			// Progress is refreshed before checking for cancel, and the returned idle flag tells
			// CheckCancelState whether stopping can be finalized on this tick.
			if ( CheckCancelState(UpdateProgress()) )
				return;
			#region Check still detecting
			var processedCount = 0;
			for ( var i = 0; i < _downloadSourceQueue.Count; i++ )
				switch ( _downloadSourceQueue[i].State ) {
					case OperationState.InProcess: // download progress
						// A source stays InProcess until its parser reports completion, and the
						// parser's LastError decides Success or Error.
						if ( ((URLTrack)_downloadSourceQueue[i].Track).Parser.IsCompleted ) {
							var parsableError = ( (URLTrack)_downloadSourceQueue[i].Track ).Parser.LastError;

							switch (parsableError) {
								case ParsingResult.Success: // state of success
									_downloadSourceQueue[i].State					= OperationState.Success;
                                    // FFmpegDetect parsing is recorded as a different detect
                                    // result, so the view can tell it apart from the normal detect
                                    // path.
                                    if( ((URLTrack)_downloadSourceQueue[i].Track).Parser.Operation == MediaSiteParser.OperationType.FFmpegDetect)
                                        _downloadSourceQueue[i].Track.DetectResult		= URLTrackBase.DetectResultType.SupportedDetected; // отображаем, что был ffmpeg
                                    else
									    _downloadSourceQueue[i].Track.DetectResult		= URLTrackBase.DetectResultType.SupportedDetect;
									break;
								default: // state of error
									_downloadSourceQueue[i].Track.DetectResult		= URLTrackBase.DetectResultType.SupportedDetect;
									_logger.Error( string.Format( "Detect error: Track {0} detected with error {1}", _downloadSourceQueue[i].Name, parsableError ) );
									_lastParserError		= parsableError;
									_downloadSourceQueue[i].State					= OperationState.Error;
									// The whole operation turns to Error only when every source
									// has failed; a partial failure keeps going.
									if ( CheckDownloadErrors() )
										State							= OperationState.Error;
									Mediator.Instance.NotifyColleagues(ViewModelMessage.ChangeURL, i);
									break;
							}
							processedCount++;
							// Each settled detection frees a slot, so one more waiting source is
							// claimed to keep up to MaxTasks detections running.
							DetectTrack();
						}
						break;
					case OperationState.Success:
					case OperationState.Error:
						processedCount++;
						break;
				}
			// Every source is now Success or Error, so the detection handler is removed and the
			// timer is restarted only if the quality choice allows downloading to go on.
			if ( processedCount == _downloadSourceQueue.Count() ) {
				_timer.Stop();
				_timer.Tick	-= CheckDetectStatus;
				if (ChooseURLsToDownload()) {
					_timer.Tick			+= CheckDownloadStatus;
					_timer.Start();
				}
			} // else continue detecting
			#endregion
		}

		/// <summary>
		/// Check errors during detection or downloading
		/// </summary>
		/// <returns>True -- if we found all critical errors</returns>
		private bool CheckDownloadErrors () {
			// Returns true only when State is not yet Error and every source is Error. An empty
			// queue also returns true, and a State already in Error returns false.
			try {
				if ( State != OperationState.Error ) {
					for ( int i = 0; i < _downloadSourceQueue.Count; i++ ) {
						if ( _downloadSourceQueue[i].State != OperationState.Error ) {
							return false;
						}
					}
					return true;
				}
			} catch ( Exception e ) {
				_logger.ErrorException( "CheckConvertErrors Exception: ", e );
			}
			return false;
		}

		/// <summary>
		/// Check cancel state for all sources
		/// </summary>
		/// <param name="allSourcesFree">all download sources are free</param>
		/// <returns>Cancel was happened</returns>
		private bool CheckCancelState (bool allSourcesFree) {
			// Once cancelled, this always reports true so the caller skips its normal work. The
			// run is finalized only after UpdateProgress reports every source idle; until then
			// later ticks call this again.
			if ( State == OperationState.Canceled ) {
				if ( allSourcesFree ) {
					State = OperationState.Stopped;

					_logger.Debug( "Converter cancelled" );
					_timer.Stop();

					#region Normalize Track State
					// Sources that ended in Error, finished a transfer, or never started detection
					// keep their state. Every other source is marked Stopped and reported to the
					// view.
					for ( int i = 0; i <_downloadSourceQueue.Count; i++ ){
						if (_downloadSourceQueue[i].State == OperationState.Error)
							continue;
						if ( _downloadSourceQueue[i].State		== OperationState.Success
							 &&
							 _downloadSourceQueue[i].Operation	== OperationType.Download )
							continue;
						if ( _downloadSourceQueue[i].State		== OperationState.Success
							 &&
							 _downloadSourceQueue[i].Operation	== OperationType.ResumeExtractAudio )
							continue;
						if ( _downloadSourceQueue[i].State		== OperationState.Success
							 &&
							 _downloadSourceQueue[i].Operation	== OperationType.ExtractAudio )
							continue;
						if ( _downloadSourceQueue[i].State		== OperationState.Ready
							 &&
							 _downloadSourceQueue[i].Operation	== OperationType.Detect )
							continue;

						_downloadSourceQueue[i].State			= OperationState.Stopped;

						Mediator.Instance.NotifyColleagues(ViewModelMessage.ChangeURL, i);
					}
					#endregion
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Choose URLs to download
		/// </summary>
		/// <returns>Result of operation</returns>
		private bool ChooseURLsToDownload () {
			// Chooses a quality for each source that did not fail detection. It then decides
			// whether partial failure still allows downloading, and sends the expected byte total
			// to the view.
			long totalFileSize			= 0;
			var errorCounter				= 0;
			// составим список треков и выберем их качество которые должны скачиватсья
			for ( var i = 0; i < _downloadSourceQueue.Count; i++ ) {
				if ( _downloadSourceQueue[i].State == OperationState.Error ) {
					errorCounter++;
				} else {
					// получаем qualityInfo
					_downloadSourceQueue[i].QualityInfo			= QualityInfoToDownload(_downloadSourceQueue[i].Track, _convertProperties); 
					// Only MP3 sources flagged for audio extraction add their known size to the
					// total; other sources add nothing.
					if ( _convertProperties.Format == "MP3" && _downloadSourceQueue[i].TryExtractAudio ) {
						totalFileSize					+= ((AlvaLin.QualityInfo)_downloadSourceQueue[i].QualityInfo.DownloaderQInfo).m_size;
					}
					Mediator.Instance.NotifyColleagues(ViewModelMessage.ChangeURL, i);
				}
			}
			// If every source failed there is nothing to download, so the timer stops and the
			// operation fails.
			if ( errorCounter == _downloadSourceQueue.Count ) { // all files has errors
				_timer.Stop();
				State										= OperationState.Error;
				return false;
			}
			if ( errorCounter > 0 )
				if ( JoinSettings.Join && _convertProperties.Format != "Youtube" || (_convertProperties.Format == "BD" || _convertProperties.Format == "DVD") ) {
					_timer.Stop();
					State										= OperationState.Error;
					return false;
				}

			Mediator.Instance.NotifyColleagues(ViewModelMessage.ConvertSizeInBytes, totalFileSize);
			return true;
			/// true -- can continue downloading -- only some tracks out of downloading
		}
		#region Interractive methods
		public override void Pause () {
			// Only an InProcess run can pause. Sources are marked Paused at once and the view is
			// told, while the downloaders themselves are paused later by the worker.
			if ( State == OperationState.InProcess ) {
				State = OperationState.Paused;
				_timer.Stop();

				_logger.Debug( "Before download pause: " + DateTime.Now );
				for ( var i = 0; i < _downloadSourceQueue.Count; i++ ) {
					if ( _downloadSourceQueue[i].State == OperationState.InProcess ) {
						_downloadSourceQueue[i].State = OperationState.Paused;
						// A source with YouTube-protocol quality info shows 0 percent while
						// paused.
						if ( _downloadSourceQueue[i].QualityInfo != null && ((AlvaLin.QualityInfo)_downloadSourceQueue[i].QualityInfo.DownloaderQInfo).m_protocol == Protocol.PROT_YOUTUBE ) // youtube special
							_downloadSourceQueue[i].Percent = 0;

						Mediator.Instance.NotifyColleagues(ViewModelMessage.ChangeURL, i);
						// Переводим файл в состояние LoadPaused
					}
				}

				// The worker runs the downloader pause/start calls on a background thread. If it
				// is still busy from the previous call, it is run again once it completes.
				if ( !_pauseResumeWorker.IsBusy )
					_pauseResumeWorker.RunWorkerAsync();
				else
					_pauseResumePending = true;
				_logger.Debug("After download pause: " + DateTime.Now);
			}
		}

		public override void Resume () {
			// Sources go back to InProcess before the worker runs, because the worker restarts
			// only downloaders that belong to non-Detect sources and only while State is
			// InProcess.
			if ( State == OperationState.Paused ) {
				State = OperationState.InProcess;
				for ( var i = 0; i < _downloadSourceQueue.Count; i++ ) {
					if ( _downloadSourceQueue[i].State == OperationState.Paused ) {
						_downloadSourceQueue[i].State = OperationState.InProcess;

						Mediator.Instance.NotifyColleagues(ViewModelMessage.ChangeURL, i);
					}
				}
				if ( !_pauseResumeWorker.IsBusy )
					_pauseResumeWorker.RunWorkerAsync();
				else
					_pauseResumePending = true;
				_timer.Start();
			}
		}

		public override void Cancel ( object obj = null ) {
			// A paused run has a stopped timer, so it is restarted here; without it no tick would
			// reach CheckCancelState to finish the cancel.
			if ( State == OperationState.InProcess || State == OperationState.Creating || State == OperationState.Paused ) {
				if ( State == OperationState.Paused )
					_timer.Start();
				
				State = OperationState.Canceled;

				for ( var i = 0; i < _downloadSourceQueue.Count; i++ ) {
					// Only sources that passed detection have a DownloadManager entry; active or
					// paused ones are removed from the manager by their index in its Downloads
					// list.
					if ( _downloadSourceQueue[i].Operation != OperationType.Detect ) {
						if ( _downloadSourceQueue[i].State == OperationState.InProcess || _downloadSourceQueue[i].State == OperationState.Paused ) {
							_logger.Info("Track " + i + " cancel downloading");

							DownloadManager.Instance.RemoveDownload( DownloadManager.Instance.Downloads.IndexOf( (IDownloader)_downloadSourceQueue[i].Downloader )  );
							_logger.Info("Cancel returned");
						}
					}
				}
			} else {
				// Cancel on a run that is not active just stops the timer and marks it Stopped.
				_timer.Stop();
				State											= OperationState.Stopped;
			}
		}
		#endregion
		#region BackGroundWorkersDo
		private void PauseResumeWorkerCompleted (object sender, RunWorkerCompletedEventArgs e) {
			// Replays a Pause or Resume that arrived while the worker was busy, so the downloaders
			// end up matching the latest State.
			if ( _pauseResumePending ) {
				_pauseResumePending = false;
				_pauseResumeWorker.RunWorkerAsync();
			}
		}
		/// <summary>
		/// Runs off the UI thread. It repeats passes over the downloaders until a pass changes
		/// none, pausing working ones while State is Paused and starting paused ones while it is
		/// InProcess. State is read fresh on every pass, so a change made in between redirects the
		/// next pass.
		/// </summary>
		private void PauseResumeWorkerDoWork (object sender, DoWorkEventArgs e) {
			var dowork = true;

			while ( dowork ) {
				// A cancel ends the loop, and Stopped returns at once; either way Completed still
				// fires and may replay a pending request.
				if ( State == OperationState.Canceled )
					break;
				if ( State == OperationState.Stopped )
					return;

				dowork = false;

				for ( var i = 0; i < _downloadSourceQueue.Count; i++ )
					if ( _downloadSourceQueue[i].Operation != OperationType.Detect ) {
						var downloader		= (MyDownloader.Core.Downloader)_downloadSourceQueue[i].Downloader;

						if ( State == OperationState.Paused ) {
							if ( downloader.State == DownloaderState.Working || downloader.State == DownloaderState.WaitingForReconnect ||
							     downloader.State == DownloaderState.Preparing || downloader.State == DownloaderState.Prepared ) {
								downloader.Pause();
								dowork		= true;
							}
						} else if ( State == OperationState.InProcess ) {
							if ( downloader.State == DownloaderState.Paused || downloader.State == DownloaderState.Pausing ) {
								downloader.Start();
								dowork		= true;
							}
						}
					}
			}
		}
		#endregion


		/// <summary>
		/// Получение ошибки конвертирования из числового значения
		/// </summary>
		/// <param name="error">Числовое значение ошибки</param>
		/// <returns>Ошибка из перечня</returns>
		private static DownloadError DownloadErrorFromUInt (uint error) {
			// Bit 128 is tested first and wins. Otherwise, with bit 16 set, only the exact values
			// listed map to specific errors: 17 gives URLDead, while 20 has bit 16 set but no case
			// and gives GeneralError. Zero, or a value with neither bit set, gives None.
			if ( error != 0 ) {
				if ( ( error & 128 ) != 0 ) //128
					return DownloadError.ConnectionError;
				if ( ( error & 16 ) != 0 ) {
					switch ( error ) {
						case 17: //DownloaderError.DLD_URL_DEAD
							return DownloadError.URLDead;
						case 19: //DownloaderError.DLD_URL_GETTING_TIMEOUTED
							return DownloadError.TimeOut;
						case 18: //DownloaderError.DLD_URL_GETTING_FORBIDDEN
							return DownloadError.AccessForbidden;
						case 21: //DownloaderError.DLD_DOWNLOADING_STOPPED_BY_TIMEOUT_ERROR
							return DownloadError.TooLongBreak;
						default:
							return DownloadError.GeneralError;
					}
				}
			}
			return DownloadError.None;
		}

		private long SizeOfFileInBytes (AlvaLin.QualityInfo qInfo, TimeSpan duration) {
			// A known size is used directly. Otherwise the estimate is duration in seconds times
			// the video bitrate, and 0 when there is neither.
			if (qInfo.m_size > 0) {
				return qInfo.m_size;			
			}
			if (qInfo.m_video != null) {
				return (long) (duration.TotalSeconds * qInfo.m_video.Bitrate);
			}
			return 0;
		}


		/// <summary>
		/// Return best quality info to download
		/// </summary>
		/// <param name="track">Track</param>
		/// <returns>Quality info object</returns>
		public static AlvaLin.QualityInfo QualityInfoToDownloadStatic (URLTrack track, SettingsBase cProps) {
			// A null track yields an empty QualityInfo. A track with no links can still yield null
			// at the end.
			if (track == null) {
				return new AlvaLin.QualityInfo();
			}

			int necessaryWidth;
			int necessaryHeight;

			var preset = cProps.LoadPreset();

			// расчет размера видео, до которого его нужно скачивать
			switch (cProps.Format) {
				case "Youtube":
				case "BD":
					necessaryWidth		= ConverterBase.HDWidth;
					necessaryHeight		= ConverterBase.HDHeight;
					break;
				case "DVD":
					switch ((cProps as DVDSettings).VideoFormat.Height) {
						case 288:
							necessaryWidth = Math.Max(352, (288 * (cProps as DVDSettings).VideoFormat.FrameAspectX) / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							necessaryHeight = Math.Max(288, (352 * (cProps as DVDSettings).VideoFormat.FrameAspectY) / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						case 480:
							necessaryWidth = Math.Max(720, (480 * (cProps as DVDSettings).VideoFormat.FrameAspectX) / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							necessaryHeight = Math.Max(480, (720 * (cProps as DVDSettings).VideoFormat.FrameAspectY) / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						case 576:
							necessaryWidth = Math.Max(720, (576 * (cProps as DVDSettings).VideoFormat.FrameAspectX) / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							necessaryHeight = Math.Max(576, (720 * (cProps as DVDSettings).VideoFormat.FrameAspectY) / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						case 240:
							necessaryWidth = Math.Max(352, (240 * (cProps as DVDSettings).VideoFormat.FrameAspectX) / (cProps as DVDSettings).VideoFormat.FrameAspectY);
							necessaryHeight = Math.Max(240, (352 * (cProps as DVDSettings).VideoFormat.FrameAspectY) / (cProps as DVDSettings).VideoFormat.FrameAspectX);
							break;
						default:
							necessaryWidth		= 64;
							necessaryHeight		= 36;
							break;
					}
					break;
				case "MP3":
					necessaryWidth		= 0;
					necessaryHeight		= 0;
					break;
				default:
					int outputPresetWidth, outputPresetHeight;
					// Other formats take the preset's output size, computed against the HD size.
					OutputPropertiesCalcBase.OutputWidthHeight( preset, ConverterBase.HDWidth, ConverterBase.HDHeight, out outputPresetWidth, out outputPresetHeight );
					necessaryWidth		= outputPresetWidth;
					necessaryHeight		= outputPresetHeight;
					break;
			}

			AlvaLin.QualityInfo qualityInfo = null;
			if (cProps.Format != "MP3") {
				AlvaLin.QualityInfo anyVideoQuality = null;
				foreach ( var qi in track.LinkInfo.VideoLink ) {
					if (qi.m_video != null) {
						_logger.Debug("Size of file: " + qi.m_size);
						// The first video link with a positive size becomes the start candidate if
						// its width is within HD width. A wider one is only kept as a last resort,
						// and a later wide link replaces it.
						if (qualityInfo == null) { // установили 1-ый попавшийся вариант
							if (qi.m_size > 0) {
								if (qi.m_video.Width <= ConverterBase.HDWidth) {
									qualityInfo = qi;
								} else {
									anyVideoQuality = qi;
								}
							}
						} else { // проверяем качество текущего
							_logger.Debug("Size = " + qi.m_video.Width + "x" + qi.m_video.Height);
							// Once a candidate exists, only links within HD width are compared. A
							// wider link replaces a candidate that falls short of the needed size.
							// A link no wider replaces it when it still meets the needed size,
							// which moves toward the smallest link that is large enough.
							if ( qi.m_video.Width <= ConverterBase.HDWidth ) {
								if ( qi.m_video.Width > qualityInfo.m_video.Width ) { // new is better
									if ( qualityInfo.m_video.Width <  necessaryWidth || qualityInfo.m_video.Height <  necessaryHeight ) { // previous quality doesn't satisfy
										qualityInfo							= qi;
									}
								} else { // old is better. check need for replacing
									if ( qi.m_video.Width >= necessaryWidth && qi.m_video.Height >= necessaryHeight ) { // old track is good but not the best
										qualityInfo							= qi;
									}
								}
							}
						}
					}
				}
				if (anyVideoQuality != null && qualityInfo == null) {
					qualityInfo = anyVideoQuality;
				}
			} else {
				// For MP3 the highest audio bitrate wins. On a tie, the specific codec and format
				// values tested here take precedence.
				foreach ( var qi in track.LinkInfo.VideoLink ) {
					if (qi.m_audio != null) {
						_logger.Debug("Audio codec " + qi.m_audio.CodecID);
						_logger.Debug("Audio bitrate " + qi.m_audio.Bitrate);
						if (qualityInfo == null) {
							qualityInfo = qi;
						} else {
							if ( qi.m_audio.Bitrate > qualityInfo.m_audio.Bitrate ) {
								qualityInfo = qi;
							} else if ( qi.m_audio.Bitrate == qualityInfo.m_audio.Bitrate ) {
								if ((int)qi.m_audio.CodecID == 86018 && (int)qi.m_formatType == 2) {
									qualityInfo = qi;
								}
							}
						}
					}
				}
			}
			// Falls back to the first link when nothing matched, so any track with links gets some
			// quality.
			if (qualityInfo == null && track.LinkInfo.VideoLink.Count > 0) {
				qualityInfo = track.LinkInfo.VideoLink[0];
			}
			
			if (qualityInfo != null) {
				if (qualityInfo.m_video != null) {
					_logger.Debug("Chosen size = " + qualityInfo.m_video.Width + "x" + qualityInfo.m_video.Height);
				}
				if (qualityInfo.m_audio != null) {
					_logger.Debug("Chosen audio codec = " + qualityInfo.m_audio.CodecID);
					_logger.Debug("Chosen audio bitrate = " + qualityInfo.m_audio.Bitrate);
				}
			}
			return qualityInfo;
		}

		/// <summary>
		/// Return best quality info to download
		/// </summary>
		/// <param name="track">Track</param>
		/// <returns>Quality info object</returns>
		public override ConverterCommon.Models.QualityInfo QualityInfoToDownload (URLTrackBase track, SettingsBase cProps) {
			// Tracks of another URLTrackBase type get an empty QualityInfo. URLTrack results are
			// converted to the common model by DownloadQInfoToQualityInfo.
			if ( !( track is URLTrack ) )
				return new ConverterCommon.Models.QualityInfo();

			return DownloadQInfoToQualityInfo(QualityInfoToDownloadStatic(( URLTrack ) track, cProps));
		}

		// выводит сообщение о последней ошибке
		public override void ShowErrorMessage() {
			// Parser errors are checked before downloader errors, and the first matching case
			// shows its dialog and returns. The "no video" messages are used only for a
			// single-track run. Anything unmatched falls through to the generic download error
			// dialog.
			_logger.Info( "ParserError: " + _lastParserError + "  DownloaderError: " + _lastDownloaderError );

			switch ( _lastParserError ) {
				case ParsingResult.InternetProblems:
					DravotoDialog.Show( QuavaLia.MsgTitleConnectionError,
					                     QuavaLia.MsgTextConnectionError );
					return;
				case ParsingResult.NoLinks:
					if ( Tracks.Count == 1 ) {
						DravotoDialog.Show( QuavaLia.MsgTitleNoVideo,
						                     QuavaLia.MsgTextNoVideo );
						return;
					}
					break;
			}

			switch ( _lastDownloaderError ) {
				case DownloadError.AccessForbidden:
					if ( Tracks.Count == 1 ) {
						DravotoDialog.Show( QuavaLia.MsgTitleNoVideo,
						                     QuavaLia.MsgTextNoVideo );
						return;
					}
					break;
				case DownloadError.ConnectionError:
					DravotoDialog.Show( QuavaLia.MsgTitleConnectionError,
					                     QuavaLia.MsgTextConnectionError );
					return;
			}

			DravotoDialog.Show( QuavaLia.MsgTitleDownloadingError,
			                     MiroVia.MsgTextDownloadError );
		}
		#endregion
	}
}
