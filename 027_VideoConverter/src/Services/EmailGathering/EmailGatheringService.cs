using System;
using System.Net.Http;
using Common.Tools;
using Common.Tools.Web;
using Newtonsoft.Json;

namespace VideoConverter.Services.EmailGathering
{
    public class FacebookUserInfoRequest
    {
        public string Status { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
    }

    public class EmailGatheringService : IEmailGatheringService
    {
        #region Fields

        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IHttpClient _client;

        #endregion

        #region Ctor

        public EmailGatheringService(IEnvironmentProvider environmentProvider, IHttpClient client)
        {
            _environmentProvider = environmentProvider;
            _client = client;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fire-and-forget: the post task is not awaited, so network failures never reach the
        /// caller.
        /// </summary>
        public void SendEmail(string email, string userId, bool allowToSendInfo, string country, string source)
        {
            // The Staging environment posts to staging over plain HTTP; every other environment uses
            // the production HTTPS endpoint.
            var url = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Staging
                ? @"http://staging-contacts.example/api/v1.0/Contacts"
                : @"https://contacts.example/api/v1.0/Contacts";

            var data = new StringContent(JsonConvert.SerializeObject(new
            {
                email,
                userIdentifier = userId,
                allowToSendInfo,
                country,
                source
            }));
            // Replaces the default text/plain content type so the body is read as JSON.
            data.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            _client.PostAsync(new Uri(url), data);
        }

        #endregion
    }
}
