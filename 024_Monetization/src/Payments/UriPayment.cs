using System;
using System.Globalization;
using System.Text;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;
using Newtonsoft.Json;

namespace Monetization.Payments
{
    /// <summary>
    /// A payment whose link is the checkout uri with the payment's parameters in its query.
    /// </summary>
    public abstract class UriPayment : WebPaymentWithAnalytics
    {
        protected readonly PaymentQueryParametersModel Parameters = new PaymentQueryParametersModel();
        private readonly IUriProvider _uriProvider;

        protected UriPayment(IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IUriProvider uriProvider, string productId,
            decimal price, string currency, string country, decimal discountAmount)
            : base(webPaymentAnalyticsSender)
        {
            _uriProvider = uriProvider;
            Parameters.ProductName = productId;
            Parameters.Price = price.ToString("0.00", CultureInfo.InvariantCulture);
            Parameters.Currency = currency;
            Parameters.Country = country;
            if (discountAmount != 0)
                Parameters.Discount = discountAmount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public override string GenerateLink()
        {
            WebPaymentAnalyticsSender?.Send(AnalyticSessionGuid);
            Parameters.SessionId = AnalyticSessionGuid.ToString();
            return _uriProvider.ProvideUri(Parameters).AbsoluteUri;
        }

        protected static string ToBase64Json(object data)
        {
            return data == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));
        }
    }
}
