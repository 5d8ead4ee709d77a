using System;
using Google.Apis.Auth.OAuth2;

namespace NewApiYouTubeUpload
{
    /// <summary>
    /// Receives the sign-in code on the local redirect page, opening the consent page through the
    /// given launcher; a launcher that throws (BrowserClosedException) ends the sign-in.
    /// </summary>
    internal class LaunchBrowserCodeReceiver : LocalServerCodeReceiver
    {
        private readonly Action<string> _launchBrowserMethod;

        public LaunchBrowserCodeReceiver(Action<string> launchBrowserMethod)
        {
            _launchBrowserMethod = launchBrowserMethod;
        }

        protected override bool OpenBrowser(string url)
        {
            _launchBrowserMethod(url);
            return true;
        }
    }
}
