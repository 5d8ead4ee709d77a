/*
 * Builds a ReactivateKeyService from new dialog, web client, hash and text collaborators. Only the
 * analytics and environment provider come from the caller, through chained With methods that each
 * return the same factory.
 */
using Analytics;
using Common;
using Common.DravotoDialogs;
using Common.Tools;
using Common.Tools.HashCalculators;

namespace Monetization.Services.ReactivateKey
{
    public class ReactivateKeyServiceFactory
    {
        private IAnalytics _analytics;
        private IEnvironmentProvider _environmentProvider;

        public ReactivateKeyServiceFactory WithAnalytics(IAnalytics analytics)
        {
            _analytics = analytics;
            return this;
        }

        public ReactivateKeyServiceFactory WithEnvironment(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
            return this;
        }

        /// <summary>
        /// Each call builds new instances. If WithAnalytics or WithEnvironment was not called, the
        /// field's null is passed on, and ReactivateKeyApi reads the environment provider on every
        /// request.
        /// </summary>
        public IReactivateKeyService Create()
        {
            return new ReactivateKeyService(new DravotoDialogShower(),
                new ReactivateKeyApi(new WebClient(), _environmentProvider), new SoftwareHashCalculator(),
                new ReactivateKeyTextProvider(), _analytics);
        }
    }
}
