using System;
using System.Collections.Generic;
using System.Linq;
using Common.Tools;
using Monetization.Packs;
using Monetization.Packs.Mega;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;
using SplitTesting;
using Toggling.Experiments;
using VideoConverter.Tests.Toggling;
using Xunit;

namespace VideoConverter.Tests.Monetization
{
    [Collection("Serial")]
    public class SellingTests
    {
        internal class Prices : ISubscriptionPricesProvider, ICrossedOutSubscriptionPricesProvider, IDiscountPriceProvider
        {
            public decimal GetShortPeriodPrice() => 9.95m;
            public decimal GetLongPeriodPrice() => 29.95m;
            public decimal GetUnlimitedPeriodPrice() => 59m;
            public decimal GetInitialShortPeriodPrice() => 0.95m;
            public decimal GetInitialLongPeriodPrice() => 19.95m;
            public int GetShortPeriodLength() => 1;
            public int GetLongPeriodLength() => 1;
            public string GetShortPeriodUnit() => "W";
            public string GetLongPeriodUnit() => "M";
            public decimal GetOneYearPrice() => 39m;
            public decimal GetCrossedOutShortPeriodPrice() => 19m;
            public decimal GetCrossedOutLongPeriodPrice() => 49m;
            public decimal GetCrossedOutUnlimitedPeriodPrice() => 99m;
            public decimal GetDiscountPrice() => 29m;
            public int GetDiscount() => 50;
        }

        internal class NoExperiments : IRemoteExperimentsProvider<IExperimentVariantsData>
        {
            public IEnumerable<IExperimentDistributionData<IExperimentVariantsData>> GetDistributions(string[] experimentNames) =>
                new IExperimentDistributionData<IExperimentVariantsData>[0];
        }

        private class CartData : IShoppingCartAdditionalDataProvider, IShoppingCartFinalStateDataProvider
        {
            public object Provide(IPaymentInfo paymentInfo) => new { offerName = paymentInfo.Offer.Type.ToString() };
        }

        [Fact]
        public void OfferCurrency_IsEuroForAListedCountryAndDollarsElsewhere()
        {
            Assert.Equal(Currency.EUR, new OfferCurrencyProvider("de").GetCurrency());
            Assert.Equal(Currency.USD, new OfferCurrencyProvider("US").GetCurrency());
        }

        [Fact]
        public void EachLinkGenerator_BuildsThePaymentLinkThePaymentSystemOpens()
        {
            var checkout = new DefaultUriProvider(new Uri("https://checkout.vendor.example/store"));
            var generators = new Dictionary<ILinkGenerator, (Products Product, string Expected)>
            {
                { new PayPalLinkGenerator(new ProductionEnvironment(), null, null, "en", new Prices()),
                    (Products.DravotoMegaPack1WeekTrial, "dravoto-mega-pack-1-week-sub-promotion") },
                { new PaddleLinkGenerator("DE", null, new ProductionEnvironment(), null, null, new Prices()),
                    (Products.FacMegaPackMonthly, "pay.paddle.com/checkout/599767") },
                { new ShoppingCartLinkGenerator("DE", null, checkout, new CartData()), (Products.MegaPackEverywhere, "data=") },
                { new InAppLinkGenerator("DE", null, checkout, new CartData()), (Products.EmbeddedService, "discount=19.00") },
                { new FvcFastSpringLinkGenerator("DE", null, checkout), (Products.FvcAudioConverterUnlimitedPackDiscounted, "discount=19.00") },
                { new FvdFastSpringContextualCommerceLinkGenerator("DE", null, new ProductionEnvironment()),
                    (Products.FvdPremiumPackUnlimited, "dravotovideodownloaderpremiumpackunlimited") },
                { new FacFastSpringLinkGenerator(), (Products.FacInfinitePackMonthly, "dravotoaudioconverterinfinitepackunlimited") },
            };

            foreach (var generator in generators)
            {
                var opener = new RecordingUrlOpener();
                var session = Guid.NewGuid();
                var offer = new SubscriptionOffer(0.95m, generator.Value.Product, PackType.MegaPackEverywhere, OfferType.Weekly, Currency.EUR);

                new PayPalSystem(new SyncExecutor(), opener, generator.Key, null).Pay(new PaymentInfo(session, offer));

                var link = opener.Opened.Single().AbsoluteUri;
                Assert.Contains(generator.Value.Expected, link);
                Assert.Contains(session.ToString(), link);
            }

            var unmapped = new PaymentInfo(Guid.NewGuid(), new Offer(1m, Products.Undefined, PackType.Mega, OfferType.LifeTime, Currency.USD));
            Assert.Throws<InvalidOperationException>(() => new PayPalLinkGenerator(new ProductionEnvironment(), null, null, "en").GenerateLinkFor(unmapped));
        }

        [Fact]
        public void MegaPackWizard_GoesFromOfferThroughDiscountAndPaymentToWaitingForKeyAndBackOnRefusal()
        {
            SplitTests.Clear();
            var splitTests = new SplitTestingService(new TogglingTests.MemoryStorage(), new NoExperiments(), new TogglingTests.FixedRandom());
            splitTests.Initialize();
            SplitTests.InitWith(splitTests);
            try
            {
                var machine = new MegaPackEverywhereStateMachine(new SyncExecutor());
                var opened = new List<IOffer>();
                machine.UrlFastspringOpening += (e, fromDiscount) => opened.Add(e.Offer);
                var offer = new Offer(9.95m, Products.MegaPackEverywhere, PackType.MegaPackEverywhere, OfferType.DiscountSubscription, Currency.USD);

                machine.Fire(MegaPackEverywhereStateMachineTrigger.OfferShow);
                Assert.Equal(MegaPackEverywhereSellingState.Offer, machine.CurrentState);
                machine.Fire(MegaPackEverywhereStateMachineTrigger.CloseClicked);
                Assert.Equal(MegaPackEverywhereSellingState.DiscountOffer, machine.CurrentState);
                machine.Fire(MegaPackEverywhereStateMachineTrigger.OfferFastSpringButtonClicked, offer);
                Assert.Equal(new[] { offer }, opened);
                machine.Fire(MegaPackEverywhereStateMachineTrigger.UrlOpened);
                machine.Fire(MegaPackEverywhereStateMachineTrigger.KeyAutoActivationShow);
                Assert.Equal(MegaPackEverywhereSellingState.WaitingForKeyFromDiscount, machine.CurrentState);
                machine.Fire(MegaPackEverywhereStateMachineTrigger.KeyRetrievalFailed);
                Assert.Equal(MegaPackEverywhereSellingState.EnterKeyFromDiscount, machine.CurrentState);
                Assert.False(machine.HasKeyBeenActivatedAutomatically());
            }
            finally
            {
                SplitTests.Clear();
            }
        }
    }
}
