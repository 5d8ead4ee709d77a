using System;
using Common.Interfaces;
using Common.Tools.HashCalculators;
using Newtonsoft.Json;
using NLog;

namespace Common.Tools.License
{
    /// <summary>
    /// Asks the licence server about a key for one product; a key is valid only when the server
    /// says so.
    /// </summary>
    public class LicenseChecker : ILicenseChecker
    {
        private const string ProductionServer = "https://activation.licensing.example/";
        private const string StagingServer = "https://staging-activation.licensing.example/";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _productId;
        private readonly IWebClient _webClient;
        private readonly IHashCalculator _hashCalculator;
        private readonly Uri _server;

        public LicenseChecker(string productId, IWebClient webClient, IHashCalculator hashCalculator, IEnvironmentProvider environmentProvider)
            : this(productId, webClient, hashCalculator,
                new Uri(environmentProvider.GetEnvironment() == ApplicationEnvironment.Production ? ProductionServer : StagingServer))
        {
        }

        public LicenseChecker(string productId, IWebClient webClient, IHashCalculator hashCalculator, Uri server)
        {
            _productId = productId;
            _webClient = webClient;
            _hashCalculator = hashCalculator;
            _server = server;
        }

        public event EventHandler LicenseInvalid;

        public KeyValidationResult CheckKey(string key, bool silent = false)
        {
            var result = new KeyValidationResult { Key = key };
            if (string.IsNullOrWhiteSpace(key))
            {
                return result;
            }

            try
            {
                var uri = new Uri(_server, "api/v1/keys/check?product=" + Uri.EscapeDataString(_productId)
                    + "&key=" + Uri.EscapeDataString(key.Trim())
                    + "&hash=" + _hashCalculator.GetHash());
                JsonConvert.PopulateObject(_webClient.GetString(uri), result);
                result.Key = key;
            }
            catch (Exception ex)
            {
                // No answer leaves the key unconfirmed, but not refused.
                Logger.Warn(ex, "Licence server did not answer");
                return new KeyValidationResult { Key = key };
            }

            if (!result.IsKeyValid && !silent)
            {
                LicenseInvalid?.Invoke(this, EventArgs.Empty);
            }
            return result;
        }
    }
}
