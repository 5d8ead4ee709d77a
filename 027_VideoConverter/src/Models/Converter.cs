/*
 * Drives one conversion run from setup to start. Init clears the per-run state. PrepareToConvert
 * creates the engine for the current format (the DVD menu, the BD menu or the general converter)
 * and makes sure the output folder exists. Tracks then go into Tracks, PreparedTrackSources and
 * m_SourceQueue, either in bulk or one at a time through AddURLTrack, and each step adds to the
 * size estimate in m_SizeInBytes. Convert sets the final output paths, marks the run InProgress
 * and starts a 250 ms timer whose CheckConvertStatus handler takes over. The expected order is
 * Init, then preparation, then Convert. For disc and joined runs, AddURLTrack calls Convert itself
 * once TrackCount tracks have arrived.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common;
using Common.Presets;
using Common.CodecProfiles;
using Common.Properties;
using FMDVDMenuLib;
using FMDetector;
using FMMediaSourceLib;
using FMTransformBaseLib;
using ValviNia;
using QuavaLia;
using Dravoto.GlobalSettings;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VideoConverter.DataConverters;
using FmResources;
using FMTransformBaseLib.Media;
using TransformsDefaultSettings;
using Common.ConvertativeFunctions;
using RalreRia;
using Common.UploadFilters;

namespace VideoConverter.Models
{
	public partial class Converter
	{
		/// <summary>
		/// General conversion engine, created by PrepareToConvert only for formats other than DVD
		/// and BD.
		/// </summary>
		private ValviNia.VideoConverter m_Converter = null;
		/// <summary>
		/// Menu engine, created only when the current format is "DVD".
		/// </summary>
		private CDVDMenu m_DVDMenu = null;
		/// <summary>
		/// Menu engine, created only when the current format is "BD".
		/// </summary>
		private BDWriter.BDMenu m_BDMenu = null;
		/// <summary>
		/// Tracks in the order they will be converted. ReorganizeURLTracks can replace this list
		/// with a reordered one.
		/// </summary>
		public List<Track> Tracks { get; set; }
		/// <summary>
		/// Media sources for the tracks. ReorganizeURLTracks looks up an entry here by the index of
		/// the matching track in Tracks.
		/// </summary>
		private List<object> PreparedTrackSources { get; set; }
		/// <summary>
		/// Reset to false at the start of every PrepareToConvert.
		/// </summary>
		private bool _delayPause = false;

		public bool CanPause { get; private set; }

		private ErrorType m_Error;
		public ErrorType Error
		{
			get { return m_Error; }
		}

		private bool m_DVDIntTemp = false;
		 /// <summary>
		 /// Entries to convert. Joined, DVD and BD runs keep their single output in entry 0, and
		 /// Convert writes that entry's OutputPath directly.
		 /// </summary>
		 private List<ConvertSource> m_SourceQueue;
		 public List<ConvertSource> SourceQueue
		 {
		 	get { return m_SourceQueue; }
		 }

		/// <summary>
		/// Set to -1 by PrepareToConvert, before any track has started.
		/// </summary>
		private int m_CurrentTrackIndex;
		public int CurrentTrackIndex
		{
			get { return m_CurrentTrackIndex; }
		}

		/// <summary>
		/// Polls the conversion every 250 ms once Convert starts it.
		/// </summary>
		private DispatcherTimer m_Timer;

		private ConvertProperties m_ConvertProperties;
		private Options m_Options;

		int SlideShowWidth = 0;
		int SlideShowHeight = 0;
		bool UseSlideShow = false;
		public SlideShowTrack SlideShowTrack = null;

		/// <summary>
		/// Folder name under the temp folder. It is not used in this part of the class.
		/// </summary>
		String m_TMPDVDPath = "Temp_do_not_remove_this_folder";
		/// <summary>
		/// Folder under m_Options.TempFolder that receives DVD or BD output when the burn action is
		/// not SaveFolder.
		/// </summary>
		String m_DVDPath = "DVD_do_not_remove_this_folder";
		/// <summary>
		/// Path is fixed when the object is built. Init deletes the file if it exists.
		/// </summary>
		String m_TMPNoImagePath = System.IO.Path.Combine(Common.Regedit.SpecialFolder_MyDocuments("C:\\"), "Dravoto\\MiroVia\\NoImage.png");

		
		/// <summary>
		/// Kept as a double while sizes are added up; the public property truncates it to long.
		/// </summary>
		private double m_SizeInBytes = 0;
		public long SizeInBytes
		{
			get { return (long)m_SizeInBytes; }
		}

		/// <summary>
		/// Win32 fallback that CheckFreeSpace uses when DriveInfo throws.
		/// </summary>
		[DllImport("Kernel32", EntryPoint = "GetDiskFreeSpaceEx")]
		public static extern bool GetDiskFreeSpaceEx(string lpszPath, ref long lpFreeBytesAvailable, ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes); 

		private long m_TotalDuration = 0;

		public long TotalDuration
		{
			get { return m_TotalDuration; }
			set { m_TotalDuration = value; }
		}
		
		/// <summary>
		/// Both limits are in microseconds, as the converter's name says: 5 minutes is 300,000,000
		/// and 1 hour is 3,600,000,000.
		/// </summary>
		private readonly long MinTotalDurationForSpeedTest = (long)TimeSpanToMicroSecsConverter.Convert(TimeSpan.FromMinutes(5));
		private readonly long MaxFileDurationForAutoSpeedTest = (long)TimeSpanToMicroSecsConverter.Convert(TimeSpan.FromHours(1));

		private long m_ConvertedTracksDuration = 0;

		/// <summary>
		/// Number of tracks expected in the run. AddURLTrack compares it with Tracks.Count to tell
		/// when the last track has arrived.
		/// </summary>
		public int TrackCount { get; set; }
		private Dictionary<object, TransformVisualisation2> visualisations;
		private OperationState m_State;

		public OperationState State
		{
			get { return m_State; }
			set { m_State = value; }
		}

		/// <summary>
		/// Only builds empty collections and the timer. No engine exists until PrepareToConvert
		/// picks one by format.
		/// </summary>
		public Converter(Options options, ConvertProperties cProps)
		{
			this.CanPause = true;
			this.m_Options = options;
			this.m_ConvertProperties = cProps;

			Tracks = new List<Track>();

			m_CurrentTrackIndex = 0;

			m_SourceQueue = new List<ConvertSource>();
			this.PreparedTrackSources = new List<object>();

			m_Timer = new DispatcherTimer();
			m_Timer.Tick += CheckConvertStatus;
			m_Timer.Interval = TimeSpan.FromMilliseconds(250);

			visualisations = new Dictionary<object, TransformVisualisation2>();
		}

		/// <summary>
		/// Resets the sizes, durations, progress, queue and tracks for a new run. TrackCount and
		/// any engines created earlier are left as they are, and a failure to delete the no-image
		/// file is only traced.
		/// </summary>
		public void Init()
		{
			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Init", "Converter");
			SlideShowTrack = null;
			m_Progress = 0;
			m_State = OperationState.Null;
			m_TotalDuration = 0;
			m_ConvertedTracksDuration = 0;
			m_SizeInBytes = 0;
			m_SourceQueue.Clear();
			m_URLTracksInJoin = null;
			m_DVDIntTemp = false;
			Tracks.Clear();

			if (File.Exists(m_TMPNoImagePath))
			{
				try
				{
					File.Delete(m_TMPNoImagePath);
				}
				catch (Exception)
				{
					System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Can not delete no image");
				}
			}
		}

		/// <summary>
		/// Runs the private preparation, then the track-source and queue steps. SizeInBytes is the
		/// queue estimate truncated to long, or 0 when preparation fails.
		/// </summary>
		public bool PrepareToConvert(int trackCount, out long SizeInBytes, bool UseSlideShow = false)
		{
			this.UseSlideShow = UseSlideShow;
			Trace.WriteLine("Converter: PrepareConverterToConvert begin");
			bool prepared = PrepareToConvert(trackCount);
			Trace.WriteLine("Converter: PrepareConverterToConvert: PrepareToConvert returns " + prepared);
			if (prepared) 
			{
				PrepareTrackSources(UseSlideShow);
				Trace.WriteLine("Converter: PrepareTrackSources end");
				SizeInBytes = (long)CreateSourceQueue();
			}
			else
			{
				SizeInBytes = 0;
			}
			Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "PrepareToConvert function end", "Converter");
			Trace.WriteLine("Converter: PrepareConverterToConvert end");
			return prepared;
		}

		/// <summary>
		/// Returns false, with state Error and CreateOutputFolderFailed, only when the output
		/// folder cannot be created. Only the engine matching the current format is replaced;
		/// engines from earlier runs stay set.
		/// </summary>
		private bool PrepareToConvert(int trackCount)
		{
			Trace.WriteLine("PrepareToConvert function begin", "Converter");
			this.TrackCount = trackCount;
			this._delayPause = false;
			switch (m_ConvertProperties.CurrentFormat)
			{
				// Each COM engine is created from its CLSID; the cast throws if the object lacks
				// the expected interface.
				case "DVD": m_DVDMenu = (CDVDMenu)Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("04157D2A-23DB-4CBA-ADA4-948FDFF1046C"))); break;
				case "BD": m_BDMenu = new BDWriter.BDMenu(); break;
				default: m_Converter = (ValviNia.VideoConverter)Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("6CAED971-B10E-47D8-BF97-98F029BE2ED5"))); break;
			}

			m_CurrentTrackIndex = -1;
			m_State = OperationState.Null;

			String path = "";

			path = m_ConvertProperties.OutputDirectory;

			// No folder is created for Youtube runs, or for DVD or BD runs that stay in the temp
			// folder.
			if (!((m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD") && (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.StayTemp)))
				if (m_ConvertProperties.CurrentFormat != "Youtube")
				{
					try
					{
						// With SaveFolder the disc folder itself is made later, so only its parent
						// is created here: "D:\Out\Disc" creates "D:\Out".
						if (m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD")
							if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
								path = Path.GetDirectoryName(path);
						if (!Directory.Exists(path))
						{
							try
							{
								Directory.CreateDirectory(path);
							}
							catch (Exception ex)
							{
								Trace.WriteLine("Converter.PrepareToConvert Exception: " + ex, "Converter");
								m_State = OperationState.Error;
								m_Error = ErrorType.CreateOutputFolderFailed;
								Trace.WriteLine("PrepareToConvert function end", "Converter");
								return false;
							}
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine("Converter.PrepareToConvert Exception: " + ex, "Converter");
						m_State = OperationState.Error;
						m_Error = ErrorType.CreateOutputFolderFailed;
						Trace.WriteLine("PrepareToConvert function end", "Converter");
						return false;
					}
				}

			Trace.WriteLine("PrepareToConvert function end", "Converter");
			return true;
		}

		/// <summary>
		/// Maps each requested join position to its URL track. It is filled only for DVD, BD or
		/// joined runs of more than one track, and ReorganizeURLTracks consumes it.
		/// </summary>
		Dictionary<int, URLTrack> m_URLTracksInJoin = null;
		/// <summary>
		/// Adds one downloaded file from the temp folder as a track. A failed open records an error
		/// and returns false. On success the media source is stored and a per-format source is
		/// built or enlarged, and when this is the last track of a disc or joined run the
		/// conversion starts.
		/// </summary>
		public bool AddURLTrack(URLTrack track, int positionInJoin, out long SizeInBytes)
		{
			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "AddURLTrack to converter");
			MediaSourceFile mediaFile = (MediaSourceFile)Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));

			Tracks.Add(track);

			if (m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD" || (m_ConvertProperties.Join && TrackCount > 1))
			{
				if (m_URLTracksInJoin == null)
				{
					m_URLTracksInJoin = new Dictionary<int, URLTrack>();
				}
				try
				{
					// A repeated position makes Dictionary.Add throw. The exception is only
					// traced, so the track registered first keeps the slot.
					m_URLTracksInJoin.Add(positionInJoin, track);
				}
				catch (Exception)
				{
					Trace.WriteLine("Add url to join exception");
				}
			}

			ConvertSource source = new ConvertSource();
			// Any nonzero result from Open counts as a failed open.
			if (mediaFile.Open(System.IO.Path.Combine(m_Options.TempFolder, track.FileName)) != 0)
			{
				SizeInBytes = 0;

				// && binds before ||, so this reads as (Join with more than one track) or DVD or
				// BD or a single track. In those runs one bad file fails the whole run and closes
				// it. Otherwise only an error entry for this track is queued.
				if (m_ConvertProperties.Join && TrackCount > 1 || (m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD" || TrackCount == 1))     
				{
					if (m_SourceQueue.Count == 0)
					{
						ConvertSource s = new ConvertSource();
						m_SourceQueue.Add(s);
						m_SourceQueue[0].Track = track;
					}
					m_SourceQueue[0].State = OperationState.Error;
					m_State = OperationState.Error;
					Close();
				}
				else                                             
				{
					source.Duration = (long)TimeSpanToMicroSecsConverter.Convert(track.Duration);
					source.Name = track.Title;
					source.Track = Tracks[Tracks.Count - 1];
					source.State = OperationState.Error;
					m_SourceQueue.Add(source);
				}

				// Reports the index of the last queue entry, which is the entry just marked as
				// failed.
				if (this.StateChanged != null)
				{
					StateChanged(m_SourceQueue.Count - 1);
				}

				return false;
			}

			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Downloaded track duration: " + MicroSecsToTimeSpanConverter.Convert(mediaFile.Duration).ToString());
			track.MediaSource = mediaFile as MediaSource;
			PreparedTrackSources.Add(track.MediaSource);
			// Reordering waits until every expected track is present, because it fills every slot
			// up to Tracks.Count.
			if (m_ConvertProperties.CurrentFormat == "DVD" || m_ConvertProperties.CurrentFormat == "BD" || (m_ConvertProperties.Join && TrackCount > 1))
				if (TrackCount == Tracks.Count)
				{
                    ReorganizeURLTracks();
					m_URLTracksInJoin = null;
				}

			Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "CreateSourceQueue function begin", "Converter");
			Preset conv = this.LoadPreset();
			VideoCodecPreset codecPreset = this.LoadCodecPreset();

			switch (m_ConvertProperties.CurrentFormat)
			{
				// Nothing is converted until the last track arrives. The queue is rebuilt when
				// joining or when no entry exists yet.
				case "DVD":
					if (TrackCount == Tracks.Count)
					{
						if (m_ConvertProperties.Join && Tracks.Count > 1 || m_SourceQueue.Count == 0)
							m_SizeInBytes = CreateSourceQueue();

						if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
						{
							if (Directory.Exists(m_ConvertProperties.OutputPath))
							{
								// Picks the first free numbered name. If "D:\Disc" and "D:\Disc
								// (1)" exist, the result is "D:\Disc (2)".
								int i = 1;
								while (Directory.Exists(m_ConvertProperties.OutputPath + " (" + i + ")")) i++;
								source.OutputPath = m_ConvertProperties.OutputPath + " (" + i + ")";
							}
							else
								source.OutputPath = m_ConvertProperties.OutputPath;
						}
						else
							m_SourceQueue[0].OutputPath = Path.Combine(m_Options.TempFolder, m_DVDPath);

						Convert();
					}
					SizeInBytes = (long)m_SizeInBytes;
					return true;

				case "Youtube":
					SizeInBytes = 0;
					// A joined Youtube run rebuilds the whole queue from scratch once all tracks
					// are in.
					if (m_ConvertProperties.Join && TrackCount > 1)
					{
						if (TrackCount == Tracks.Count)
						{
							this.m_SourceQueue.Clear();
							UseSlideShow = true;
							CreateYoutubeSourceQueue();
							SizeInBytes = (long)m_SizeInBytes;
							Convert();
						}
					}
					else
					{
						// CreateYoutubeSource may add several entries, so only those from oldCount
						// onward are sized; earlier entries are not counted twice.
						int oldCount = this.m_SourceQueue.Count;
						CreateYoutubeSource(track);
						var count = this.m_SourceQueue.Count;
						for (int i = oldCount; i < count; ++i)
						{
							m_SizeInBytes += FillFormats(conv, codecPreset, m_SourceQueue[i]);
						}

						SizeInBytes = (long)m_SizeInBytes;
					}
					return true;
				default:
					// A joined run gets one source whose name is made unique in the output
					// directory. Its size replaces the running total instead of adding to it.
					if (m_ConvertProperties.Join && TrackCount > 1)
					{
						if (TrackCount == Tracks.Count)
						{
							if (this.m_SourceQueue.Count == 0)
							{
								source = new ConvertSource();
								m_SourceQueue.Add(source);
								List<string> list = new List<string>();
								list.Add(m_ConvertProperties.OutputFileName);
								list = ConvertUploadManager.UniqueFileNames(list, m_ConvertProperties.OutputDirectory, m_ConvertProperties);

								source.Name = list[0];
								source.OutputPath = Path.Combine(m_ConvertProperties.OutputDirectory, list[0]);
							}
							UseSlideShow = true;
							m_SizeInBytes = (long)CreateJoinSource(m_SourceQueue[0]);
							Convert();
						}
					}
					else
					{
						source = new ConvertSource();
						source.Track = Tracks[Tracks.Count - 1];
						source.Duration = (long)TimeSpanToMicroSecsConverter.Convert(source.Track.Duration);
						source.Name = source.Track.Title;

						// Takes the name by reference, so it may change source.Name in place.
						ContainsUnwantedSymbols(ref source.Name);

						// Non-joined runs add one source per track, with a size that adds to the
						// running total.
						source.OutputPath = Path.Combine(m_ConvertProperties.OutputDirectory, source.Track.OutputFileName);
						m_SizeInBytes += FillFormats(conv, codecPreset, source);

						m_SourceQueue.Add(source);
					}

					SizeInBytes = (long)m_SizeInBytes;
					return true;
				case "BD":
					// Blocks the calling thread in 100 ms steps until the flag is cleared
					// elsewhere.
					if (m_ConvertProperties.BDMustCalculateCorrectnessSizeFactor)
					{
						while (m_ConvertProperties.BDMustCalculateCorrectnessSizeFactor)
						{
							System.Threading.Thread.Sleep(100);
						}
					}
					BDWriter.BDQualityType quality = default(BDWriter.BDQualityType);
					UseSlideShow = true;
					// The BD branch builds the queue and starts converting on every call; it does
					// not wait for the last track.
					CreateBluraySourceQueue(ref quality);
					Convert();
					SizeInBytes = (long)m_SizeInBytes;
					return true;
			}
		}

        /// <summary>
        /// Puts URL tracks at their requested join positions and fills the remaining slots, in
        /// their old order, with the other tracks, keeping PreparedTrackSources aligned. For
        /// example, Tracks [A, U, B] with map {0: U} becomes [U, A, B]. Every key must be below
        /// Tracks.Count, or indexing throws.
        /// </summary>
        private void ReorganizeURLTracks()
        {
            if (m_URLTracksInJoin == null)
            {
                return;
            }
            if (m_URLTracksInJoin.Count == 0)
            {
                return;
            }

            List<object> newPreparedTrackSources = new List<object>();
            List<Track> newTracks = new List<Track>();
            for (int i = 0; i < Tracks.Count; ++i)
            {
                newTracks.Add(null);
                newPreparedTrackSources.Add(null);
            }

            List<int> keys = m_URLTracksInJoin.Keys.ToList();
            foreach (int key in keys)
            {
                newTracks[key] = m_URLTracksInJoin[key];
                newPreparedTrackSources[key] = PreparedTrackSources[Tracks.IndexOf(m_URLTracksInJoin[key])];
            }

            {
                int oldpos = 0;
                for (int i = 0; i < Tracks.Count; ++i)
                {
                    if (Tracks[i] is URLTrack)
                    {
                        continue;
                    }
                    // Skips to the next empty slot; slots already holding URL tracks are never
                    // overwritten.
                    while (oldpos < newTracks.Count && newTracks[oldpos] != null)
                    {
                        ++oldpos;
                    }
                    // No empty slot is left, so the remaining non-URL tracks are not placed.
                    if (oldpos >= newTracks.Count)
                    {
                        break;
                    }
                    if (newTracks[oldpos] == null)
                    {
                        newTracks[oldpos] = Tracks[i];
                        newPreparedTrackSources[oldpos] = PreparedTrackSources[i];
                    }
                }

                // Both lists are swapped together, so their indexes stay matched.
                PreparedTrackSources = newPreparedTrackSources;
                Tracks = newTracks;
            }
        }

		/// <summary>
		/// Returns true when SizeInBytes fits in the free space. If both DriveInfo and
		/// GetDiskFreeSpaceEx fail, free space counts as 0, so only a request of 0 or less passes.
		/// </summary>
		public static bool CheckFreeSpace(long SizeInBytes, String folder)
		{
			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Required free space on location " + folder + ": " + SizeInBytes + " bytes", "Converter");
			DriveInfo dInfo = null;
			long spaceOnLocation = 0;
			try
			{
				dInfo = new DriveInfo(folder);
				spaceOnLocation = dInfo.AvailableFreeSpace;
			}
			catch (Exception)
			{
				long totalBytes = 0, totalFreeBytes = 0;
				if (GetDiskFreeSpaceEx(folder + "\\", ref spaceOnLocation, ref totalBytes, ref totalFreeBytes) == false)
				{
					spaceOnLocation = 0;
				}
			}
			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Free space in location " + folder + ": " + spaceOnLocation + " bytes", "Converter");
			if (SizeInBytes > spaceOnLocation)
				return false;
			return true;
		}

		/// <summary>
		/// With TrackCount 0 the run is marked Success at once and the timer never starts.
		/// Otherwise each format sets its output paths and then the state becomes InProgress.
		/// </summary>
		public void Convert()
		{
			Trace.WriteLine("Convert function begin", "Converter");

			Trace.WriteLine("Converter convert 1");
			if (TrackCount == 0)
			{
				m_State = OperationState.Success;
				Trace.WriteLine("Convert function end", "Converter");
				return;
			}
			switch (m_ConvertProperties.CurrentFormat)
			{
				case "Youtube":
					for (int i = 0; i < m_SourceQueue.Count; ++i)
					{
						// Appending the current ticks gives a fresh temp name on each run.
						// ChangeExtension replaces whatever follows the last dot with ".mp4".
						m_SourceQueue[i].OutputPath = Path.Combine(m_Options.TempFolder, Path.ChangeExtension(m_SourceQueue[i].Name + DateTime.Now.Ticks.ToString(), ".mp4"));
					}
					break;
				// Unlike the BD branch, this assumes m_SourceQueue has an entry 0.
				case "DVD":
					if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
					{
						if (Directory.Exists(m_ConvertProperties.OutputPath))
						{
							int i = 1;
							while (Directory.Exists(m_ConvertProperties.OutputPath + " (" + i + ")")) i++;
							m_SourceQueue[0].OutputPath = m_ConvertProperties.OutputPath + " (" + i + ")";
						}
						else
							m_SourceQueue[0].OutputPath = m_ConvertProperties.OutputPath;
					}
					else
						if (m_Options.TempFolder != null)
							m_SourceQueue[0].OutputPath = Path.Combine(m_Options.TempFolder, m_DVDPath);
					break;
				case "BD":
					if (m_SourceQueue.Count > 0)
					{
						if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder)
						{
							if (Directory.Exists(m_ConvertProperties.OutputPath))
							{
								int i = 1;
								while (Directory.Exists(m_ConvertProperties.OutputPath + " (" + i + ")")) i++;
								m_SourceQueue[0].OutputPath = m_ConvertProperties.OutputPath + " (" + i + ")";
							}
							else
								m_SourceQueue[0].OutputPath = m_ConvertProperties.OutputPath;
						}
						else
							if (m_Options.TempFolder != null)
								m_SourceQueue[0].OutputPath = Path.Combine(m_Options.TempFolder, m_DVDPath);
					}
					break;
				default:
					// Existing output files are deleted up front. If a deletion fails, the entry
					// and the run are marked Error and the timer is not started.
					foreach (ConvertSource sources in m_SourceQueue)
					{
						if (File.Exists(sources.OutputPath))
						{
							try
							{
								File.Delete(sources.OutputPath);
							}
							catch (Exception)
							{
								m_Error = ErrorType.DeleteRewritedFileFailed;
								sources.State = OperationState.Error;
								m_State = OperationState.Error;
								return;
							}
						}
					}
					break;
			}

			Trace.WriteLine("Converter convert 2");
			// The state is set before the timer starts, so the first tick already sees InProgress.
			m_State = OperationState.InProgress;
			m_Timer.Start();

			Trace.WriteLine("Convert function end", "Converter");
		}

		/// <summary>
		/// Preparation and Convert in one call; returns false without converting when preparation
		/// fails.
		/// </summary>
		public bool Convert(int trackCount, out long SizeInBytes, bool UseSlideShow = false)
		{
			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Convert(Props) function begin", "Converter");

			if (PrepareToConvert(trackCount, out SizeInBytes, UseSlideShow))
			{
				Convert();

				System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Convert(Props) function end", "Converter");
				return true;
			}

			System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Convert(Props) function end", "Converter");
			return false;
		}

		public event ConvertStateChangedHandler ConvertFinished;
		public event ConvertStateChangedHandler StateChanged;
		public event ConvertStateChangedHandler PercentChanged;

		/// <summary>
		/// Overall progress. The getter reports 100 once the run is in Error, whatever value this
		/// field holds.
		/// </summary>
		private double m_Progress;
		public double Progress
		{
			get
			{
				if (m_State == OperationState.Error)
					return 100;
				return m_Progress;
			}
		}

	    /// <summary>
	    /// DVD and BD output goes in a DiscName subfolder. Youtube output goes to the temp folder
	    /// of a newly created Options object, not m_Options, and falls back to the output directory
	    /// when that folder is null. Without properties the result is "".
	    /// </summary>
	    public string OutputFolder
	    {
	        get
	        {
				if (this.m_ConvertProperties != null)
				{
					switch (this.m_ConvertProperties.CurrentFormat)
					{
						case "DVD":
						case "BD":
							return System.IO.Path.Combine(this.m_ConvertProperties.OutputDirectory, this.m_ConvertProperties.DiscName);
						case "Youtube":
							if (Options.CreateOptions().TempFolder != null)
								return Options.CreateOptions().TempFolder;
							else
								return this.m_ConvertProperties.OutputDirectory;
						default:
							return this.m_ConvertProperties.OutputDirectory;
					}
				}
				else
				{
					return "";
				}
	        }
	    }

		public event ConvertStateChangedHandler ConversionTechnologyChanged;
	}
}
