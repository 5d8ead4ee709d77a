/*
 * Drives a queued conversion from a timer tick and chooses hardware acceleration for it.
 * CheckConvertStatus polls ConvertProgress on each tick and applies a deferred pause. For ordinary
 * formats it walks m_SourceQueue one entry at a time; for DVD and BD it hands off to
 * CheckConvertDVDStatus or CheckConvertBDStatus, which treat the whole disc as the single job in
 * entry zero. Each finished entry is marked Success or Error, reported through eb and folded into
 * m_Progress, and the run ends with Close() or a stopped m_Timer. CalculateAcceleration and
 * CalculateJoinAcceleration test sources through SourceAcceleration and ChooseAcceleration, then
 * set DXVA on media sources and switch the codec between cuda.h264 and libx264.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using VideoConverter.ViewModels;

namespace VideoConverter.Models
{
  /// <summary>
  /// The base class to convert, join and create a DVD
  /// </summary>
  public partial class Converter
  {
    #region Callback Functions

    /// <summary>
    /// Callback function. Invokes when timer ticks to check the conversion state
    /// </summary>
    public void CheckConvertStatus(object obj, EventArgs e)
    {
      App.DoEvents();

      #region Pause convert

      // A pause requested while CanPause was false is held in _delayPause and applied on the first
      // tick that allows it. A Paused state is put back to InProgress just before Pause() is
      // called, and the flag is cleared so the deferred pause fires only once.
      if (_delayPause && CanPause)
      {
        _delayPause = false;
        if (m_State == OperationState.Paused)
          m_State = OperationState.InProgress;

        Pause();
      }

      #endregion

      // Only ordinary file formats take the per-track path below. DVD goes to
      // CheckConvertDVDStatus when m_DVDMenu exists, and BD goes to CheckConvertBDStatus. With no
      // m_Converter and any other format, the tick does nothing after the pause step.
      if (m_Converter != null
        && m_ConvertProperties.CurrentFormat != "DVD" && m_ConvertProperties.CurrentFormat != "BD")
      {
        // ConvertProgress is read once per tick, and this snapshot drives every decision below.
        // Here -1 is treated as no conversion running, either before the first entry starts or
        // after the current one has ended.
        int progress = ConvertProgress;

        #region Cancelled

        // A cancel takes effect only after the running job has stopped (progress -1). The current
        // entry's partly written output is deleted, a delete failure is only traced, and the tick
        // returns with the state set to Cancelled.
        if (m_State == OperationState.Cancelling && progress == -1)
        {
          if (m_CurrentTrackIndex >= 0)
          {
            if (File.Exists(m_SourceQueue[m_CurrentTrackIndex].OutputPath))
            {
              try
              {
                File.Delete(m_SourceQueue[m_CurrentTrackIndex].OutputPath);
              }
              catch (Exception exc)
              {
                Trace.WriteLine(exc.ToString() + " Can not delete file " + m_SourceQueue[m_CurrentTrackIndex].OutputPath
                  , "Converter");
              }
            }
          }
          Close();

          m_State = OperationState.Cancelled;

          Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
            , "Converter cancelled", "Converter");
          return;
        }

        #endregion
        #region Empty source queue without errors

        // With nothing queued and a TrackCount of zero, the converter is closed and any error
        // cleared. The tick then continues, but the block below is skipped because it needs a
        // non-empty queue.
        if (m_SourceQueue.Count == 0 && TrackCount == 0)
        {
          Close();

          m_Error = ErrorType.Null;
        }

        #endregion

        // Entries are driven strictly one after another. A new step happens only on a tick where
        // progress is -1, the run is InProgress and the queue has entries.
        if (progress == -1 && State == OperationState.InProgress && m_SourceQueue.Count > 0)
        {
          // An index of -1 means no entry has been started yet in this run.
          if (m_CurrentTrackIndex == -1)
          {
            m_Progress = 0;
            // If tracks are not converted and the queue still is not ready
            if (TrackCount != Tracks.Count && m_ConvertProperties.Join && TrackCount > 0)
              return;

            #region Convert first track in queue

            // Scans from the front for the first Pending entry, marks it InProgress and starts it,
            // skipping entries already in Success or Error. For states [Success, Pending] the scan
            // stops at index 1.
            m_CurrentTrackIndex = 0;
            while (m_CurrentTrackIndex < m_SourceQueue.Count)
            {
              if (m_SourceQueue[m_CurrentTrackIndex].State == OperationState.Pending)
              {
                m_SourceQueue[m_CurrentTrackIndex].State = OperationState.InProgress;

                Trace.WriteLine("ConvertTrack", "Converter");
                ConvertTrack();
                break;
              }
              else
                m_CurrentTrackIndex++;
            }
            // No Pending entry was found, so the index goes back to -1 and the next tick scans
            // again.
            if (m_CurrentTrackIndex == m_SourceQueue.Count)
              m_CurrentTrackIndex = -1;
            return;

            #endregion
          }
          else
          {
            // Reaching here with progress -1 and an InProgress entry means that entry's job has
            // just finished. An entry in any other state is only stepped past.
            if (m_SourceQueue[m_CurrentTrackIndex].State == OperationState.InProgress)
            {
              #region Convert success

              // Success is judged only by the output file existing. Its length is subtracted from
              // m_SizeInBytes, and a failure to read the length is ignored so it cannot block the
              // state change.
              if (File.Exists(m_SourceQueue[m_CurrentTrackIndex].OutputPath))
              {
                try
                {
                  var fileInfo = new FileInfo(m_SourceQueue[m_CurrentTrackIndex].OutputPath);
                  m_SizeInBytes -= fileInfo.Length;
                }
                catch (Exception)
                {
                }

                m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Success;

                // Hide adult video 
                if (m_SourceQueue[m_CurrentTrackIndex].Track is URLTrack)
                {
                  // A single URL track is hidden only when it is flagged adult and the
                  // MakeAdultVideoHidden option is on.
                  if ((m_SourceQueue[m_CurrentTrackIndex].Track as URLTrack).IsAdultVideo && m_Options.MakeAdultVideoHidden)
                    File.SetAttributes(m_SourceQueue[m_CurrentTrackIndex].OutputPath, FileAttributes.Hidden);
                }

                // Track is joined then check if all its tracks are not adult videos, hide if at least one is
                else if (m_ConvertProperties.Join && Tracks.Count > 1 && m_Options.MakeAdultVideoHidden)
                {
                  // For a join of several tracks, the first adult URLTrack found hides the joined
                  // output and ends the loop.
                  for (int i = 0; i < Tracks.Count; i++)
                  {
                    if (Tracks[i] is URLTrack)
                    {
                      if ((Tracks[i] as URLTrack).IsAdultVideo)
                      {
                        File.SetAttributes(m_SourceQueue[m_CurrentTrackIndex].OutputPath, FileAttributes.Hidden);
                        break;
                      }
                    }
                  }
                }

                // Show html sample reference
                if (m_CurrentTrackIndex == 0 && m_ConvertProperties.CreateSampleHtml)
                {
                  // Only the first queue entry gets the sample HTML page.
                  CreateHtmlIfNecessary(0);
                }
              }
              else
              {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, "Convert error: After converting output file doesn't exist"
                  , "Converter");

                m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Error;
              }

              // eb is told the finished index whether the entry ended in Success or Error.
              if (eb != null)
                eb(m_CurrentTrackIndex);

              // Progress
              m_ConvertedTracksDuration += m_SourceQueue[m_CurrentTrackIndex].Duration;
              // m_Progress is the share of the total duration already converted. For entries of 30
              // and 90 with a total of 120, it is 25 after the first and 100 after the second.
              m_Progress = 100.0 * m_ConvertedTracksDuration / m_TotalDuration;


              Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                , "Convert track finished", "Converter");
              #endregion
            }

            #region Go to next, if it is in queue then convert or exit

            // Steps past the finished entry and starts the next Pending one, calling ec with its
            // index before ConvertTrack.
            if (m_CurrentTrackIndex < m_SourceQueue.Count - 1)
            {
              m_CurrentTrackIndex++;
              while (m_CurrentTrackIndex < m_SourceQueue.Count)
              {
                if (m_SourceQueue[m_CurrentTrackIndex].State == OperationState.Pending)
                {
                  m_SourceQueue[m_CurrentTrackIndex].State = OperationState.InProgress;

                  if (ec != null)
                    ec(m_CurrentTrackIndex);

                  ConvertTrack();
                  break;
                }
                else
                  m_CurrentTrackIndex++;
              }
              // The run ends only when no Pending entry is left and TrackCount has reached
              // Tracks.Count; Close() comes first, and Success is set only if CheckConvertErrors
              // returns false. If tracks are still outstanding, the index is parked on the last
              // entry, so a later tick resumes scanning right after it once more entries are
              // queued.
              if (m_CurrentTrackIndex == m_SourceQueue.Count && Tracks.Count == TrackCount)
              {
                Close();

                if (!CheckConvertErrors())
                  m_State = OperationState.Success;
              }
              else if (m_CurrentTrackIndex == m_SourceQueue.Count)
                m_CurrentTrackIndex = m_SourceQueue.Count - 1;
            }
            else if (Tracks.Count == TrackCount)
            {
              // The last entry has been handled, so the run closes here, again only once
              // TrackCount equals Tracks.Count.
              Close();

              if (!CheckConvertErrors())
                m_State = OperationState.Success;
            }

            #endregion
          }
        }
        // An Error state closes the converter on every tick that sees it, wherever it was set.
        if (State == OperationState.Error)
        {
          Close();
        }
        // UpdateProgress receives the raw snapshot, including -1, on every tick that reaches here.
        UpdateProgress(progress);
      }
      else if (m_DVDMenu != null & m_ConvertProperties.CurrentFormat == "DVD")
      {
        CheckConvertDVDStatus();
      }
      else if (m_ConvertProperties.CurrentFormat == "BD")
      {
        CheckConvertBDStatus();
      }
    }
    /// <summary>
    /// Callback function. Invokes when the timer ticks to check if create dvd opertion state
    /// </summary>
    private void CheckConvertDVDStatus()
    {
      // The DVD job is tracked as one entry at index 0. Here -1 means no job running and -2 a
      // failed job; any other value is passed to UpdateProgress.
      int progress = ConvertProgress;
      Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
        , "CheckConvertStatus:      Progress " + progress.ToString()
        + "          State: " + State.ToString(), "Converter");

      #region Cancelled

      // Any negative progress completes a pending cancel: media sources are closed, transform
      // intervals restored and m_Timer stopped. Because the state is now Cancelled, the block
      // below is skipped.
      if (m_State == OperationState.Cancelling && progress < 0)
      {
        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
          , "CreateDVD cancelled", "Converter");
        m_State = OperationState.Cancelled;

        CloseURLTrackMediaSources();
        RestoreTransformDeleteIntervals();

        // Both deletes share one try, so if removing the temp folder throws, the DVD folder is
        // left in place and the error is only traced. The DVD folder is deleted only when
        // BurnAction is SaveFolder.
        try
        {
          // Delete temp folder
          m_Options.DeleteTempFolder();

          // Delete DVD folder
          if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder
            && m_SourceQueue.Count > 0
            && Directory.Exists(m_SourceQueue[0].OutputPath))
          {
            Directory.Delete(m_SourceQueue[0].OutputPath, true);
          }
        }
        catch (Exception e)
        {
          Trace.WriteLineIf(App.ATraceSwitch.TraceError, "CheckConvertStatus Exception" + e.ToString(), "Converter");
          // Directory is busy
        }
        m_Timer.Stop();
      }
      #endregion

      // Nothing is started or finished until TrackCount has reached Tracks.Count.
      if (State == OperationState.InProgress
        && m_SourceQueue.Count > 0 && Tracks.Count == TrackCount)
      {
        switch (progress)
        {
          case -1:
          {
            // First tick with no job: entry 0 is marked InProgress, the single disc job is started
            // and m_Progress is reset.
            if (m_CurrentTrackIndex == -1)
            {
              m_CurrentTrackIndex = 0;
              m_SourceQueue[m_CurrentTrackIndex].State = OperationState.InProgress;

              ConvertTrack();
              m_Progress = 0;
              Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                , "CheckConvertStatus function end", "Converter");
              return;
            }

            //encode dvd succeed
            if (m_SourceQueue[m_CurrentTrackIndex].State == OperationState.InProgress)
            {
              // Progress -1 with the entry InProgress means the job has finished. Both the entry
              // and the run are marked Success before the output folder is moved, and a move
              // failure turns both back to Error.
              m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Success;
              m_State = OperationState.Success;

              m_Progress = 100;

              CloseURLTrackMediaSources();

              RestoreTransformDeleteIntervals();

              // DVD folder is already created for creating before creating image
              if (m_DVDIntTemp)
              {
                #region try move folder to correct dir

                try
                {
                  // When the disc was built under the temp folder, it is moved to the output path.
                  // An existing output folder is first removed with a non-recursive Delete, which
                  // throws if the folder is not empty and so sends the run to Error.
                  if (Directory.Exists(m_SourceQueue[0].OutputPath))
                    Directory.Delete(m_SourceQueue[0].OutputPath);

                  Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                    , "Try move folder " + Path.Combine(Options.CreateOptions().TempFolder, m_DVDPath) + " to folder " + m_SourceQueue[0].OutputPath);
                  // move the new dvdfolder to the folder
                    try
                    {
                      // If Move throws, the folder is copied instead and the temp copy deleted
                      // recursively. A failure in either step falls to the outer catch.
                      Directory.Move(Path.Combine(Options.CreateOptions().TempFolder, m_DVDPath), m_SourceQueue[0].OutputPath);
                    }
                    catch (Exception)
                    {
                      CopyFolder(Path.Combine(Options.CreateOptions().TempFolder, m_DVDPath), m_SourceQueue[0].OutputPath);
                      Directory.Delete(Path.Combine(Options.CreateOptions().TempFolder, m_DVDPath), true);
                    }
                }
                catch (Exception e)
                {
                  Trace.WriteLineIf(App.ATraceSwitch.TraceWarning, "Can not move folder: " + e.ToString(), "Converter");
                  m_State = OperationState.Error;
                  m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Error;
                }

                #endregion
              }

              // eb is called with the entry's index after success or after a failed move.
              eb(m_CurrentTrackIndex);
            }
            // The timer stops on any -1 tick after the first, even when the entry was not
            // InProgress, so no further ticks arrive.
            m_Timer.Stop();
            try
            {
              // Delete TMP DVD folder
              var dir = Path.Combine(Options.CreateOptions().TempFolder, m_TMPDVDPath);
              // The intermediate folder named by m_TMPDVDPath under the temp folder is deleted in
              // every finishing case; a failure is only traced.
              if (Directory.Exists(dir))
              {
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                  , "Delete temp dvd folder", "Converter");
                Directory.Delete(dir, true);
              }
            }
            catch (Exception e)
            {
              Trace.WriteLineIf(App.ATraceSwitch.TraceError, "CheckConvertStatus Exception: " + e.ToString(), "Converter");
              // Directory is busy
            }

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
              , "CheckConvertStatus function end", "Converter");
            return;
          }
          // -2 marks a failed disc job. The timer stops, the temp folder is removed, and the
          // current entry and the run are set to Error before eb reports it.
          case -2:
            {
              CloseURLTrackMediaSources();
              RestoreTransformDeleteIntervals();

              m_Timer.Stop();
              try
              {
                // Delete temp folder
                m_Options.DeleteTempFolder();
              }
              catch (Exception e)
              {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, "CheckConvertStatus Exception: " + e.ToString(), "Converter");
                // Directory is busy
              }

              m_SourceQueue[m_CurrentTrackIndex].State = OperationState.Error;
              m_State = OperationState.Error;

              eb(m_CurrentTrackIndex);

            return;
            }
        }

        // Any other progress value, including the running percentage, goes to UpdateProgress.
        UpdateProgress(progress);
      }
    }

    /// <summary>
    /// Callback function. Invokes when the timer ticks to check if create dvd opertion state
    /// </summary>
    private void CheckConvertBDStatus()
    {
      // BD follows the DVD handling, but only -1 is a special value. With no -2 branch, every
      // other value goes to UpdateProgress.
      int progress = ConvertProgress;
      Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
        , "CheckConvertStatus:      Progress " + progress.ToString()
        + "          State: " + State.ToString(), "Converter");

      #region Cancelled

      // On cancel the timer stops before the output folder is removed. Only that folder delete is
      // inside a try, and its failure is traced at info level.
      if (m_State == OperationState.Cancelling && progress < 0)
      {
        Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
          , "CreateDVD cancelled", "Converter");
        m_State = OperationState.Cancelled;

        CloseURLTrackMediaSources();
        RestoreTransformDeleteIntervals();

        // Delete temp folder
        m_Options.DeleteTempFolder();
        // Delete DVD folder
        m_Timer.Stop();
        if (m_ConvertProperties.BurnAction == ConvertProperties.BurnActionEnum.SaveFolder
          && m_SourceQueue.Count > 0
          && Directory.Exists(m_SourceQueue[0].OutputPath))
        {
          try
          {
            Directory.Delete(m_SourceQueue[0].OutputPath, true);
          }
          catch (Exception e)
          {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
              , "Can not delete folder: " + m_SourceQueue[0].OutputPath, "Converter");
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, e.ToString(), "Converter");
            // Directory is busy
          }
        }
      }
      #endregion

      if (State == OperationState.InProgress
        && m_SourceQueue.Count > 0 && Tracks.Count == TrackCount)
      {
        switch (progress)
        {
          case -1:
            // First tick: entry 0 is started as the single BD job.
            if (m_CurrentTrackIndex == -1)
            {
              m_CurrentTrackIndex = 0;
              m_SourceQueue[0].State = OperationState.InProgress;

              ConvertTrack();
              m_Progress = 0;
              Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                , "CheckConvertStatus function end", "Converter");
              return;
            }

            //encode dvd succeed
            if (m_SourceQueue[0].State == OperationState.InProgress)
            {
              // Success needs both an eOk result from m_BDMenu.getError() and a non-empty
              // OutputDirectory; a missing directory counts as empty.
              var dInfo = new DirectoryInfo(m_BDMenu.OutputDirectory);
              bool empty = true;
              if (dInfo.Exists)
              {
                empty = dInfo.GetFileSystemInfos().Length == 0;
              }

              // With an error or empty output, both the run and entry 0 become Error. Otherwise
              // Success is set only when CheckConvertErrors returns false.
              if (m_BDMenu.getError() != BDWriter.BDState.eOk || empty)
              {
                m_State = OperationState.Error;
                m_SourceQueue[0].State = OperationState.Error;

                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                  , "BD converting error: " + m_BDMenu.getError().ToString());

                if (empty)
                {
                  Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                    , "BD Output directory " + m_BDMenu.OutputDirectory + " is empty");
                }
              }
              else if (!CheckConvertErrors())
              {
                m_State = OperationState.Success;
                m_SourceQueue[0].State = OperationState.Success;
              }

              m_Progress = 100;

              CloseURLTrackMediaSources();

              RestoreTransformDeleteIntervals();

              // eb(0) is called however the result came out.
              eb(0);
            }
            m_Timer.Stop();
            try
            {
              // Delete TMP DVD folder
              var outdir = Path.GetDirectoryName(m_SourceQueue[0].OutputPath);

              // Unlike DVD, the intermediate folder lies in the parent directory of the output
              // path, not under the temp folder.
              var dir = Path.Combine(outdir, m_TMPDVDPath);
              if (Directory.Exists(dir))
              {
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
                  , "Delete temp dvd folder", "Converter");
                Directory.Delete(dir, true);
              }
            }
            catch (Exception e)
            {
              Trace.WriteLineIf(App.ATraceSwitch.TraceError, "CheckConvertStatus Exception: " + e.ToString(), "Converter");
              // Directory is busy
            }

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo
              , "CheckConvertStatus function end", "Converter");
            return;
        }

        UpdateProgress(progress);
      }
    }

    #endregion

    #region Acceleration

    /// <summary>
    /// Chooses DXVA and CUDA for queue entry index before it is converted. MP3 runs, and runs with
    /// neither CUDA nor DXVA On, return at once. With AutoAcceleration off, SetDXVA decides instead
    /// of tests.
    /// </summary>
    private void CalculateAcceleration(int index)
    {
      Trace.WriteLine("CalculateAcceleration begin", "Converter");
      if (m_ConvertProperties.CurrentFormat == "MP3")
      {
        Trace.WriteLine("CalculateAcceleration end", "Converter");
        return;
      }

      if (m_Options.CUDAState != CUDAStateEnum.On && m_Options.DXVAStatus != DXVAStatusEnum.On)
      {
        Trace.WriteLine("CalculateAcceleration end (CUDA and DXVA are not supported)", "Converter");
        return;
      }
      if (!m_Options.AutoAcceleration)
      {
        Trace.WriteLine("SetDXVA");
        SetDXVA(index);
        
        Trace.WriteLine("CalculateAcceleration end", "Converter");
        return;
      }

      // Pausing is blocked while the sources are being tested and allowed again on every exit
      // after this point.
      CanPause = false;

      // Joined runs of several tracks, and DVD runs, choose one codec for the whole queue through
      // CalculateJoinAcceleration.
      if (m_ConvertProperties.Join && Tracks.Count > 1 || m_ConvertProperties.CurrentFormat == "DVD")
      {
        Trace.WriteLine("CalculateJoinAcceleration");
        // Test all video sources with corresponding delay
        CalculateJoinAcceleration();

        CanPause = true;
        Trace.WriteLine("CalculateAcceleration end", "Converter");
        return;
      }

      #region Calculate acceleration

      // SourceAcceleration returns results indexed as [cuda][dxva], where lower wins in
      // ChooseAcceleration and -1 is skipped. The track is found by its position in Tracks, and
      // the cuda half of the table may be absent.
      Dictionary<bool, Dictionary<bool, int>> testResults =
        SourceAcceleration(Tracks.IndexOf(m_SourceQueue[index].Track), m_SourceQueue[index].VideoFormat);

      // A cancel during the test returns before any setting is changed.
      if (m_State == OperationState.Cancelling)
      {
        Trace.WriteLine("Cancelling", "Converter");
        CanPause = true;
        Trace.WriteLine("CalculateAcceleration end", "Converter");
        return;
      }
      
      bool dxva;
      bool cuda;

      ChooseAcceleration(testResults, out dxva, out cuda);

      // set this video look format
      if (m_SourceQueue[index].Track is VideoTrack || m_SourceQueue[index].Track is URLTrack)
      {
        if (m_SourceQueue[index].Track.MediaSource != null)
        {
          // The chosen DXVA flag is applied to the media source, and shown in UseDXVA, only for
          // video or URL tracks that have a media source.
          m_SourceQueue[index].Track.MediaSource.Acceleration = dxva
            ? FMMediaSourceLib.FM_ACCELERATION.FM_ACCELERATION_ON : FMMediaSourceLib.FM_ACCELERATION.FM_ACCELERATION_OFF;

          m_SourceQueue[index].UseDXVA = dxva
            ? ProgressTextLineViewModel.CUDAState.On : ProgressTextLineViewModel.CUDAState.Off;
        }
      }

      if (testResults.ContainsKey(true))
      {
        // The codec is reloaded from the preset only when CUDA results exist. This replaces the
        // codec string and the first option set with those for the chosen CUDA flag.
        var ncodec = LoadCodecPreset(cuda, 0);

        m_SourceQueue[index].VideoFormat.CodecBSTR = ncodec.CodecSTR;
        m_SourceQueue[index].VideoFormat[0] = ncodec.Options[0].Options;
      }

      // UseCUDA follows the codec string actually set; any other codec leaves it unchanged.
      if (m_SourceQueue[index].VideoFormat.CodecBSTR == "cuda.h264")
      {
        m_SourceQueue[index].UseCUDA = ProgressTextLineViewModel.CUDAState.On;
      }
      else if (m_SourceQueue[index].VideoFormat.CodecBSTR == "libx264")
      {
        m_SourceQueue[index].UseCUDA = ProgressTextLineViewModel.CUDAState.Off;
      }

      #endregion
      CanPause = true;
      Trace.WriteLine("CalculateAcceleration end", "Converter");
    }

    /// <summary>
    /// Chooses one CUDA setting for the whole join while keeping a DXVA flag per source.
    /// useAcceleration[cuda][i] holds source i's DXVA choice under each CUDA setting, and the
    /// estimated totals for the two settings decide between them.
    /// </summary>
    private void CalculateJoinAcceleration()
    {
      Dictionary<bool, List<bool>> useAcceleration = new Dictionary<bool, List<bool>>();

      useAcceleration[true] = new List<bool>(PreparedTrackSources.Count);
      useAcceleration[false] = new List<bool>(PreparedTrackSources.Count);

      List<Dictionary<bool, Dictionary<bool, int>>> accelTestResults =
        new List<Dictionary<bool, Dictionary<bool, int>>>(PreparedTrackSources.Count);

      long dxvaAndCudaTotalDuration = 0;
      long simpleTotalDuration = 0;

      int i;
      for (i = 0; i < PreparedTrackSources.Count; i++)
      {
        // Every source is tested with entry 0's video format.
        accelTestResults.Add(SourceAcceleration(i, m_SourceQueue[0].VideoFormat));

        bool dxva;
        bool cuda;

        ChooseAcceleration(accelTestResults[i], out dxva, out cuda);

        // The chosen setting gets the chosen DXVA flag and the other setting a provisional false,
        // so both lists keep exactly one entry per source at index i.
        useAcceleration[cuda].Add(dxva);
        useAcceleration[!cuda].Add(false);

        // If dxva accel works slower than no accel then use no accel
        if (cuda)
        {
          // For the setting that was not chosen, DXVA is switched on if its positive result beats
          // no DXVA, so both estimates below use the better DXVA choice.
          if (accelTestResults[i][false][true] < accelTestResults[i][false][false]
            && accelTestResults[i][false][true] > 0)
          {
            useAcceleration[false][i] = true;
          }
        }
        if (!cuda && accelTestResults[i].ContainsKey(true))
        {
          if (accelTestResults[i][true][true] < accelTestResults[i][true][false]
            && accelTestResults[i][true][true] > 0)
          {
            useAcceleration[true][i] = true;
          }
        }

        // calculate duration with dxva without cuda
        simpleTotalDuration += (long)(accelTestResults[i][false][useAcceleration[false][i]]
          * Tracks[i].Duration.TotalSeconds);

        // calculate duration with dxva and cuda if cuda was used
        if (accelTestResults[i].ContainsKey(true))
          dxvaAndCudaTotalDuration += (long)(accelTestResults[i][true][useAcceleration[true][i]]
            * Tracks[i].Duration.TotalSeconds);
        else
          dxvaAndCudaTotalDuration += (long)(accelTestResults[i][false][useAcceleration[false][i]]
            * Tracks[i].Duration.TotalSeconds);
      }
      // Each estimate is the sum over sources of result times duration in seconds, and the plain
      // estimate is reused where CUDA results are missing. Example: one 100 s source with results
      // 6 and 4 without CUDA (DXVA off, on) and 3 and 5 with CUDA picks CUDA without DXVA. That
      // gives 400 against 300, so useCuda is true.
      bool useCuda = dxvaAndCudaTotalDuration < simpleTotalDuration;
      Trace.WriteLine("Use cuda: " + useCuda, "Converter");

      // The codec is switched only between cuda.h264 and libx264, for every queue entry, using the
      // preset's first options; any other codec is left as it is.
      if (useCuda && m_SourceQueue[0].VideoFormat.CodecBSTR == "libx264")
      {
        var cudaCodec = LoadCodecPreset(true, 0);
        int n = m_SourceQueue.Count;
        for (int j = 0; j < n; j++)
        {
          m_SourceQueue[j].VideoFormat.CodecBSTR = "cuda.h264";
          m_SourceQueue[j].VideoFormat[0] = cudaCodec.Options[0].Options;
        }
      }
      else if (m_SourceQueue[0].VideoFormat.CodecBSTR == "cuda.h264" && !useCuda)
      {
        var nonCudaCodec = LoadCodecPreset(false, 0);
        int n = m_SourceQueue.Count;
        for (int j = 0; j < n; j++)
        {
          m_SourceQueue[j].VideoFormat.CodecBSTR = "libx264";
          m_SourceQueue[j].VideoFormat[0] = nonCudaCodec.Options[0].Options;
        }
      }

      // UseDXVA for the join ends as Unavailable when no video or URL track has a media source, On
      // if any such source uses DXVA, and Off otherwise. Once On, it is never set back.
      var joinCudaState = ProgressTextLineViewModel.CUDAState.Unavailable;

      // This loop reads useAcceleration for each of Tracks.Count entries, so it relies on Tracks
      // lining up index by index with PreparedTrackSources.
      for (i = 0; i < Tracks.Count; i++)
      {
        Trace.WriteLine("Use dxva " + (i + 1) + ": " + useAcceleration[useCuda][i], "Converter");
        if (Tracks[i] is VideoTrack || Tracks[i] is URLTrack)
        {
          if (Tracks[i].MediaSource != null)
          {
            Tracks[i].MediaSource.Acceleration = useAcceleration[useCuda][i]
              ? FMMediaSourceLib.FM_ACCELERATION.FM_ACCELERATION_ON : FMMediaSourceLib.FM_ACCELERATION.FM_ACCELERATION_OFF;

            if (useAcceleration[useCuda][i])
            {
              joinCudaState = ProgressTextLineViewModel.CUDAState.On;
            }

            if (joinCudaState == ProgressTextLineViewModel.CUDAState.Unavailable)
            {
              joinCudaState = ProgressTextLineViewModel.CUDAState.Off;
            }
          }
        }
      }

      m_SourceQueue[0].UseDXVA = joinCudaState;

      if (m_SourceQueue[0].VideoFormat.CodecBSTR == "cuda.h264")
      {
        m_SourceQueue[0].UseCUDA = ProgressTextLineViewModel.CUDAState.On;
      }
      else if (m_SourceQueue[0].VideoFormat.CodecBSTR == "libx264")
      {
        m_SourceQueue[0].UseCUDA = ProgressTextLineViewModel.CUDAState.Off;
      }
    }

    /// <summary>
    /// Picks the fastest allowed combination. The no-acceleration result sets the starting minimum
    /// unless it is -1, and each other option replaces it only if it is strictly lower, not -1 and
    /// its features are On. With results 50, 40, 30 and 35 for none, DXVA, CUDA and both, the
    /// minimum goes 50, 40, 30, giving cuda true and dxva false. If every result is -1, both stay
    /// false.
    /// </summary>
    private static void ChooseAcceleration(Dictionary<bool, Dictionary<bool, int>> testResults, out bool dxva, out bool cuda)
    {
      Trace.WriteLine("ChooseAcceleration begin");
      int min = int.MaxValue;

      dxva = false;
      cuda = false;
      Trace.WriteLine("ChooseAcceleration 1");
      //----------------without cuda
      // dxva off, cuda off
      if (testResults[false][false] != -1)
      {
        min = testResults[false][false];
      }
      Trace.WriteLine("ChooseAcceleration 2");
      // dxva on, cuda off
      if (testResults[false][true] < min
        && testResults[false][true] != -1
        && Options.CreateOptions().DXVAStatus == DXVAStatusEnum.On)
      {
        min = testResults[false][true];
        dxva = true;
      }
      Trace.WriteLine("ChooseAcceleration 3");
      //----------------with cuda
      // dxva off, cuda on
      if (testResults.ContainsKey(true))
      {
        // The CUDA entries are read only when the table has them. DXVA plus CUDA must beat every
        // earlier option, including CUDA alone.
        if (testResults[true][false] < min
         && testResults[true][false] != -1
         && Options.CreateOptions().CUDAState == CUDAStateEnum.On)
        {
          min = testResults[true][false];
          dxva = false;
          cuda = true;
        }
        // dxva on, cuda on
        if (testResults[true][true] < min
          && testResults[true][true] != -1
          && Options.CreateOptions().DXVAStatus == DXVAStatusEnum.On
          && Options.CreateOptions().CUDAState == CUDAStateEnum.On)
        {
          min = testResults[true][true];
          dxva = true;
          cuda = true;
        }
      }
      Trace.WriteLine("ChooseAcceleration end");
    }
    #endregion
  }
}
