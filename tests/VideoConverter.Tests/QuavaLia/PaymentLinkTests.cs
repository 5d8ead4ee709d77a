using System;
using System.Collections.Generic;
using Common.Experiments.Tools;
using Common.Tools;
using Common.Tools.Monetization;
using Xunit;

namespace VideoConverter.Tests.QuavaLia
{
    public class PaymentLinkTests
    {
        private sealed class RecordingSender : IWebPaymentAnalyticsSender
        {
            public List<Guid> Keys { get; } = new List<Guid>();

            public void Send(Guid key) => Keys.Add(key);
        }

        private sealed class NamedExperiment : ExperimentInfo
        {
            protected override string ExperimentName => "A/B_Test_Link";

            protected override string ExperimentCase => "B";
        }

        [Fact]
        public void ACardPaymentLinkCarriesTheOfferAndTheAnalyticsKey()
        {
            var sender = new RecordingSender();
            var payment = FastSpringPaymentWithAnalytics.CreateTwoStepPayment("megapack", sender, 29.9, "order-1", "EUR");

            var link = new Uri(payment.GenerateLink());

            Assert.EndsWith("/product/megapack", link.AbsolutePath);
            Assert.Contains("price=29.90", link.Query);
            Assert.Contains("currency=EUR", link.Query);
            Assert.Contains("referrer_order=order-1", link.Query);
            Assert.Contains("session=" + payment.AnalyticSessionGuid, link.Query);
            Assert.Equal(new[] { payment.AnalyticSessionGuid }, sender.Keys);
        }

        [Fact]
        public void PaymentParametersAreHandedOutAsCopies()
        {
            var builder = new PaymentParametersBuilder();
            builder.SetAdditionalParameter("offer_type", "desktop");
            builder.AppendExperimentInfo(new NamedExperiment());

            var parameters = builder.GetAdditionalParameters();
            parameters.Add("extra", "1");

            Assert.Equal("desktop", builder.GetAdditionalParameters()["offer_type"]);
            Assert.False(builder.GetAdditionalParameters().ContainsKey("extra"));
            Assert.Equal("B", builder.GetExperimentsParameters()["A/B_Test_Link"]);

            builder.RemoveAdditionalParameter("offer_type");
            Assert.Empty(builder.GetAdditionalParameters());
        }
    }
}
