using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Analytics;
using Common.Commands;
using Common.DravotoDialogs;
using Common.Services;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using Monetization.Services;
using Monetization.Wizards;

namespace ConverterCommon.ViewModels
{
    /// <summary>
    /// The progress window of a job: a line per row of its manager, the job's progress and time,
    /// pause, resume, cancel and close (also as the window's commands); the events tell the window's
    /// subclasses how the job goes.
    /// </summary>
    public abstract class ProgressViewModel : INotifyPropertyChanged
    {
        protected readonly ISettings _settings;
        protected readonly IDravotoDialogShower _dialogShower;
        protected readonly INavigator _navigator;
        protected IDravotoPlayer _dravotoPlayer;
        protected IPackRegistry _packRegistry;
        private readonly Action _updateProgressStateAction;
        private List<ProgressTextLineViewModelBase> _textLines = new List<ProgressTextLineViewModelBase>();
        private double _internalProgress;
        private bool _isCompleted;
        private DispatcherTimer _timer;
        private ICommand _pauseCommand;
        private ICommand _resumeCommand;
        private ICommand _cancelCommand;
        private ICommand _closeCommand;

        protected ProgressViewModel(ProcessManagerBase manager, IOptions options, ISettings settings, IDravotoDialogShower dialogShower,
            Action updateProgressStateAction, IAnalytics analytics, INavigator navigator, ISellingWizardsManager sellingWizardsManager,
            IDravotoPlayer dravotoPlayer, IPackRegistry packRegistry)
        {
            Manager = manager;
            Options = options;
            _settings = settings;
            _dialogShower = dialogShower;
            _updateProgressStateAction = updateProgressStateAction;
            Analytics = analytics;
            _navigator = navigator;
            SellingWizardsManager = sellingWizardsManager;
            _dravotoPlayer = dravotoPlayer;
            _packRegistry = packRegistry;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action BeforeProgressViewShow;

        public event Action Paused;

        public event Action Resumed;

        public event Action ProgressChanged;

        public event Action ConversionFailedCompleted;

        public event Action DownloadFailedCompleted;

        public ProcessManagerBase Manager { get; }

        public IOptions Options { get; }

        public IAnalytics Analytics { get; }

        public ISellingWizardsManager SellingWizardsManager { get; }

        public IConversionTimeEstimator ConversionTimeEstimator { get; set; }

        public bool IsBindingsEnabled { get; set; } = true;

        public bool NeedToSendConversionWindowAnalytics { get; set; } = true;

        public DateTime StartTime { get; private set; }

        public string ProgressTime { get; set; }

        public List<ProgressTextLineViewModelBase> TextLines
        {
            get { return _textLines; }
        }

        public double InternalProgress
        {
            get { return _internalProgress; }
            private set
            {
                _internalProgress = value;
                OnPropertyChanged("InternalProgress", IsBindingsEnabled);
            }
        }

        public ProcessState State
        {
            get { return Manager.State; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public ICommand PauseCommand
        {
            get { return _pauseCommand ?? (_pauseCommand = new DelegateCommand(Pause)); }
        }

        public ICommand ResumeCommand
        {
            get { return _resumeCommand ?? (_resumeCommand = new DelegateCommand(Resume)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(Cancel)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(Close)); }
        }

        /// <summary>
        /// Shows the window of a started job: its lines follow the manager's rows, and a timer its time and end,
        /// until the window closes.
        /// </summary>
        public void ShowProgress()
        {
            BeforeProgressViewShow?.Invoke();
            StartTime = DateTime.Now;
            _isCompleted = false;
            _textLines = CreateProgressTextLineViewModelsList();
            for (int i = 0; i < _textLines.Count; i++)
                UpdateLine(i);
            OnPropertyChanged("TextLines", IsBindingsEnabled);
            Manager.TrackManagerStateChanged += OnTrackManagerStateChanged;
            Manager.TrackManagerPercentChanged += OnTrackManagerPercentChanged;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += CheckProgress;
            _timer.Start();
            _navigator?.NavigateTo(this);
        }

        public bool CanPause()
        {
            return Manager.CanPause();
        }

        public void Pause()
        {
            Manager.Pause();
            Paused?.Invoke();
            OnPropertyChanged("State", IsBindingsEnabled);
        }

        public void Resume()
        {
            Manager.Resume();
            Resumed?.Invoke();
            OnPropertyChanged("State", IsBindingsEnabled);
        }

        public void Cancel()
        {
            Manager.Cancel();
            OnPropertyChanged("State", IsBindingsEnabled);
        }

        public void Close()
        {
            Manager.TrackManagerStateChanged -= OnTrackManagerStateChanged;
            Manager.TrackManagerPercentChanged -= OnTrackManagerPercentChanged;
            _timer?.Stop();
            OnCloseInternal();
            _navigator?.Close(this);
        }

        protected abstract void OnCloseInternal();

        protected abstract List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList();

        protected abstract void ShowProgressTime();

        protected void OnPropertyChanged(string propertyName, bool isBindingsEnabled)
        {
            if (isBindingsEnabled)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The timer's tick: the job's time and progress, and its end once the manager has one (a disc job's save ends
        /// Converted or Finalizing, its burn Burned; an upload job whose every conversion or download failed ends in that error).
        /// </summary>
        public void CheckProgress(object sender, EventArgs e)
        {
            UpdateProgress();
            switch (Manager.State)
            {
                case ProcessState.Finished:
                case ProcessState.Error:
                case ProcessState.Cancelled:
                case ProcessState.Uploaded:
                case ProcessState.ErrorUpload:
                case ProcessState.ErrorConversion:
                case ProcessState.ErrorDownload:
                case ProcessState.Converted:
                case ProcessState.Finalizing:
                case ProcessState.Burned:
                    Complete();
                    break;
            }
        }

        private void OnTrackManagerStateChanged(int index)
        {
            UpdateLine(index);
            OnPropertyChanged("State", IsBindingsEnabled);
            UpdateProgress();
        }

        private void OnTrackManagerPercentChanged(int index)
        {
            UpdateLine(index);
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            InternalProgress = Manager.DoubleProgress;
            ShowProgressTime();
            ProgressChanged?.Invoke();
        }

        /// <summary>
        /// A line shows the row at its index (rows move when they end); an ended row is cut to its result.
        /// </summary>
        private void UpdateLine(int index)
        {
            if (index < 0 || index >= _textLines.Count || index >= Manager.TrackManagers.Count)
                return;
            var row = Manager.TrackManagers[index];
            var line = _textLines[index];
            line.Name = row.Name;
            line.FileName = row.FileName;
            line.FormatProperties = row.FormatProperties;
            line.Percent = row.Percent;
            line.ProcessState = row.State;
            if (row.State == ProcessState.Finished)
                line.State = LineState.Cut;
        }

        /// <summary>
        /// The job ended: a failed conversion or download is told, and the caller's state is refreshed, once.
        /// </summary>
        private void Complete()
        {
            if (_isCompleted)
                return;
            _isCompleted = true;
            _timer?.Stop();
            if (Manager.TrackManagers.Any(t => t.State == ProcessState.ErrorDownload))
                DownloadFailedCompleted?.Invoke();
            else if (Manager.State == ProcessState.Error || Manager.TrackManagers.Any(t => t.State == ProcessState.ErrorConversion))
                ConversionFailedCompleted?.Invoke();
            _updateProgressStateAction?.Invoke();
            OnPropertyChanged("IsCompleted", IsBindingsEnabled);
        }
    }
}
