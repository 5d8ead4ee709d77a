using System.Collections.Generic;
using System.Linq;
using SplitTesting;
using SplitTesting.Tests;
using Toggling.Experiments;
using VideoConverter.Tests.Toggling;
using Xunit;

namespace VideoConverter.Tests.SplitTesting
{
    [Collection("Serial")]
    public class SplitTestingServiceTests
    {
        class Variant : IExperimentVariantsData
        {
            public string Name { get; set; }
            public int Weight { get; set; }
        }

        class Distribution : IExperimentDistributionData<IExperimentVariantsData>
        {
            public string Name { get; set; }
            public string ForcedVariantName { get; set; }
            public IEnumerable<IExperimentVariantsData> VariantModels { get; set; }
        }

        class Remote : IRemoteExperimentsProvider<IExperimentVariantsData>
        {
            public Distribution[] Distributions = new Distribution[0];
            public IEnumerable<IExperimentDistributionData<IExperimentVariantsData>> GetDistributions(string[] names) => Distributions.Where(d => names.Contains(d.Name));
        }

        static SplitTestingService Start(TogglingTests.MemoryStorage storage, Remote remote, List<string> events, params int[] rolls)
        {
            var service = new SplitTestingService(storage, remote, new TogglingTests.FixedRandom(rolls));
            service.SplitTestRolledFirstTime += t => events.Add("rolled " + t.Identifier);
            service.SplitTestFinished += t => events.Add("forced " + t.Identifier);
            service.AddSplitTest<WebOfferSplitTest>();
            service.Initialize();
            return service;
        }

        [Fact]
        public void ForcedGroupWinsOverSavedOneAndIsSaved()
        {
            var storage = new TogglingTests.MemoryStorage { { "webOffer", "Enabled" } };
            var remote = new Remote { Distributions = new[] { new Distribution { Name = "WebOffer", ForcedVariantName = "Disabled" } } };
            var events = new List<string>();

            var service = Start(storage, remote, events);

            Assert.Same(WebOfferSplitTest.Groups.Disabled, service.GetSplitTest<WebOfferSplitTest>().CurrentGroup);
            Assert.Equal(new[] { "forced WebOffer" }, events);
            Assert.Equal("Disabled", storage["webOffer"]);
        }

        [Fact]
        public void SavedGroupIsKeptWithoutRolling()
        {
            var storage = new TogglingTests.MemoryStorage { { "webOffer", "Enabled" } };
            var remote = new Remote { Distributions = new[] { new Distribution { Name = "WebOffer", ForcedVariantName = "Unknown" } } };
            var events = new List<string>();

            var service = Start(storage, remote, events);

            Assert.Same(WebOfferSplitTest.Groups.Enabled, service.GetSplitTest<WebOfferSplitTest>().CurrentGroup);
            Assert.Empty(events);
            Assert.True(service.WasRolled<WebOfferSplitTest>());
            Assert.False(service.WasRolled<MegaPackMainWindowSplitTest>());
        }

        [Fact]
        public void NewUserIsRolledByRemoteWeightsAndSaved()
        {
            var storage = new TogglingTests.MemoryStorage();
            var remote = new Remote
            {
                Distributions = new[]
                {
                    new Distribution { Name = "WebOffer", VariantModels = new[] { new Variant { Name = "Enabled", Weight = 0 }, new Variant { Name = "Disabled", Weight = 5 } } }
                }
            };
            var events = new List<string>();

            var service = Start(storage, remote, events, 4);

            Assert.Same(WebOfferSplitTest.Groups.Disabled, service.GetSplitTest<WebOfferSplitTest>().CurrentGroup);
            Assert.Equal(new[] { "rolled WebOffer" }, events);
            Assert.Equal("Disabled", storage["webOffer"]);
        }

        [Fact]
        public void StaleSavedGroupStopsInitialization()
        {
            var storage = new TogglingTests.MemoryStorage { { "webOffer", "Gone" } };
            var service = new SplitTestingService(storage, new Remote(), new TogglingTests.FixedRandom());
            service.AddSplitTest<WebOfferSplitTest>();

            Assert.ThrowsAny<System.Exception>(() => service.Initialize());
            Assert.Throws<System.InvalidOperationException>(() => service.WasAdded<WebOfferSplitTest>());
        }

        [Fact]
        public void ExpressionsReadTheServiceGivenToSplitTests()
        {
            var storage = new TogglingTests.MemoryStorage { { "fvcImprovedOffersWS608", "Enabled" } };
            var service = new SplitTestingService(storage, new Remote(), new TogglingTests.FixedRandom());
            service.AddSplitTest<FVCImprovedOffersWS608SplitTest>();
            service.Initialize();
            SplitTests.Clear();
            SplitTests.InitWith(service);
            try
            {
                Assert.True(ImprovedOffers.IsEnabled);
                Assert.False(SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled));
            }
            finally
            {
                SplitTests.Clear();
            }
        }
    }
}
