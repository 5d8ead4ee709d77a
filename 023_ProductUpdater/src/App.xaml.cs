using System;
using System.Windows;
using Common.Tools;
using Common.Tools.Web;
using GAnalytics;
using GAnalytics.GAnalytics;
using ProductUpdater.Model.Experiments;
using ProductUpdater.Services;
using ProductUpdater.ViewModels;

namespace ProductUpdater
{
    /// <summary>
    /// Checks the installed applications for updates every hour and shows the gift popup when the
    /// converter's gift experiment says so.
    /// </summary>
    public partial class App : Application
    {
        private const string VideoConverterRegistryPath = @"Software\Dravoto\DravotoVideoConverter";
        private static readonly TimeSpan UpdateCheckInterval = TimeSpan.FromHours(1);
        private Scheduler _updateScheduler;

        private void OnStartup(object sender, StartupEventArgs e)
        {
            var environmentProvider = new EnvironmentProvider(new Regedit(VideoConverterRegistryPath));
            _updateScheduler = new Scheduler(UpdateCheckInterval, new UpdateCheck(environmentProvider, new HttpClientWrapper()).Run);

            if (new VideoConverterExperiments().GiftExperiment.Variant == GiftExperimentVariants.With_Gift)
            {
                var analyticsCollector = new GAnalyticsAsyncCollector(new GAnalyticsCollector("UA-00000000-0", Guid.NewGuid().ToString()), new WorkingQueue());
                new GiftView { DataContext = new GiftViewModel(analyticsCollector) }.Show();
            }
        }
    }
}
