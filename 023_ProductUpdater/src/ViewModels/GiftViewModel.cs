/*
 * View model for the gift popup. Its start command launches the program whose path is stored in
 * the machine registry, passing gift arguments, and its close command dismisses the popup. Both
 * commands raise GiftViewClosed, which the view turns into closing its window, and then report an
 * analytics event.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Commands;
using GAnalytics;
using GAnalytics.Parameters.Events;
using Microsoft.Win32;
using ProductUpdater.Tools;

namespace ProductUpdater.ViewModels
{
    internal class GiftViewModel : INotifyPropertyChanged
    {
        private readonly GAnalytics.GAnalytics.GAnalyticsAsyncCollector _analyticsCollector;
        private const string RegistryKeyPath = @"SOFTWARE\Dravoto\AppPaths";

        public event EventHandler GiftViewClosed;

        private ICommand _startFvcCommand;
        private ICommand _closeCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public GiftViewModel(GAnalytics.GAnalytics.GAnalyticsAsyncCollector analyticsCollector)
        {
            _analyticsCollector = analyticsCollector;
        }


        /// <summary>
        /// Each command is created on first access, and the same instance is returned afterwards.
        /// </summary>
        public ICommand StartFvcCommand => _startFvcCommand ?? (_startFvcCommand = new DelegateCommand(StartFvc));

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(Close));

        public void StartFvc()
        {
            var appPath = GetPathToFvc();
            // With no registered path, the method returns without closing the popup or sending
            // analytics.
            if (string.IsNullOrEmpty(appPath))
                return;
            var appDirectory = Path.GetDirectoryName(appPath);
            var process = new Process
            {
                StartInfo =
                {
                    FileName = appPath,
                    WorkingDirectory = appDirectory,
                    Arguments = "--GiftFeature --WithGift"
                }
            };
            // Only the StartInfo is used; the static Process.Start launches a separate process
            // from it, working in the executable's own directory.
            var startInfo = process.StartInfo;
            Process.Start(startInfo);
            // Closing and analytics happen only after a successful launch, because an exception
            // from Process.Start skips both.
            GiftViewClosed?.Invoke(this, EventArgs.Empty);
            _analyticsCollector.Send(new EventHit("Sales Pipeline", "run_fvc_with_gift"));
        }

        private void Close()
        {
            GiftViewClosed?.Invoke(this, EventArgs.Empty);
            _analyticsCollector.Send(new EventHit("Sales Pipeline", "close_gift_popup_by_cross"));
        }

        private string GetPathToFvc()
        {
            var result = string.Empty;
            using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            {
                if (localKey != null)
                    result = localKey.GetValue("DravotoVideoConverter", string.Empty).ToString();
            }
            return result;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
