/*
 * Signs in to Google with the single YouTube upload scope, using the browser launcher passed to
 * the constructor.
 */
using Google.Apis.YouTube.v3;
using System;

namespace NewApiYouTubeUpload
{
    public class YouTubeAuthorizationProvider : GoogleAuthorizationProviderBase
    {
        private readonly string[] _scopes = new[] { YouTubeService.Scope.YoutubeUpload };

        public override string[] Scopes
        {
            get { return _scopes; }
        }

        public YouTubeAuthorizationProvider(Action<string> launchBrowserMethod) : base(launchBrowserMethod)
        {
        }
    }
}
