/*
 * Calls the reactivation endpoint for a key and a machine id, and turns the JSON reply into a
 * ReactivateResponse. The host depends on the environment. A null deserialization result or any
 * exception comes back as a failed response rather than an exception, with
 * DaysBeforeNextActivation set to -1.
 */
using System;
using Common.Interfaces;
using Common.Tools;
using Monetization.Model;
using Newtonsoft.Json;

namespace Monetization.Services.ReactivateKey
{
    public class ReactivateKeyApi : IReactivateKeyApi
    {
        private readonly IWebClient _client;
        private readonly IEnvironmentProvider _environmentProvider;

        /// <summary>
        /// Every environment other than Production, not only a staging one, goes to the staging
        /// host.
        /// </summary>
        private string ReactivationHostName => _environmentProvider.GetEnvironment() != ApplicationEnvironment.Production
            ? "https://staging-activation.licensing.example"
            : "https://activation.licensing.example";

        public ReactivateKeyApi(IWebClient client, IEnvironmentProvider environmentProvider)
        {
            _client = client;
            _environmentProvider = environmentProvider;
        }

        public ReactivateResponse ReactivateKeyForMachine(string key, string guid)
        {
            try
            {
                // The guid is lower-cased before it goes into the query string, and the key is
                // used as given.
                var uri =
                    new Uri(String.Format("{0}/Reactivation/reactivate.php?key={1}&guid={2}", ReactivationHostName, key,
                        guid.ToLower()));
                var html = _client.GetString(uri);
                var responseOrNull = JsonConvert.DeserializeObject<ReactivateResponse>(html);
                // DeserializeObject yields null, for example for an empty body, and that case
                // becomes a failed response with a fixed message.
                return responseOrNull ??
                       new ReactivateResponse
                       {
                           IsSuccess = false,
                           DaysBeforeNextActivation = -1,
                           Message = "Error in url responce!"
                       };
            }
            catch (Exception e)
            {
                // The exception text becomes Message. A non-empty Message makes
                // ReactivateKeyService.TryReactivateKey return false without showing a dialog.
                return new ReactivateResponse
                {
                    IsSuccess = false,
                    DaysBeforeNextActivation = -1,
                    Message = e.Message
                };
            }
        }
    }
}
