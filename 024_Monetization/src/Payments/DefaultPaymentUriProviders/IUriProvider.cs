using System;

namespace Monetization.Payments.DefaultPaymentUriProviders
{
    public interface IUriProvider
    {
        Uri ProvideUri(PaymentQueryParametersModel parameters);
    }
}
