using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace VideoConverter.Services.EmailGathering
{
    public class FacebookAuthenticator
    {
        private const string AppId = "YOUR_FACEBOOK_APP_ID";
        private const string RedirectUri = @"https://social-login.example/login/facebook.html";

        public string UserEmail { get; private set; }

        /// <summary>
        /// The listener URL travels in state, letting the redirect page know where to post the
        /// result. It is not URL-encoded.
        /// </summary>
        private string BuildAuthUrl(string listenerEndpointUrl)
        {
            var authUrl = @"https://www.facebook.com/v3.2/dialog/oauth?" +
                          $"response_type=token&client_id={AppId}&" +
                          $"redirect_uri={RedirectUri}&" +
                          $"state={listenerEndpointUrl}&" +
                          "scope=email";
            
            return authUrl;
        }

        /// <summary>
        /// Any exception, including a malformed post, becomes false rather than propagating.
        /// </summary>
        public async Task<bool> Login()
        {
            try
            {
                return await PerformLogin();
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<bool> PerformLogin()
        {
            using (var listener = new FacebookAuthenticationListener())
            {
                listener.Start();

                // Opens the default browser on the Facebook dialog; the result comes back through
                // the listener, not this process.
                System.Diagnostics.Process.Start(BuildAuthUrl(listener.EndpointUrl));

                var postData = await listener.WaitForPostAsync();

                // Body is expected to be JSON with Status, Description and Email.
                var userEmail = Newtonsoft.Json.JsonConvert.DeserializeObject<FacebookUserInfoRequest>(postData);

                if (userEmail.Status != "OK")
                    return false;

                UserEmail = userEmail.Email;

                return true;
            }
        }
    }
}
