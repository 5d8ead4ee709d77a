/*
 * Builds the media source for each track of a conversion job and then converts one queued item
 * with the shared converter object. PrepareTrackSources walks Tracks, fills PreparedTrackSources
 * through the OpenEditedSource overloads, rebuilds the visualisations map and sums m_TotalDuration
 * when it starts at zero. ConvertTrack later finds the prepared source for
 * m_SourceQueue[m_CurrentTrackIndex] by that track's position in Tracks, so PrepareTrackSources
 * must run first. ConvertTrack sets the file format, track formats, resize, delete interval and
 * source on m_Converter, saves, and reports through the ec, ee and eb callbacks. The preset
 * helpers return empty defaults when no properties or profile can be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using VideoConverter.DataConverters;
using System.Runtime.InteropServices.ComTypes;
using Dravoto.Themes;
using System.Windows.Documents;
using System.Windows.Media;
using FMMediaSourceLib;
using WelroTo;
using FMTransformBaseLib;
using System.Drawing;
using Common.CodecProfiles;
using System.Windows.Controls;
using Common.Presets;
using Presets;

namespace VideoConverter.Models
{
   public partial class Converter
   { 
       #region Prepare sources

       /// <summary>
       /// Returns either the track's own stream source or a MediaSourceSyncReader that combines the
       /// track's video with a chosen audio track and subtitle track. In both cases video track 0
       /// of the returned source gets a TransformQueue holding the rotation and, if a subtitle is
       /// selected, the subtitle transform.
       /// </summary>
       public Object OpenEditedSource(VideoTrack track)
       {
           Trace.WriteLine("OpenEditedSource(VideoTrack) function begin", "Converter");
           MediaSourceStreams src = null;

           // The rotation transform is created for every video track, even when no rotation is
           // chosen, so the null checks on rotate further down always pass and it always joins the
           // queue.
           TransformRotate rotate = new TransformRotate();
           Trace.WriteLine("OpenEditesSource(VideoTrack) 1");
           rotate.RotateMode = (int)track.RotateMode;
           
           (track.MediaSource as MediaSourceFile).SetDeleteInterval(null);
           Trace.WriteLine("OpenEditesSource(VideoTrack) 2");
           TransformQueue trqueue = new TransformQueue();
           Trace.WriteLine("OpenEditesSource(VideoTrack) 3");
           MediaSourceSyncReader syncR = null;
           // A sync reader is needed when an audio track other than index 0 is selected, when the
           // file has no audio track at all, or when the selected subtitle is an external
           // MediaSourceFile. For example, audio index 0, one internal audio track and an embedded
           // subtitle leave syncR null, so the file is used directly.
           if (track.CurrentAudioIndex > 0 || track.MediaSource.GetTrackCount((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO) == 0)
           {
               syncR = new MediaSourceSyncReader(); //используем MediaSourceSyncReader, чтобы имелась возможность подключить внешний источник звука
           }
           // или внешний источник субтитров
           else if (track.CollectionSubtitles[track.CurrentSubtitleIndex] != null && track.CollectionSubtitles[track.CurrentSubtitleIndex] is MediaSourceFile)
           {
               syncR = new MediaSourceSyncReader();
           }
           Trace.WriteLine("OpenEditesSource(VideoTrack) 4");
           TransformSubtitle sub = null;
           bool IsExtSubDVD = false;
           // Direct path: the file source is returned itself, so an embedded subtitle transform is
           // set on the file's own subtitle track at CurrentSubtitleIndex rather than on a reader
           // track.
           if (syncR == null)
           {
               Trace.WriteLine("OpenEditesSource(VideoTrack) 5");
               src = track.MediaSource as MediaSourceStreams;
               Trace.WriteLine("OpenEditesSource(VideoTrack) 6");
               //установка трансформатора субтитров
               if (track.CollectionSubtitles[track.CurrentSubtitleIndex] != null && track.CollectionSubtitles[track.CurrentSubtitleIndex] is FormatCodecSubtitle)
               {
                   sub = new TransformSubtitle();
                   sub.BackgroundColor = 0;
                   src.SetTrackTransform((int)MediaSourceMediaType.FM_MEDIATYPE_SUBTITLE, track.CurrentSubtitleIndex, sub);
                   // DVD-type subtitles set IsExtSubDVD, which puts the subtitle transform ahead
                   // of the rotation when the queue is filled below.
                   if ((track.CollectionSubtitles[track.CurrentSubtitleIndex] as FormatCodecSubtitle).CodecID == FM_CodecID.FM_CODEC_ID_DVD_SUBTITLE)
                       IsExtSubDVD = true;
               }
               Trace.WriteLine("OpenEditesSource(VideoTrack) 7");
           }
           else
           {
               Trace.WriteLine("OpenEditesSource(VideoTrack) 5");
               // Video always comes from track 0 of the track's own media source and becomes
               // reader video track 0.
               syncR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_VIDEO, 0, track.MediaSource, 0);


               Trace.WriteLine("OpenEditesSource(VideoTrack) 6");
               // Подключение внешнего источника аудио
               if (track.CollectionAudioProps[track.CurrentAudioIndex] != null)
               {
                   Trace.WriteLine("OpenEditesSource(VideoTrack) 7");
                   // An audio entry that is a codec format refers to a stream inside the same
                   // file, so the file is added again with CurrentAudioIndex as its source track
                   // index.
                   if (track.CollectionAudioProps[track.CurrentAudioIndex] is FormatCodecAudio)
                   {
                       syncR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, track.MediaSource, track.CurrentAudioIndex);
                   }
                   else if (track.CollectionAudioProps[track.CurrentAudioIndex] is MediaSourceFile)
                   {
                       MediaSourceFile audio = track.CollectionAudioProps[track.CurrentAudioIndex] as MediaSourceFile;
                       // External audio shorter than the video's DurationOriginal is joined with a
                       // silence source covering the gap, so the audio lasts as long as the video.
                       // Example: video 60 units and audio 45 units give 15 units of silence after
                       // the audio; equal or longer audio is added unchanged.
                       if (audio.Duration < (track.MediaSource as MediaSourceFile).DurationOriginal)
                       {
                           MediaSourceJoin MSJ = new MediaSourceJoin();
                           MediaSourceAudioSilence MSS = new MediaSourceAudioSilence();
                           MSS.DurationOriginal = (track.MediaSource as MediaSourceFile).DurationOriginal - audio.Duration;
                           MSJ.Add(audio, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                           MSJ.Add(MSS, FM_TRANSITION.FM_TRANSITION_NONE, 0);
                           syncR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, MSJ, 0);
                       }
                       else
                       {
                           syncR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, audio, 0);
                       }
                   }
                   Trace.WriteLine("OpenEditesSource(VideoTrack) 8");
               }
               else
               {
                   Trace.WriteLine("OpenEditesSource(VideoTrack) 7");
                   // With no audio entry at the selected index, only MP3 output adds audio:
                   // SetTrackEnabled is called with 1 on audio track 0 of the file, and that track
                   // is added. Other formats get a reader with no audio track here.
                   if (m_ConvertProperties.CurrentFormat == "MP3")
                   {
                       (track.MediaSource as MediaSourceFile).SetTrackEnabled((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, 1);
                       syncR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, track.MediaSource, 0);
                   }                   
                   Trace.WriteLine("OpenEditesSource(VideoTrack) 8");
               }
               Trace.WriteLine("OpenEditesSource(VideoTrack) 9");
               // Подключение внешнего источника субтитров
               if (track.CollectionSubtitles[track.CurrentSubtitleIndex] != null)
               {
                   //установка трансформатора субтитров
                   sub = new TransformSubtitle();
                   sub.BackgroundColor = 0;

                   // The subtitle format is read from the selected entry; for an external file it
                   // comes from that file's subtitle track 0 and stays null if the file reports
                   // none, which leaves IsExtSubDVD false.
                   FormatCodecSubtitle format = null;
                   if (track.CollectionSubtitles[track.CurrentSubtitleIndex] is FormatCodecSubtitle)
                   {
                       syncR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_SUBTITLE, 0, track.MediaSource, track.CurrentSubtitleIndex);
                       format = track.CollectionSubtitles[track.CurrentSubtitleIndex] as FormatCodecSubtitle;
                   }
                   else if (track.CollectionSubtitles[track.CurrentSubtitleIndex] is MediaSourceFile)
                   {
                       syncR.AddTrack(
                           (int)MediaSourceMediaType.FM_MEDIATYPE_SUBTITLE, 
                           0,
                           track.CollectionSubtitles[track.CurrentSubtitleIndex] as MediaSourceFile,
                           0);
                       if ((track.CollectionSubtitles[track.CurrentSubtitleIndex] as MediaSourceFile).GetTrackCodecFormat((int)MediaSourceMediaType.FM_MEDIATYPE_SUBTITLE, 0) != null)
                           format = (track.CollectionSubtitles[track.CurrentSubtitleIndex] as MediaSourceFile).GetTrackCodecFormat((int)MediaSourceMediaType.FM_MEDIATYPE_SUBTITLE, 0) as FormatCodecSubtitle;
                   }
                   // The transform goes on reader subtitle track 0 because every subtitle source
                   // was added as track 0 of the reader, whatever its index in the original file.
                   syncR.SetTrackTransform((int)MediaSourceMediaType.FM_MEDIATYPE_SUBTITLE, 0, sub);
                   if (format != null && format.CodecID == FM_CodecID.FM_CODEC_ID_DVD_SUBTITLE)
                       IsExtSubDVD = true;
               }
              Trace.WriteLine("OpenEditesSource(VideoTrack) 10");

               src = syncR as MediaSourceStreams;
           }

           Trace.WriteLine("OpenEditesSource(VideoTrack) 11");
           // DVD subtitles are queued ahead of the rotation; every other case queues the rotation
           // first and the subtitle after it.
           if (IsExtSubDVD)
           {
               if (sub != null) trqueue.Add(sub);
               if (rotate != null) trqueue.Add(rotate);                
           }
           else
           {
               if (rotate != null) trqueue.Add(rotate);
               if (sub != null) trqueue.Add(sub);
           };
           Trace.WriteLine("OpenEditesSource(VideoTrack) 12");
           // The delete interval was cleared on the file at the start of this method and is
           // applied here to the returned source; on the reader path that is the reader, not the
           // file.
           src.SetDeleteInterval(track.DeleteInterval);
           Trace.WriteLine("OpenEditesSource(VideoTrack) 13");
           // The whole queue is attached as the transform of video track 0, on the file or on the
           // reader.
           src.SetTrackTransform((int)MediaSourceMediaType.FM_MEDIATYPE_VIDEO, 0, trqueue);

           Trace.WriteLine("OpenEditedSource(VideoTrack) function end", "Converter");

           return src;
       }
       
       /// <summary>
       /// MP3 output returns the audio file untouched. Otherwise the audio is paired with a video
       /// track, either a still image that lasts as long as the audio or a visualisation transform,
       /// in a MediaSourceSyncReader.
       /// </summary>
       public Object OpenEditedSource(AudioTrack track)
       {
           Trace.WriteLine("OpenEditedSource(AudioTrack) function begin Now: " + DateTime.Now.ToString(), "Converter");                 
           MediaSourceFile audio = track.MediaSource as MediaSourceFile;

           if (m_ConvertProperties.CurrentFormat == "MP3")
           {
               return audio;
           }

           if (track.IsImageVisualisation)
           {
               MediaSourceImage MSI_IMG = new MediaSourceImage();
               // Open returns 0 on success, which is the only value treated as a usable image
               // below.
               int res = MSI_IMG.Open(track.ImageFileName);
               MSI_IMG.PanoramaEnabled = 0;
               MediaSourceSyncReader sync_rdr = new MediaSourceSyncReader();
               // The audio is added before the image is opened so the reader holds audio even when
               // no picture can be attached.
               sync_rdr.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, audio, 0);
               if (res == 0)
               {
                   MSI_IMG.DurationOriginal = audio.DurationOriginal;
                   sync_rdr.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_VIDEO, 0, MSI_IMG, 0);
               }
               else
               {
                   // When the chosen image fails to open, a blank 64x36 bitmap is written once to
                   // m_TMPNoImagePath and reused by later calls. A failed save is ignored, and if
                   // that file also fails to open, the reader returns with audio only.
                   if (!File.Exists(m_TMPNoImagePath))
                   {
                       try
                       {
                           Bitmap bmp = new Bitmap(64, 36);
                           bmp.Save(m_TMPNoImagePath);
                       }
                       catch (Exception)
                       {}
                   }
                   MediaSourceImage MSI_noIMG = new MediaSourceImage();
                   if (MSI_noIMG.Open(m_TMPNoImagePath) == 0)
                   {
                       MSI_noIMG.DurationOriginal = audio.DurationOriginal;
                       sync_rdr.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_VIDEO, 0, MSI_noIMG, 0);                   
                   }
               }
               Trace.WriteLine("OpenEditedSource(AudioTrack) function end", "Converter");
               return sync_rdr;
           }
           else
           {

               // The visualisation transform is set on the file's audio track, and the same file
               // is added as reader video track 0 and audio track 0. The reader-to-transform pair
               // is stored in visualisations so ConvertTrack can call Init on it with the output
               // video format.
               TransformVisualisation2 vis = new TransformVisualisation2();
               audio.SetTrackTransform((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, vis);

               MediaSourceSyncReader MSSdR = new MediaSourceSyncReader();
               MSSdR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_VIDEO, 0, audio, 0);
               MSSdR.AddTrack((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, audio, 0);
               visualisations.Add(MSSdR, vis);
               Trace.WriteLine("OpenEditedSource(AudioTrack) function end Now: " + DateTime.Now.ToString());
               return MSSdR;
           }
       }        

       // Этот метод должен вызываться для конвертируемых треков, независимо от того, в каком JoinMode идёт конвертация
       // Это связано с тем, что прогресс-бар трекбара в конвертере использует превью с генерируемых источников

       private void PrepareTrackSources(bool IsUseSlideshow)
       {
           // Clears and rebuilds PreparedTrackSources and visualisations on every call.
           // ConvertTrack indexes PreparedTrackSources with Tracks.IndexOf, so the entry for each
           // track has to sit at that track's position in Tracks.
           Trace.WriteLine("PrepareTrackSources function begin", "Converter");
           PreparedTrackSources.Clear();
           bool notCalcDuration = false;
           // Durations are added only when m_TotalDuration starts at 0, so a preset total is kept
           // and not added to. Each track adds at least 1 microsecond: tracks of 2 s and 0 s give
           // 2,000,000 + 1 = 2,000,001.
           if (m_TotalDuration == 0)
               notCalcDuration = true;
           visualisations.Clear();
           // The preset is loaded once for the whole loop and is used only by the slideshow
           // overload.
           Preset preset = LoadPreset();           

           for (int i=0; i < Tracks.Count; i++)
           {
               // Tracks are matched by exact runtime type, so each subtype needs its own branch;
               // DVDTitleTrack is sent through the VideoTrack overload by its cast.
               Type type = Tracks[i].GetType();
               if (notCalcDuration)
                   m_TotalDuration += Math.Max(TimeSpanToMicroSecsConverter.Convert(Tracks[i].Duration), 1);
               Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "New total duration = " + m_TotalDuration, "Converter");
               if (type == typeof(AudioTrack))
               {
                   PreparedTrackSources.Add(OpenEditedSource(Tracks[i] as AudioTrack)); 
               }
               else if (type == typeof(DVDTitleTrack))
               {
                   PreparedTrackSources.Add(OpenEditedSource(Tracks[i] as VideoTrack));
               }
               else if (type == typeof(VideoTrack))
               {
                   PreparedTrackSources.Add(OpenEditedSource(Tracks[i] as VideoTrack));
               }
               else if (type == typeof(SlideShowTrack))
               {
                   if (IsUseSlideshow)
                   {
                       SlideShowTrack SST = Tracks[i] as SlideShowTrack;
                       PreparedTrackSources.Add(OpenEditedSource(SST, preset));
                   }
                   else
                   {
                       // With the slideshow turned off, a null entry keeps the following tracks at
                       // their Tracks positions in PreparedTrackSources.
                       PreparedTrackSources.Add(null);
                   }
               }
           }
           Trace.WriteLine("PrepareTrackSources function end", "Converter");
       }
       #endregion
       

       /// <summary>
       /// Uses the properties' preset when properties are set; otherwise a new default
       /// Common.Presets.Preset is returned.
       /// </summary>
       public Preset LoadPreset()
       {
           if (m_ConvertProperties != null)
           {
               return m_ConvertProperties.LoadPreset();
           }
           return new Common.Presets.Preset();
       }
       
       //Try{}catch{} - временное решение для неопознанных кодеков
       public VideoCodecPreset LoadCodecPreset(bool useCUDA, int strength)
       {
           // Looks up the codec profile by the GUID in the preset's Video.CodecProfile and asks it
           // for the preset matching useCUDA and strength. Any exception gives an empty preset
           // with no options and PassCount 0, which SetCUDA treats as nothing to apply.
           try
           {
               return Presets.VideoCodecManager.VideoCodecProfileByGUID(LoadPreset().Video.CodecProfile).VideoCodecPreset(useCUDA, strength);
           }           
           catch (Exception)
           { }
           return new VideoCodecPreset()
               {
                   Options = new List<VideoCodecOptions>(),
                   PassCount = 0
               };
       }

       /// <summary>
       /// Returns the properties' CurrentCodecPreset as it is, or an empty preset with no options
       /// and PassCount 0 when cProps is null.
       /// </summary>
       public static VideoCodecPreset LoadCodecPreset (ConvertProperties cProps)
       {
           Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "LoadCodecPreset function", "Converter");

           if (cProps != null)
           {
               return cProps.CurrentCodecPreset;
           }
           return new VideoCodecPreset()
           {
               Options = new List<VideoCodecOptions>(),
               PassCount = 0
           };
       }

       /// <summary>
       /// Instance form of the static overload, using this converter's m_ConvertProperties.
       /// </summary>
       public VideoCodecPreset LoadCodecPreset()
       {
           return Converter.LoadCodecPreset(m_ConvertProperties);
       }

       void ConvertTrack()
       {
           // Every exception in the steps below is caught by the outer handler, which logs it,
           // marks the current queue item as Error and calls eb for it.
           try
           {
               Trace.WriteLine("ConvertTrack function begin", "Converter");

               // конвертеру, завязанному на FMVideoConverter нет нужды выставлять настройки кодеков и форматов контейнера
               // FMVideoConverter это делает сам

               // DVD или BD 
               Trace.WriteLine("ConvertTrack 1", "Converter");

               // DVD and BD output are handled entirely by CreateDVD and CreateBD and return
               // before any preset, format or source is set here.
               switch (m_ConvertProperties.CurrentFormat)
               {
                   case "DVD":
                       CreateDVD();
                       Trace.WriteLine("ConvertTrack function end", "Converter");
                       return;
                   case "BD":
                       CreateBD();
                       Trace.WriteLine("ConvertTrack function end", "Converter");
                       return;
               }

               // опции кодирования           
               Preset preset = LoadPreset();

               VideoCodecPreset codecPreset = this.LoadCodecPreset();

               Trace.WriteLine("ConvertTrack 2", "Converter");
               // Join
               if (m_ConvertProperties.Join && TrackCount>1)
               {
                   Trace.WriteLine("ConvertTrack 3 join", "Converter");
                   if (SlideShowTrack != null)
                   {
                       UseSlideShow = true;                     
                       if (m_ConvertProperties.CurrentFormat == "Youtube")
                       {
                           m_SizeInBytes = CreateYoutubeJoinSourceQueue();
                       }
                       else
                       {
                           m_SizeInBytes = CreateJoinSource(m_SourceQueue[0]);
                       }                       
                       if (m_State == OperationState.Cancelling)
                       {
                           State = OperationState.Cancelled;
                           this.Close();
                           return;
                       }
                       // After the join source is built, progress is reported with index 0 rather
                       // than a per-item index.
                       if (ec != null)
                           ec.Invoke(0);                       
                   }
                   Trace.WriteLine("ConvertTrack 4", "Converter");
               }
               else  // batch
               {
                   Trace.WriteLine("ConvertTrack 3 batch", "Converter");
                   // слайдшоу настроен просчитать весь свой трек
                   if (m_CurrentTrackIndex == 0 && SlideShowTrack != null)
                   {
                       // Only on the first queue item, formats are filled for every queue entry
                       // whose track is the slideshow; their sizes are added to m_SizeInBytes, and
                       // ec is called with each entry's queue index.
                       for (int i = 0; i < m_SourceQueue.Count; i++)
                       {
                           if (m_SourceQueue[i].Track == SlideShowTrack)
                           {
                               m_SizeInBytes += FillFormats(preset, codecPreset, m_SourceQueue[i]);
                               if (m_State == OperationState.Cancelling)
                               {
                                   State = OperationState.Cancelled;
                                   this.Close();
                                   return;
                               }
                               if (ec != null)
                                   ec.Invoke(i);
                           }
                       }
                   }

                   if (m_ConvertProperties.CurrentFormat != "MP3")
                   {
                       // An audio track shown with a visualisation rather than an image needs its
                       // transform initialised with the queue item's VideoFormat and the track's
                       // VisualisationPreset. The transform is found through the prepared source,
                       // which is the key stored by the AudioTrack overload.
                       if (m_SourceQueue[m_CurrentTrackIndex].Track is AudioTrack && !(m_SourceQueue[m_CurrentTrackIndex].Track as AudioTrack).IsImageVisualisation)
                       {
                           visualisations[PreparedTrackSources[Tracks.IndexOf(m_SourceQueue[m_CurrentTrackIndex].Track)]].Init(m_SourceQueue[m_CurrentTrackIndex].VideoFormat, 0,
                               (m_SourceQueue[m_CurrentTrackIndex].Track as AudioTrack).VisualisationPreset);
                       }
                   }
                   Trace.WriteLine("ConvertTrack 4", "Converter");
               }

               Trace.WriteLine("ConvertTrack 5", "Converter");
               // проверка места
               if (!CheckFreeSpace((long)m_SizeInBytes, OutputFolder))
               {
                   // When the output folder lacks space for m_SizeInBytes, the job stops with
                   // NoFreeSpaceOutputFolder: the timer stops, delete intervals are restored, URL
                   // sources are closed and m_Converter is closed; no ec, ee or eb callback fires
                   // on this path.
                   m_State = OperationState.Error;
                   m_Error = ErrorType.NoFreeSpaceOutputFolder;

                   m_Timer.Stop();
                   RestoreTransformDeleteIntervals();
                   CloseURLTrackMediaSources();
                   m_Converter.Close();
                   return;
               }

               Trace.WriteLine("ConvertTrack 6", "Converter");

               // acceleration
               CalculateAcceleration(m_CurrentTrackIndex);

               Trace.WriteLine("ConvertTrack 7", "Converter");
               // Cancellation is checked again before the converter is configured, so a cancel
               // requested during the steps above stops before Save is reached.
               if (m_State == OperationState.Cancelling)
               {
                   State = OperationState.Cancelled;
                   Close();
                   return;
               }
               Trace.WriteLine("ConvertTrack 8", "Converter");
               // The converter is set up in this order: file format, audio format, source, then
               // video format.
               m_Converter.SetFileFormat(m_SourceQueue[m_CurrentTrackIndex].FormatFile);

               Trace.WriteLine("ConvertTrack 9", "Converter");
               Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "FileFormat: " + m_SourceQueue[m_CurrentTrackIndex].FormatFile.FormatBSTR, "Converter"); 

               // задание необходимых форматов
               if (m_SourceQueue[m_CurrentTrackIndex].AudioFormat != null)
               {
                   m_Converter.SetTrackFormat((int)MediaSourceMediaType.FM_MEDIATYPE_AUDIO, 0, m_SourceQueue[m_CurrentTrackIndex].AudioFormat);
                   TraceWriteFormatAudio(m_SourceQueue[m_CurrentTrackIndex].AudioFormat);
               }

               // Resizing is applied to the prepared per-track source with the queue item's target
               // width and height and the preset's Stretch setting; MP3 output skips it.
               MediaSourceStreams src = (MediaSourceStreams)PreparedTrackSources[Tracks.IndexOf(m_SourceQueue[m_CurrentTrackIndex].Track)];               

               // установка ресайзинга
               if (m_ConvertProperties.CurrentFormat != "MP3")
               {
                   SetResizeToStreams(src, preset.Video.FrameRect.Stretch, 
                       m_SourceQueue[m_CurrentTrackIndex].VideoFormat.Width, 
                       m_SourceQueue[m_CurrentTrackIndex].VideoFormat.Height, 
                       1, 1);
               }
               MediaSource source;
               // A joined conversion uses the queue item's MediaSourceJoin when one was built;
               // otherwise the prepared source for the track is converted.
               if((m_ConvertProperties.Join && TrackCount>1) && m_SourceQueue[m_CurrentTrackIndex].MediaSourceJoin != null)
               {
                   source = m_SourceQueue[m_CurrentTrackIndex].MediaSourceJoin as MediaSource;   
               }
               else
               {                  
                   source = ((PreparedTrackSources[Tracks.IndexOf(m_SourceQueue[m_CurrentTrackIndex].Track)]) as MediaSource);
               }

               // The queue item's delete interval is applied only when the source is a
               // MediaSourceFile or a MediaSourceSyncReader; other source types keep whatever
               // interval they already have.
               if (m_SourceQueue[m_CurrentTrackIndex].DelInterval != null)
               {
                   Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "SetDeleteInterval, undo count = " + m_SourceQueue[m_CurrentTrackIndex].DelInterval.UndoCount(), "Converter");
                   if (source is MediaSourceFile)
                   {
                       (source as MediaSourceFile).SetDeleteInterval(m_SourceQueue[m_CurrentTrackIndex].DelInterval);
                   }
                   else if (source is MediaSourceSyncReader)
                   {
                       (source as MediaSourceSyncReader).SetDeleteInterval(m_SourceQueue[m_CurrentTrackIndex].DelInterval);
                   }
               }
               m_Converter.SetSource(source);

               // The video format is set after SetSource, and only when the queue item has one, as
               // with audio above.
               if (m_SourceQueue[m_CurrentTrackIndex].VideoFormat != null)
               {
                   m_Converter.SetTrackFormat((int)MediaSourceMediaType.FM_MEDIATYPE_VIDEO, 0, m_SourceQueue[m_CurrentTrackIndex].VideoFormat);
                   TraceWriteFormatVideo(m_SourceQueue[m_CurrentTrackIndex].VideoFormat);
               }
               int res = 0;

               m_Converter.SetTempDirectory(m_Options.TempFolder);

               if (res != 1)
               {
                   // An exception thrown by Save is mapped to result 1, so it takes the same error
                   // path as a nonzero return value.
                   try
                   {
                       System.Diagnostics.Trace.WriteLine("Before save");
                       res = m_Converter.Save(m_SourceQueue[m_CurrentTrackIndex].OutputPath);
                       System.Diagnostics.Trace.WriteLine("Converter.Save returns " + res, "Converter");
                   }
                   catch (Exception ex)
                   {
                       System.Diagnostics.Trace.WriteLineIf(App.ATraceSwitch.TraceError, "Converter.Save Exception: " + ex.ToString(), "Converter");
                       res = 1;
                   }
               }
               double progr = m_Converter.Progress;

               // A nonzero result marks the item as Error, runs CheckConvertErrors and calls eb. A
               // zero result marks the item InProgress, not finished, then calls ec and ee with
               // the item index.
               if (res != 0)
               {
                   m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Error;
                   CheckConvertErrors();
                   eb.Invoke(m_CurrentTrackIndex);                  
               }
               else
               {
                   m_SourceQueue[m_CurrentTrackIndex].State = OperationState.InProgress;
                   if (ec != null)
                   {
                       ec(m_CurrentTrackIndex);
                   }
                   if (ee != null)
                   {
                       ee(m_CurrentTrackIndex);
                   }
               }              
               Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "ConvertTrack function end", "Converter");
           }
           catch (Exception e)
           {
               Trace.WriteLineIf(App.ATraceSwitch.TraceError, "Converter.ConvertTrack Exception : " + e.ToString(), "Converter");
               // The index is checked before use because the exception may have come from code
               // running with an index outside the queue.
               if (m_CurrentTrackIndex >= 0 && m_CurrentTrackIndex < m_SourceQueue.Count)
               {
                   m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Error;
                   if (eb != null)
                       eb.Invoke(m_CurrentTrackIndex);
               }
           }
       }

       /// <summary>
       /// Switches the video codec between "cuda.h264" and "libx264" according to isCUDA. It
       /// returns early when the codec already matches the request, when isCUDA is false and the
       /// codec is not "cuda.h264", or when the preset has two passes. Example: isCUDA true, codec
       /// "libx264", PassCount 1 goes on and switches to "cuda.h264".
       /// </summary>
       private void SetCUDA(FormatCodecVideo videoFormat, VideoCodecPreset codecPreset, bool isCUDA)
       {
           if ((videoFormat.CodecBSTR == "cuda.h264" && isCUDA == true) ||
               ((videoFormat.CodecBSTR != "cuda.h264" && isCUDA == false) || codecPreset.PassCount == 2))
           {
               return;
           }
           // Options come from the first entry of the codec preset at strength 0; an empty or
           // missing list leaves both codec name and options unchanged.
           VideoCodecPreset codec = LoadCodecPreset(isCUDA, 0);          
           if (codec.Options == null || codec.Options.Count == 0)
               return;
           if (isCUDA)
           {
               videoFormat.CodecBSTR = "cuda.h264";                                              
           }
           else
           {
               videoFormat.CodecBSTR = "libx264";               
           }
           videoFormat.Options = codec.Options[0].Options;
       }       
   }
}
