using System;
using ConverterCommon.Models.ConversionEstimation;
using Xunit;

namespace VideoConverter.Tests.ConverterCommon
{
    public class ConversionTimeEstimatorTests
    {
        [Fact]
        public void RemainingTimeFollowsTheProgressMadeSoFar()
        {
            var estimator = new ConversionTimeEstimator();
            estimator.StartEstimation();
            var start = DateTime.Now - TimeSpan.FromMinutes(1);

            Assert.InRange(estimator.GetEstimation(start, 25).TotalSeconds, 179, 182);
            Assert.Equal(TimeSpan.Zero, estimator.GetEstimation(start, 0));
            Assert.Equal(TimeSpan.Zero, estimator.GetEstimation(DateTime.Now + TimeSpan.FromMinutes(1), 50));
        }
    }
}
