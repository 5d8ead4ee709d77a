using AlvaLin;
using Analytics;
using Common;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models.Tracks;
using GAnalytics.Common;
using Monetization.Wizards;
using VideoConverter.Views.TrackClientWatermark;

namespace VideoConverter.ViewModels.TrackViewModels
{
    /// <summary>
    /// Row of a track that is downloaded from a web page (a single address; playlists have their own row); the page's parser tells what
    /// the address holds.
    /// </summary>
    public class UrlTrackViewModel : TrackViewModel
    {
        public UrlTrackViewModel(URLTrackBase track, string title, string defaultImageUrl, bool join, IAnalyticsCollectorProvider collectorProvider,
            IEnvironmentProvider environmentProvider, ApplicationSettings applicationSettings, ITrackClientWatermarkUiService trackClientWatermarkUiService,
            WatermarkEditorViewModel watermarkEditorViewModel, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator)
            : base(track, join, collectorProvider, environmentProvider, trackClientWatermarkUiService, watermarkEditorViewModel, applicationSettings, analytics,
                sellingWizardsManager, megaPackLicenseValidator)
        {
            Parser = track.Parser;
            Title = title;
        }

        public MediaSiteParser Parser { get; }

        /// <summary>
        /// No editor for a web address is in the program: the edit button does nothing for it.
        /// </summary>
        protected override void Edit()
        {
        }
    }
}
