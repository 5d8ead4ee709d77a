using Common;
using Common.Models.Packs;
using Common.Tools;
using ConverterCommon.Models;
using GAnalytics.Common;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    public partial class SubtitlesPackPageViewModel
    {
        private readonly ILicenseManagers _licenseManagers;
        private readonly int _maxShowTimes;
        private readonly IAnalyticsCollectorProvider _collectorProvider;
        private readonly IOptions _options;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IWebPaymentAnalyticsSender _intermediateAnalyticsSender;
        private readonly ApplicationSettings _applicationSettings;
        private readonly bool _isBusiness;
        private readonly IPack _subtitlesPackFactory;
        private bool _hasBeenSent;
    }
}
