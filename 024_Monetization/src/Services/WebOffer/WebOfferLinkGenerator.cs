/*
 * Turns the web offer data into a link. The data is serialized to JSON, its UTF-8 bytes are
 * Base64-encoded, and the uri provider embeds that string in the offer address, whose absolute
 * form is returned.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace Monetization.Services.WebOffer
{
    public class WebOfferLinkGenerator : IWebOfferLinkGenerator
    {
        private readonly IWebOfferUriProvider _webOfferUriProvider;
        private readonly IWebOfferDataProvider _webOfferDataProvider;

        public WebOfferLinkGenerator(IWebOfferUriProvider webOfferUriProvider, IWebOfferDataProvider webOfferDataProvider)
        {
            this._webOfferUriProvider = webOfferUriProvider;
            this._webOfferDataProvider = webOfferDataProvider;
        }

        public string GenerateLink()
        {
            var webOfferData = this._webOfferDataProvider.Provide();
            var encodedPaymentId = ConvertToBase64Json(webOfferData);
            var webOfferUri = this._webOfferUriProvider.ProvideUri(encodedPaymentId);

            return webOfferUri.AbsoluteUri;
        }

        /// <summary>
        /// Plain Base64 may contain '+', '/' and '=', which the uri provider percent-encodes when
        /// it builds the query.
        /// </summary>
        private static string ConvertToBase64Json(object data)
        {
            var jsonData = JsonConvert.SerializeObject(data);
            var bytes = Encoding.UTF8.GetBytes(jsonData);
            return Convert.ToBase64String(bytes);
        }
    }
}
