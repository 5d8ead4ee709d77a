/*
 * Groups any number of download actions behind the same IDownloadAction interface, fanning every
 * command out to each child in insertion order. Each added child's events feed back into the
 * composite: state changes recompute one combined State and the first child Error, and progress
 * changes recompute the average progress. Completions raise Completed only once all children are
 * Finished. Speed and processed amount are summed across children and temp paths are concatenated.
 * Add together with IEnumerable allows collection-initializer syntax and enumeration of the
 * children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DownloaderCommon.CustomEventArgs;
using DownloaderCommon.Errors;

namespace DownloaderCommon.Actions
{
    public class DownloadActionCompositor : IDownloadAction, IEnumerable<IDownloadAction>
    {
        /// <summary>
        /// Children in the order they were added; that order decides which child's Error is
        /// reported.
        /// </summary>
        private readonly IList<IDownloadAction> _actions = new List<IDownloadAction>();

        public DownloadActionCompositor()
        {
            State = State.Initialized;
        }

        public void Add(IDownloadAction action)
        {
            _actions.Add(action);

            SubscribeToActionEvents(action);
            // Recomputes immediately so a child already in an error or finished state shows up in
            // the composite State without waiting for its next event.
            UpdateStates();
        }

        private void SubscribeToActionEvents(IDownloadAction action)
        {
            action.StateChanged += ActionOnStateChanged;
            action.Completed += ActionOnCompleted;
            action.ProgressChanged += ActionOnProgressChanged;
        }

        private void ActionOnCompleted(object sender, CompletedEventArgs completedEventArgs)
        {
            // The file name comes from the child whose completion finds all children Finished;
            // only that one name is forwarded in Completed.
            var outputFilename = (string) completedEventArgs.Result;

            // Every child's Completed triggers this check, but only the one arriving when each
            // child is Finished raises the composite Completed.
            if (_actions.Select(action => action.State).All(state => state == State.Finished))
            {
                State = State.Finished;
                OnCompleted(outputFilename);
            }
        }

        private void ActionOnProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            Progress = GetTotalProgress();
        }

        private void OnProgressChanged(double progress)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null) handler(this, new ProgressChangedEventArgs(progress));
        }

        private void OnCompleted(string outputFilename)
        {
            CompletedEventHandler handler = Completed;
            if (handler != null) handler(this, new CompletedEventArgs(outputFilename));
        }

        public event StateChangedEventHandler StateChanged;

        public void OnStateChanged(State state, IError error = null)
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler != null) handler(this, new StateChangedEventArgs(state, error));
        }

        private void ActionOnStateChanged(object sender, StateChangedEventArgs stateChangedEventArgs)
        {
            UpdateStates();
        }

        private void UpdateStates()
        {
            // Error is set before State because the State setter raises StateChanged with the
            // current Error; the first errored child in insertion order wins.
            Error = _actions.Where(action => action.State.IsError())
                .Select(action => action.Error)
                .FirstOrDefault();

            State = _actions.Select(action => action.State).GetForegroundStateWhenErrorImportant();
        }

        private double GetTotalProgress()
        {
            var progress = 0d;

            // Enumerable.Average throws on an empty sequence, so with no children progress stays
            // 0.
            if (_actions.Any())
            {
                // An unweighted mean: children at 40 and 80 give 60 regardless of how much each
                // has to download.
                progress = _actions.Average(action => action.Progress);
            }

            return progress;
        }

        public void Start(object parameters)
        {
            foreach (var action in _actions)
            {
                action.Start(parameters);
            }
        }

        public void Stop()
        {
            foreach (var action in _actions)
            {
                action.Stop();
            }
        }

        public void Restart()
        {
            foreach (var action in _actions)
            {
                action.Restart();
            }
        }

        public event CompletedEventHandler Completed;

        private State _state;

        public State State
        {
            get { return _state; }
            private set
            {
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
                _progress = value;
                OnProgressChanged(_progress);
            }
        }

        public TimeSpan EstimatedTime
        {
            // Reports the largest child estimate rather than a sum.
            get { return _actions.Max(action => action.EstimatedTime); }
        }

        public List<string> TempPathes 
        { 
            // Builds a new list on each read, so adding to it changes no child's own list.
            get { return _actions.SelectMany(action => action.TempPathes).ToList(); } 
        }

        public double Processed
        {
            get { return _actions.Sum(action => action.Processed); }
        }

        public double Speed
        {
            // Sum of child speeds; with no children this is 0.
            get { return _actions.Sum(action => action.Speed); }
        }

        public int SpeedLimit
        {
            set
            {
                foreach (var action in _actions)
                {
                    // The same value is passed to every child rather than split among them.
                    action.SpeedLimit = value;
                }
            }
        }

        public void Wait()
        {
            foreach (var action in _actions)
            {
                // Waits on the children one after another, so the call returns only after the last
                // child's Wait returns.
                action.Wait();
            }
        }

        public int Continue(int count)
        {
            // Collapses the child results to 1 when their sum is positive: children returning 0, 2
            // and 0 sum to 2, giving 1, while all zeros give 0. Sum calls Continue on every child.
            return _actions.Sum(action => action.Continue(count)) > 0 ? 1 : 0;
        }

        public void Pause()
        {
            foreach (var action in _actions)
            {
                action.Pause();
            }
        }

        public void Resume()
        {
            foreach (var action in _actions)
            {
                action.Resume();
            }
        }

        public IEnumerator<IDownloadAction> GetEnumerator()
        {
            return _actions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
