/*
 * Raises ContinueInBrowser with a loaded page's URI when that page's host is one of the listed
 * PayPal domains.
 */
using System;
using System.Linq;

namespace Monetization.Services.InApp
{
    public class InAppContinueInBrowserDetector : IInAppContinueInBrowserDetector
    {
        private readonly string[] _paypalDomains = {"paypal.com", "www.paypal.com"};

        public event Action<Uri> ContinueInBrowser;

        public void HandleLinkLoaded(Uri loadedPageUri)
        {
            if (_paypalDomains.Contains(loadedPageUri.Host.ToLower()))
            {
                ContinueInBrowser?.Invoke(loadedPageUri);
            }
        }
    }
}
