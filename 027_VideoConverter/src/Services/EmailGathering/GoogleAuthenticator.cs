using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;

namespace VideoConverter.Services.EmailGathering
{
    /// <summary>
    /// Google sign-in in the browser; the address is read from the signed-in user's id token.
    /// </summary>
    public class GoogleAuthenticator
    {
        private const string ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";
        private const string ClientSecret = "YOUR_CLIENT_SECRET";

        private UserCredential _credential;

        /// <summary>
        /// Any failure, including a closed browser, becomes false.
        /// </summary>
        public async Task<bool> Login()
        {
            try
            {
                _credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                    new ClientSecrets { ClientId = ClientId, ClientSecret = ClientSecret },
                    new[] { "openid", "email" }, "user", CancellationToken.None, new NullDataStore());
                return _credential?.Token?.IdToken != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<string> GetUserEmail()
        {
            var payload = await GoogleJsonWebSignature.ValidateAsync(_credential.Token.IdToken);
            return payload.Email;
        }
    }
}
