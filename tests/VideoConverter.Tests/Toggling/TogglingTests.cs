using System.Collections.Generic;
using Toggling;
using Toggling.Experiments;
using Xunit;

namespace VideoConverter.Tests.Toggling
{
    public class TogglingTests
    {
        internal class FixedRandom : IRandom
        {
            readonly Queue<int> _values;
            public FixedRandom(params int[] values) { _values = new Queue<int>(values); }
            public int Next(int maxValue) => _values.Dequeue() % maxValue;
        }

        internal class MemoryStorage : Dictionary<string, string>, IVariantStorage
        {
            public bool ValueExists(string key) => ContainsKey(key);
            public string Load(string key) => this[key];
            public void Save(string key, string value) => this[key] = value;
        }

        enum Logo { None, Corner, Center }

        class LogoExperiment : VersionExperiment<Logo>
        {
            public LogoExperiment(ICroupier<Logo> croupier, IVariantStorage storage)
                : base("watermark", "3", new ExperimentVariants<Logo>(), croupier, storage, new VariantConverter<Logo>()) { }
        }

        [Fact]
        public void FeatureIsOnOnlyWithItsOwnArgument()
        {
            Assert.True(new FeedbackFeature().IsEnabledFor(new[] { "MiroVia.exe", "--FeedbackFeature" }));
            Assert.False(new FeedbackFeature().IsEnabledFor(new[] { "MiroVia.exe", "--GiftFeature", "--WithGift" }));
            Assert.False(IncompleteFeatures.IsEnabled<CrashFeature>());
        }

        [Fact]
        public void CroupierPicksByWeight()
        {
            var weights = new Dictionary<string, int> { { "a", 1 }, { "b", 3 }, { "c", 0 } };
            var croupier = new EngagedCroupier<string>(weights, new FixedRandom(0, 1, 3));
            var variants = new List<string> { "a", "b", "c", "unweighted" };

            Assert.Equal("a", croupier.RollTheDice(variants));
            Assert.Equal("b", croupier.RollTheDice(variants));
            Assert.Equal("b", croupier.RollTheDice(variants));
            Assert.Null(croupier.RollTheDice(new List<string> { "c", "unweighted" }));
        }

        [Fact]
        public void ExperimentKeepsSavedVariantAndSavesRolledOne()
        {
            var storage = new MemoryStorage { { "watermark", "Corner" } };
            var saved = new LogoExperiment(new EngagedCroupier<Logo>(new Dictionary<Logo, int> { { Logo.Center, 1 } }, new FixedRandom(0)), storage);
            Assert.Equal(Logo.Corner, saved.Variant);
            Assert.Equal(string.Empty, saved.Version);

            storage["watermark"] = "Removed";
            var rolled = new LogoExperiment(new EngagedCroupier<Logo>(new Dictionary<Logo, int> { { Logo.Center, 1 } }, new FixedRandom(0)), storage);
            Assert.Equal(Logo.Center, rolled.Variant);
            Assert.Equal("3", rolled.Version);
            Assert.Equal("Center", storage["watermark"]);
            Assert.Equal("3", storage["watermarkVersion"]);
        }
    }
}
