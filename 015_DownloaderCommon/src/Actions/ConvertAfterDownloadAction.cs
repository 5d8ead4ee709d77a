/*
 * Chains a download with a follow-up process. The download runs first; when its Completed event
 * fires, the converter is started with null parameters and becomes the target of Start and Stop.
 * State and Error are recomputed from both children whenever either one reports a state change.
 * Completed is raised only once both children are Finished, and it carries the result of the child
 * event that triggered the check. Progress, speed, timing, temp paths and pause/resume all come
 * from the download child alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.Errors;

namespace DownloaderCommon.Actions
{
    public class ConvertAfterDownloadAction : IDownloadAction
    {
        private readonly IStatefulProcess _convertAction;
        private readonly IDownloadAction _downloadAction;

        /// <summary>
        /// The child that Start and Stop are forwarded to; it begins as the download and is
        /// switched to the converter once the download completes.
        /// </summary>
        private IStatefulProcess _currentAction;

        public ConvertAfterDownloadAction(IStatefulProcess convertAction, IDownloadAction downloadAction)
        {
            _convertAction = convertAction;
            _downloadAction = downloadAction;
            _currentAction = _downloadAction;

            // Subscribed before SubscribeToDownloadActionEvents so that, for the download's
            // Completed event, the switch to the converter runs before ActionOnCompleted checks
            // whether both children are Finished.
            _downloadAction.Completed += DownloadActionCompleted;

            SubscribeToDownloadActionEvents(_downloadAction);
            SubscribeToConvertActionEvents(_convertAction);

            State = State.Initialized;
            // Aligns the initial State and Error with whatever states the two children already
            // hold.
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

        private void ActionOnStateChanged(object sender, StateChangedEventArgs stateChangedEventArgs)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            var statefulProcesses = new List<IStatefulProcess> {_convertAction, _downloadAction};

            // Error is assigned before State because the State setter raises StateChanged with the
            // current Error; the converter is listed first, so its error wins when both children
            // have failed.
            Error = statefulProcesses.Where(action => action.State.IsError())
                .Select(action => action.Error)
                .FirstOrDefault();
            
            State = statefulProcesses.Select(action => action.State).GetForegroundStateWhenErrorImportant();
        }

        private void ActionOnCompleted(object sender, CompletedEventArgs completedEventArgs)
        {
            var statefulProcesses = new List<IStatefulProcess> { _convertAction, _downloadAction };

            // The result is taken from whichever child raised the event, so when the converter
            // finishes last the composite reports the converter's output file name.
            var outputFilename = (string) completedEventArgs.Result;
            
            // When the download completes, the converter has just been started, so this check
            // normally fails and the composite waits for the converter's own Completed event.
            if (statefulProcesses.Select(action => action.State).All(state => state == State.Finished))
            {
                State = State.Finished;
                OnCompleted(outputFilename);
            }
        }

        private void ActionOnProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            Progress = GetTotalProgress();
        }

        private double GetTotalProgress()
        {
            // Only the download reports progress here; the converter has no ProgressChanged
            // subscription, so Progress keeps the download's last value during conversion.
            return _downloadAction.Progress;
        }
        
        private void OnProgressChanged(double progress)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null) handler(this, new ProgressChangedEventArgs(progress));
        }

        private void DownloadActionCompleted(object sender, CompletedEventArgs e)
        {
            _currentAction = _convertAction;
            // The converter gets null parameters whatever was passed to Start.
            _convertAction.Start(null);
        }

        public void Start(object parameters)
        {
            _currentAction.Start(parameters);
        }

        public void Stop()
        {
            _currentAction.Stop();
        }

        public void Restart()
        {
            // Goes to the download child only, whichever child is current.
            _downloadAction.Restart();
        }
        
        public event StateChangedEventHandler StateChanged;

        public void OnStateChanged(State state, IError error = null)
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler != null) handler(this, new StateChangedEventArgs(state, error));
        }

        private void OnCompleted(string outputFilename)
        {
            CompletedEventHandler handler = Completed;
            if (handler != null) handler(this, new CompletedEventArgs(outputFilename));
        }

        public event CompletedEventHandler Completed;
        
        private State _state;

        public State State
        {
            get { return _state; }
            private set
            {
                // Unchanged states are dropped, so repeated UpdateState calls with the same result
                // raise no event.
                if (_state == value) return;

                _state = value;
                OnStateChanged(_state, Error);
            }
        }

        public IError Error { get; private set; }

        public event ProgressChangedEventHandler ProgressChanged;

        private double _progress;

        public double Progress
        {
            get { return _progress; }
            private set
            {
                // Unlike State there is no equality check, so every child progress event raises
                // ProgressChanged.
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
            get { return _downloadAction.Processed; }
        }

        public double Speed
        {
            get { return _downloadAction.Speed; }
        }

        public int SpeedLimit
        {
            set { _downloadAction.SpeedLimit = value; }
        }

        public void Wait()
        {
            // Refreshes State and Error before blocking on the download child.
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
