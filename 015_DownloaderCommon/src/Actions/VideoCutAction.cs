/*
 * Cuts a time range out of an already written video file in place, as a stateful process that runs
 * on a background task. Start moves the state from Initialized to Working and runs StartVideoCut.
 * StartVideoCut renames the file aside, has ffmpeg write the cut under the original name, and then
 * deletes or restores the renamed copy. The task's continuation turns a returned error into the
 * Error state, or otherwise sets Finished and raises Completed with the output path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Models;
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.Errors;
using SplitTesting;
using SplitTesting.Tests;

namespace DownloaderCommon.Actions
{
    [ShouldBeRemovedWithExperiment(typeof(CutVideoFoundlingSplitTest))]
    public class VideoCutAction : IStatefulProcess
    {
        private readonly string _outputFile;
        private readonly IFfmpegHelper _ffmpegHelper;
        private readonly TimeRange _cutVideoTimeRange;

        public VideoCutAction(string outputFile, IFfmpegHelper ffmpegHelper, TimeRange cutVideoTimeRange)
        {
            _outputFile = outputFile;
            _ffmpegHelper = ffmpegHelper;
            _cutVideoTimeRange = cutVideoTimeRange;
            State = State.Initialized;
        }

        public void Start(object parameters)
        {
            // Start is ignored in any state other than Initialized, so a second call while Working
            // or after Finished does nothing; Restart resets the state first.
            if (State != State.Initialized)
            {
                return;
            }
            State = State.Working;
            var task = new Task<IError>(StartVideoCut);
            // Start returns right after task.Start, so StateChanged and Completed are raised
            // later, once StartVideoCut has returned.
            task.ContinueWith(task1 =>
            {
                if (task1.Result != null)
                {
                    // Error is set before State so the StateChanged event for Error carries it.
                    Error = task1.Result;
                    State = State.Error;
                }
                else
                {
                    State = State.Finished;
                    OnCompleted(new CompletedEventArgs(_outputFile));
                }
            });
            task.Start();
        }

        public void Stop()
        {
            // Only the reported state changes. The running task is not cancelled, and its
            // continuation can still set Error or Finished afterwards.
            State = State.Stopped;
        }

        public void Restart()
        {
            State = State.Initialized;
            Start(null);
        }

        private IError StartVideoCut()
        {
            try
            {
                // The source is moved aside so that ffmpeg can write its output under the original
                // name.
                var backupFile = _outputFile + "_";

                File.Move(_outputFile, backupFile);
                var cutDone = false;
                try
                {
                    // -ss before -i seeks the input, -c copy copies streams without re-encoding,
                    // and -t reads End as the output's length. For example, Start 00:01:00 with
                    // End 00:00:30 gives 30 seconds beginning at the first minute. The hh\:mm\:ss
                    // format drops fractions of a second and any whole days.
                    var parameters = $"-ss {_cutVideoTimeRange.Start.ToString(@"hh\:mm\:ss")} -i \"{backupFile}\" -c copy" +
                                     $" -t {_cutVideoTimeRange.End.ToString(@"hh\:mm\:ss")} \"{_outputFile}\"";
                    _ffmpegHelper.Start(parameters);
                    cutDone = true;
                }
                finally
                {
                    // The moved-aside source is deleted only when ffmpeg succeeded; otherwise it is
                    // moved back under the original name.
                    if (cutDone)
                    {
                        DeleteFile(backupFile);
                    }
                    else
                    {
                        DeleteFile(_outputFile);
                        File.Move(backupFile, _outputFile);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception becomes this single conversion error, whether it comes from a
                // move, from ffmpeg or from restoring the file.
                return (ConversionError)ConversionError.ExternalConvertingError;
            }
            return null;
        }

        private static void DeleteFile(string file)
        {
            // Only IOException is swallowed here. Other exceptions, such as denied access,
            // propagate to the catch in StartVideoCut.
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (IOException)
            {
            }
        }

        protected virtual void OnCompleted(CompletedEventArgs e)
        {
            CompletedEventHandler handler = Completed;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnStateChanged(StateChangedEventArgs e)
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler != null) handler(this, e);
        }

        public event StateChangedEventHandler StateChanged;
        public event CompletedEventHandler Completed;

        private State _state;
        public State State
        {
            get { return _state; }
            private set
            {
                if (_state == value)
                {
                    return;
                }
                _state = value;
                OnStateChanged(new StateChangedEventArgs(State, Error));
            }
        }

        public IError Error { get; private set; }
    }
}
