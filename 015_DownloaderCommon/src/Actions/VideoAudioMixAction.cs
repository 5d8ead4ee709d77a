/*
 * Joins a separate video file and audio file into one output by running ffmpeg with stream copy on
 * a background task, then deletes both inputs. Start moves the state from Initialized to Working
 * and queues the job. On completion, the continuation records any error and sets the state to
 * Error, or sets Finished and raises Completed with the output path. Failures from directory
 * creation and from the ffmpeg run are returned as error objects rather than thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.Errors;

using AlvaLin;

namespace DownloaderCommon.Actions
{
    public class VideoAudioMixAction : IStatefulProcess
    {
        private readonly string _inputVideoFile;
        private readonly string _inputAudioFile;
        private readonly string _outputFile;
        private readonly IFfmpegHelper _ffmpegHelper;
        private readonly FormatType _formatType;

        public VideoAudioMixAction(string inputVideoFile, string inputAudioFile, string outputFile,  
            IFfmpegHelper ffmpegHelper, FormatType formatType)
        {
            _inputVideoFile = inputVideoFile;
            _inputAudioFile = inputAudioFile;
            _outputFile = outputFile;
            _ffmpegHelper = ffmpegHelper;
            _formatType = formatType;

            State = State.Initialized;
        }

        /// <summary>
        /// Runs on the task thread and returns null on success, otherwise the error that Start's
        /// continuation stores.
        /// </summary>
        private IError StartVideoAudioJoin()
        {
            var createDirectoryError = TryCreateDirectoryIfNeeded();
            if (createDirectoryError != null)
                return createDirectoryError;

            try
            {
                // "-codec copy" remuxes without re-encoding, "-y" overwrites an existing output
                // and "-nostdin" keeps ffmpeg from reading standard input; ThreeD output is
                // written as Matroska and every other format as MP4.
                _ffmpegHelper.Start(_formatType == FormatType.ThreeD
                                ? "-i \"{0}\" -i \"{1}\" -codec copy -y -nostdin -f matroska \"{2}\""
                                : "-i \"{0}\" -i \"{1}\" -codec copy -y -nostdin -f mp4 \"{2}\"", _inputVideoFile, _inputAudioFile, _outputFile);
                // Runs only if the ffmpeg call returned without throwing; a throw skips it and the
                // inputs are kept.
                DeleteInputFiles();
            }
            catch (Exception)
            {
                // Any exception in this block, including a non-IOException from deleting inputs,
                // becomes this conversion error.
                return (ConversionError)11u;
            }

            return null;
        }

        private IError TryCreateDirectoryIfNeeded()
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(_outputFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_outputFile));
                }
            }
            catch (Exception)
            {
                return new DownloadError(34);
            }

            return null;
        }

        protected void DeleteInputFiles()
        {
            DeleteFile(_inputVideoFile);
            DeleteFile(_inputAudioFile);
        }

        private static void DeleteFile(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (IOException)
            {
                return;
            }
        }

        public void Start(object parameters)
        {
            // Start does nothing in any state but Initialized; Restart resets the state to
            // Initialized to get past this guard.
            if (State != State.Initialized) return;

            State = State.Working;

            var joinTask = new Task<IError>(StartVideoAudioJoin);
            joinTask.ContinueWith(task =>
            {
                // StartVideoAudioJoin catches its own exceptions, so Result holds either the
                // returned error or null.
                if (task.Result != null)
                {
                    // Error is set before State so the StateChanged event raised by the setter
                    // carries it.
                    Error = task.Result;
                    State = State.Error;

                    return;
                }

                State = State.Finished;
                OnCompleted(new CompletedEventArgs(_outputFile));
            });

            joinTask.Start();
        }

        public void Stop()
        {
            State = State.Stopped;
        }

        public void Restart()
        {
            State = State.Initialized;
            Start(null);
        }

        public event StateChangedEventHandler StateChanged;

        protected virtual void OnStateChanged(StateChangedEventArgs e)
        {
            var handler = StateChanged;
            if (handler != null) handler(this, e);
        }

        public event CompletedEventHandler Completed;

        protected virtual void OnCompleted(CompletedEventArgs e)
        {
            var handler = Completed;
            if (handler != null) handler(this, e);
        }
        
        private State _state;

        public State State
        {
            get { return _state; }
            private set
            {
                if (_state == value) return;

                _state = value;
                // The event args capture Error as it stands at the moment of the change.
                OnStateChanged(new StateChangedEventArgs(State, Error)); 
            }
        }

        public IError Error { get; private set; }
    }
}
