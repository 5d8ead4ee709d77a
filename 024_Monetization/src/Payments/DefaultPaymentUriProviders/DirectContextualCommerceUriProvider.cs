using System;
using Common.Tools;

namespace Monetization.Payments.DefaultPaymentUriProviders
{
    /// <summary>
    /// The contextual commerce checkout; every environment other than Production uses the test store.
    /// </summary>
    public class DirectContextualCommerceUriProvider : IUriProvider
    {
        private const string ProductionUriString = "https://checkout.vendor.example/popup-store";
        private const string TestUriString = "https://checkout.vendor.example/test/popup-store";

        private readonly IEnvironmentProvider _environmentProvider;

        public DirectContextualCommerceUriProvider(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        public Uri ProvideUri(PaymentQueryParametersModel parameters)
        {
            var baseUri = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Production ? ProductionUriString : TestUriString;
            return new DefaultUriProvider(new Uri(baseUri)).ProvideUri(parameters);
        }
    }
}
