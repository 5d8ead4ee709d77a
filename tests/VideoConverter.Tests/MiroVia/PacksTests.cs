using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using Analytics;
using Analytics.Events.FVC;
using Common.Experiments.Tools;
using Common.Services;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Monetization.Payments;
using VideoConverter.Monetization.PaymentExperiment;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tools;
using VideoConverter.ViewModels.SuperSaleActivationViewModels;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class PacksTests
    {
        [Fact]
        public void PriceLoaderReportsTheServersPriceAndAnErrorWhenTheServerFails()
        {
            using (var server = new LocalHttpServer(r => r.Url.Contains("gold") ? (200, "29") : (500, "down")))
            {
                Assert.Equal(29, LoadPrice(new Uri(server.Address + "gold")));
                Assert.Null(LoadPrice(new Uri(server.Address + "subtitles")));
            }
        }

        [Fact]
        public void CardPaymentFallsBackToTheStoreLinkWhenTheLinkServerFails()
        {
            using (var server = new LocalHttpServer(r => (500, "down")))
            {
                var analytics = new RecordingAnalytics();
                var parameters = new PaymentParametersBuilder();
                var httpClient = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(server.Address), AllowAutoRedirect = false });
                var factory = new RemotePaymentFactory("PAYPAL_ID", "goldpack", 19.99, Guid.NewGuid(), "en", "DE",
                    new RemotePaymentExperimentProvider(new StagingEnvironment(), httpClient), null, new StagingEnvironment(),
                    new EuroProvider(), parameters, analytics, httpClient);

                var link = factory.GetCardWebPayment().GenerateLink();

                Assert.Contains("staging-direct.vendor.example/payment?productName=goldpack", server.Requests[0].Url);
                Assert.StartsWith("https://sites.fastspring.com/obsania/product/goldpack?", link);
                Assert.Contains("price=1999", link);
                Assert.Contains("currency=EUR", link);
                Assert.IsType<DefaultCardPaymentLinkGeneratedEvent>(Assert.Single(analytics.Events));
                Assert.Equal("Default_link", parameters.GetExperimentsParameters()["goldpack"]);
            }
        }

        [Fact]
        public void PackKeyRefusedByTheLicenceServerIsNotStored()
        {
            using (var server = new LicenseServer.LicenseServer())
            {
                var keySetter = new RecordingKeySetter();
                var checker = new LicenceServerPaymentChecker(new LicenseChecker("SuperSalePack", new Common.Tools.WebClient(), new SoftwareHashCalculator(), server.Address));
                var viewModel = new PaymentActivationViewModelSuperSalePack(19, null, 2, null, null, checker, null, keySetter);
                var completed = false;
                viewModel.ActivationCompleted += (s, e) => completed = true;

                viewModel.Key = "AAAA-BBBB-CCCC-DDDD";
                viewModel.AcceptLicence();

                Assert.False(viewModel.IsKeyValid);
                Assert.Null(keySetter.Key);
                Assert.True(completed);
            }
        }

        private static int? LoadPrice(Uri uri)
        {
            int? price = null;
            var done = new ManualResetEventSlim();
            var loader = new PackPriceLoader(uri, 10);
            loader.PriceLoaded += (s, e) => { price = e.Price; done.Set(); };
            loader.ErrorOccured += (s, e) => done.Set();
            loader.LoadPriceAsync();
            Assert.True(done.Wait(10000));
            return price;
        }

        private class LicenceServerPaymentChecker : IPackPaymentChecker
        {
            private readonly ILicenseChecker _licenseChecker;

            public LicenceServerPaymentChecker(ILicenseChecker licenseChecker) => _licenseChecker = licenseChecker;

            public KeyValidationResult CheckKey(string key) => _licenseChecker.CheckKey(key, true);
        }

        private class RecordingKeySetter : ILicenseKeySetter
        {
            public string Key { get; private set; }

            public void SetLicenseKey(string key) => Key = key;
        }

        private class StagingEnvironment : IEnvironmentProvider
        {
            public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Staging;
        }

        private class EuroProvider : IOfferCurrencyProvider
        {
            public Currency GetCurrency() => Currency.EUR;
        }

        private class RecordingAnalytics : IAnalytics
        {
            public List<IEvent> Events { get; } = new List<IEvent>();

            public void HandleEvent(IEvent @event) => Events.Add(@event);

            public long GetElapsedMillis() => 0;
        }
    }
}
