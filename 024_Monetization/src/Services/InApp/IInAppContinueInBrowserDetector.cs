/*
 * Receives loaded page addresses and raises ContinueInBrowser with a Uri.
 */
using System;

namespace Monetization.Services.InApp
{
    public interface IInAppContinueInBrowserDetector
    {
        void HandleLinkLoaded(Uri loadedPageUri);

        event Action<Uri> ContinueInBrowser;
    }
}
