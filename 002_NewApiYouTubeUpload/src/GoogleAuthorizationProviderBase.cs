/*
 * Runs the interactive Google OAuth sign-in for an installed app and caches the resulting user
 * credential for later API calls. Subclasses only supply the scopes, and the consent page is
 * opened through the launcher passed to the constructor. Authorize first pings the service host,
 * then always runs a fresh sign-in, turning broker failures into result codes. GetUserCredential
 * reuses the cached credential when one exists. ResetAuthorization revokes that credential and
 * clears the cache, so the next GetUserCredential signs in again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using NewApiYouTubeUpload.Exceptions;

namespace NewApiYouTubeUpload
{
    public abstract class GoogleAuthorizationProviderBase : IGoogleAuthorizationProvider, IGoogleAuthorizationResetter
    {
        /// <summary>
        /// Installed-app client secrets in JSON form, turned into a stream and parsed by
        /// GoogleClientSecrets.Load on every sign-in.
        /// </summary>
        private const string _clientSecrets = "{\"installed\":{\"client_id\":\"YOUR_CLIENT_ID.apps.googleusercontent.com\",\"auth_uri\":\"https://accounts.google.com/o/oauth2/auth\",\"token_uri\":\"https://accounts.google.com/o/oauth2/token\",\"auth_provider_x509_cert_url\":\"https://www.googleapis.com/oauth2/v1/certs\",\"client_secret\":\"YOUR_CLIENT_SECRET\",\"redirect_uris\":[\"urn:ietf:wg:oauth:2.0:oob\",\"http://localhost\"]}}";

        /// <summary>
        /// Set by RetrieveUserCredential and cleared by ResetAuthorization; while it is null,
        /// GetUserCredential starts an interactive sign-in.
        /// </summary>
        private UserCredential _userCredential;

        private readonly Action<string> _launchBrowserMethod;

        public abstract string[] Scopes { get; }

        protected GoogleAuthorizationProviderBase(Action<string> launchBrowserMethod)
        {
            if (launchBrowserMethod == null)
            {
                throw new ArgumentNullException("launchBrowserMethod");
            }
            _launchBrowserMethod = launchBrowserMethod;
        }

        /// <summary>
        /// Used by the uploader; it signs in at most once until the credential is reset.
        /// </summary>
        internal UserCredential GetUserCredential()
        {
            if (_userCredential != null)
                return _userCredential;

            return RetrieveUserCredential();
        }

        /// <summary>
        /// Returns AuthorizationProvider status...
        /// </summary>
        public GoogleAuthorizationResult Authorize()
        {
            // Only AggregateException is caught, because the broker task is awaited through
            // .Result, which wraps its failures; any other exception type propagates to the
            // caller.
            try
            {
                if (!CheckNetworkReachability())
                    return GoogleAuthorizationResult.ConnectionError;

                //Try to retrieve a user credential
                RetrieveUserCredential();
                return GoogleAuthorizationResult.Success;
            }
            catch (AggregateException ex)
            {
                // A token error or a closed browser counts as the user declining; any other inner
                // exception gives UnknownError.
                if (ex.InnerExceptions.Any(exception => exception is TokenResponseException || exception is BrowserClosedException))
                    return GoogleAuthorizationResult.DeclinedByUser;

                return GoogleAuthorizationResult.UnknownError;
            }
        }

        /// <summary>
        /// Does nothing when no credential is cached.
        /// </summary>
        public void ResetAuthorization()
        {
            if (_userCredential == null)
                return;
            try
            {
                _userCredential.RevokeTokenAsync(CancellationToken.None).Wait();
                _userCredential = null;
            }
            catch (AggregateException ex)
            {
                // A token error from the revoke call still clears the cache. Any other failure is
                // rethrown and the credential is kept.
                if (ex.InnerExceptions.Any(exception => exception is TokenResponseException))
                {
                    _userCredential = null;
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Sends a 32-byte ASCII payload with a 5 s timeout. Returns false on any non-success
        /// reply or PingException; other exceptions propagate.
        /// </summary>
        private static bool CheckNetworkReachability()
        {
            var pingSender = new Ping();
            var options = new PingOptions();
            options.DontFragment = true;
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            int timeout = 5000;
            try
            {
                PingReply reply = pingSender.Send("youtube.com", timeout, buffer, options);
                return (reply != null && reply.Status == IPStatus.Success);
            }
            catch (PingException)
            {
                return false;
            }
        }

        /// <summary>
        /// The writer is left undisposed, so the stream stays open; the caller owns it. Position is
        /// reset to 0 so the reader starts at the first byte. StreamWriter writes UTF-8 by default.
        /// </summary>
        public Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Always re-runs authorization, even if a credential is cached, and blocks on the task
        /// result.
        /// </summary>
        private UserCredential RetrieveUserCredential()
        {
            using (Stream stream = GenerateStreamFromString(_clientSecrets)) {
                // The consent page is opened through the launcher this provider was given.
                _userCredential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                    GoogleClientSecrets.Load(stream).Secrets,
                    Scopes,
                    "user",
                    CancellationToken.None,
                    null,
                    new LaunchBrowserCodeReceiver(_launchBrowserMethod)).Result;
            }
            return _userCredential;
        }
    }
}
