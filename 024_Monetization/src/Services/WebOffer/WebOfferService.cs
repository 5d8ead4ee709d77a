/*
 * Shows the web offer by building its link and handing the opening of that address to the
 * executor.
 */
using System;
using Common.Tools;
using Common.Tools.Web;
using Monetization.Packs;

namespace Monetization.Services.WebOffer
{
    public class WebOfferService : IWebOfferService
    {
        private readonly IExecutor _executor;
        private readonly IUrlOpener _urlOpener;
        private readonly IWebOfferLinkGenerator _webOfferLinkGenerator;

        public WebOfferService(IExecutor executor, IUrlOpener urlOpener, IWebOfferLinkGenerator webOfferLinkGenerator)
        {
            _executor = executor;
            _urlOpener = urlOpener;
            _webOfferLinkGenerator = webOfferLinkGenerator;
        }

        public void ShowOffer()
        {
            // The link is built before the executor is involved, so failures while gathering the
            // data reach ShowOffer's caller directly. Parsing and opening the address happen
            // inside the executed action.
            var webOfferLink = _webOfferLinkGenerator.GenerateLink();

            _executor.Execute(() => _urlOpener.OpenUrl(new Uri(webOfferLink)));
        }
    }
}
