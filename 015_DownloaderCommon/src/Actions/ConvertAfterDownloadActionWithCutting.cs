/*
 * Chains three child processes behind one IDownloadAction, so callers see a single process: first
 * a download, then a conversion, then a cut. The constructor wires each child's Completed event to
 * start the next child and to move _currentAction along, so Start and Stop reach whichever stage
 * is active. State and Error are recomputed from all three children whenever any of them changes
 * state. Progress, speed, time and temp paths come only from the download. The outer Completed
 * event is raised when every child has reached Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.Errors;
using SplitTesting;
using SplitTesting.Tests;

namespace DownloaderCommon.Actions
{
    [ShouldBeRemovedWithExperiment(typeof(CutVideoFoundlingSplitTest))]
    public class ConvertAfterDownloadActionWithCutting : IDownloadAction
    {
        private readonly IStatefulProcess _convertAction;
        private readonly IDownloadAction _downloadAction;
        private readonly IStatefulProcess _cutAction;

        public ConvertAfterDownloadActionWithCutting(IStatefulProcess convertAction, IDownloadAction downloadAction,
            IStatefulProcess cutAction)
        {
            _convertAction = convertAction;
            _downloadAction = downloadAction;
            _cutAction = cutAction;
            // The download is the first stage, so a Start call made before any child completes
            // reaches the download.
            _currentAction = _downloadAction;

            // This handler is subscribed before SubscribeToDownloadActionEvents adds
            // ActionOnCompleted, so when the download completes, conversion is started before the
            // all-finished check runs.
            _downloadAction.Completed += DownloadActionCompleted;
            _convertAction.Completed += ConvertActionCompleted;

            SubscribeToDownloadActionEvents(_downloadAction);
            SubscribeToConvertActionEvents(_convertAction);
            SubscribeToCutActionEvents(_cutAction);

            State = State.Initialized;
            // Replaces the Initialized value just set with the aggregate of the children's current
            // states. Because the setter only fires on a change, StateChanged is raised here only
            // if that aggregate differs from Initialized.
            UpdateState();
        }

        private void SubscribeToDownloadActionEvents(IDownloadAction action)
        {
            action.StateChanged += ActionOnStateChanged;
            action.Completed += ActionOnCompleted;
            action.ProgressChanged += ActionOnProgressChanged;
        }

        private void SubscribeToConvertActionEvents(IStatefulProcess statefulProcess)
        {
            statefulProcess.StateChanged += ActionOnStateChanged;
            statefulProcess.Completed += ActionOnCompleted;
        }

        private void SubscribeToCutActionEvents(IStatefulProcess statefulProcess)
        {
            statefulProcess.StateChanged += ActionOnStateChanged;
            statefulProcess.Completed += ActionOnCompleted;
        }

        private void ActionOnStateChanged(object sender, StateChangedEventArgs stateChangedEventArgs)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            // _downloadAction is used here as an IStatefulProcess; the constructor's assignment to
            // _currentAction already relies on that conversion.
            var actions = new List<IStatefulProcess> { _convertAction, (IStatefulProcess)_downloadAction, _cutAction };
            
            // Error is set before State so that the StateChanged event raised by the State setter
            // carries the current error. It is the first error in list order (convert, download,
            // cut), or null when no child is in an error state.
            Error = actions.Where(action => action.State.IsError()).Select(action => action.Error).FirstOrDefault();
            State = actions.Select(action => action.State).GetForegroundStateWhenErrorImportant();
        }

        private void ActionOnCompleted(object sender, CompletedEventArgs completedEventArgs)
        {
            var actions = new List<IStatefulProcess> { _convertAction, (IStatefulProcess)_downloadAction , _cutAction};
            // The string comes from the child whose Completed event triggered this call, and the
            // outer Completed event passes that child's result on.
            var result = (string) completedEventArgs.Result;
            // Earlier stage completions fail this check, so the outer Completed event is raised
            // only once all three children report Finished.
            if (actions.Select(action => action.State).All(state => state == State.Finished))
            {
                State = State.Finished;
                OnCompleted(result);
            }
        }

        private void ActionOnProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            Progress = GetTotalProgress();
        }

        /// <summary>
        /// Only download progress is counted. The convert and cut stages add nothing, so Progress
        /// stays at the download's last value while they run.
        /// </summary>
        private double GetTotalProgress()
        {
            return _downloadAction.Progress;
        }

        private void OnProgressChanged(double progress)
        {
            ProgressChangedEventHandler eventHandler = ProgressChanged;
            if (eventHandler != null) eventHandler(this, new ProgressChangedEventArgs(progress));
        }


        private void DownloadActionCompleted(object sender, CompletedEventArgs e)
        {
            _currentAction = _convertAction;
            // Conversion starts with null parameters; the parameters given to the download are not
            // passed on.
            _convertAction.Start(null);
        }

        private void ConvertActionCompleted(object sender, CompletedEventArgs e)
        {
            _currentAction = _cutAction;
            _cutAction.Start(null);
        }

        private IStatefulProcess _currentAction;

        /// <summary>
        /// Delegates to the current stage, which the Completed handlers advance from download to
        /// convert to cut.
        /// </summary>
        public void Start(object parameters)
        {
            _currentAction.Start(parameters);
        }

        public void Stop()
        {
            _currentAction.Stop();
        }

        /// <summary>
        /// Only the download is restarted. _currentAction is not reset, so once a later stage has
        /// begun, Start and Stop still reach that stage.
        /// </summary>
        public void Restart()
        {
            _downloadAction.Restart();
        }

        public event StateChangedEventHandler StateChanged;

        public void OnStateChanged(State state, IError error = null)
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler != null) handler(this, new StateChangedEventArgs(state, error));
        }

        public event CompletedEventHandler Completed;
        private State _state;

        public State State
        {
            get { return _state;
            }
            private set
            {
                // StateChanged is raised only when the value actually changes.
                if (_state == value)
                {
                    return;
                }
                _state = value;
                OnStateChanged(_state, Error);
            }
        }

        private void OnCompleted(string outputFilename)
        {
            CompletedEventHandler handler = Completed;
            if (handler != null) handler(this, new CompletedEventArgs(outputFilename));
        }

        public IError Error { get; private set; }

        public event ProgressChangedEventHandler ProgressChanged;
        private double _progress;

        public double Progress
        {
            get
            {
                return _progress;
            }
            private set
            {
                // Unlike State, every assignment raises ProgressChanged, even when the value is
                // unchanged.
                _progress = value;
                OnProgressChanged(_progress);
            }
        }

        public TimeSpan EstimatedTime
        {
            get { return _downloadAction.EstimatedTime; }
        }

        public List<string> TempPathes
        {
            get { return _downloadAction.TempPathes; }
        }

        public double Processed
        {
            get
            {
                return _downloadAction.Processed;
            }
        }
        public double Speed
        {
            get
            {
                return _downloadAction.Speed;
            }
        }
        public int SpeedLimit
        {
            set
            {
                _downloadAction.SpeedLimit = value;
            }
        }

        public void Wait()
        {
            // Refreshes the aggregate State and Error before handing the call to the download.
            UpdateState();
            _downloadAction.Wait();
        }

        public int Continue(int count)
        {
            UpdateState();
            return _downloadAction.Continue(count);
        }


        public void Pause()
        {
            _downloadAction.Pause();
        }

        public void Resume()
        {
            _downloadAction.Resume();
        }
    }
}
