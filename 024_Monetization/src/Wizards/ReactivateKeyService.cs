/*
 * Reactivates a license key on the current PC through a web service, guarded by dialogs.
 * TryReactivateKey first asks the server whether the key may be reactivated, then asks the user to
 * confirm, then sends the key with a hash of this machine and shows success or failure. The host
 * depends on whether the environment is Production. Any request or parsing error counts as a
 * refusal.
 */
using System;
using Common;
using Common.DravotoDialogs;
using Common.Interfaces;
using Common.Models;
using Common.Tools.HashCalculators;
using Newtonsoft.Json;

namespace Monetization.Wizards
{
    public interface IReactivateKeyService
    {
        void TryReactivateKey(string key);
    }

    public class ReactivateKeyService: IReactivateKeyService
    {
        private readonly IDravotoDialogShower _dravotoDialogShower;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IWebClient _client;
        private readonly IHashCalculator _hashCalculator;

        public ReactivateKeyService(IDravotoDialogShower dravotoDialogShower, IWebClient client, IEnvironmentProvider environmentProvider, IHashCalculator hashCalculator)
        {
            _dravotoDialogShower = dravotoDialogShower;
            _environmentProvider = environmentProvider;
            _client = client;
            _hashCalculator = hashCalculator;
        }

        public void TryReactivateKey(string key)
        {
            // False here also covers network and parse failures, yet the user is shown the 30-day
            // message in every such case.
            if (!CanReactivate(key))
            {
                _dravotoDialogShower.Show("Reactivation", "Reactivation is possible every 30 days",
                    DravotoDialogButton.OK,
                    DravotoDialogIcon.Error);
                return;
            }

            var result = _dravotoDialogShower.Show("Reactivation", "Reactivate key on the PC?",
                DravotoDialogButton.YesNo);
            if (result == DravotoDialogResult.Yes)
            {
                // This machine's hash is sent as the guid parameter and lowercased in Reactivate.
                var guid = _hashCalculator.GetHash().ToString();
                if (Reactivate(key, guid))
                {
                    _dravotoDialogShower.Show("Reactivation", "Success", DravotoDialogIcon.Tick);
                }
                else
                {
                    _dravotoDialogShower.Show("Reactivation", "Failed", DravotoDialogIcon.Error);    
                }
            }
        }

        /// <summary>
        /// Both endpoints' JSON bodies are read into this; only IsSuccess matters.
        /// </summary>
        class ReactivateResponse
        {
            public bool IsSuccess { get; set; }
        }

        private string HostActiation
        {
            get
            {
                // Every environment other than Production, not only staging, uses the staging
                // host.
                return _environmentProvider.GetEnvironment() != ApplicationEnvironment.Production
                    ? "https://staging-activation.example"
                    : "https://activation.example";
            }
        }

        private bool CanReactivate(string key)
        {
            try
            {
                // A null key is sent as an empty value; escaping keeps characters such as & or =
                // from breaking the query.
                var uri = new Uri(String.Format("{0}/Reactivation/can_reactivate.php?key={1}", 
                    HostActiation, Uri.EscapeDataString(key ?? String.Empty)));

                // A failed request, bad JSON or a null deserialized object all end in the catch
                // below and give false.
                return JsonConvert.DeserializeObject<ReactivateResponse>(_client.GetString(uri)).IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Reactivate(string key, string guid)
        {
            try
            {
                // Both values are escaped; guid is lowercased first, and a null key becomes empty.
                var uri = new Uri(String.Format("{0}/Reactivation/reactivate.php?key={1}&guid={2}",
                    HostActiation, Uri.EscapeDataString(key ?? String.Empty), Uri.EscapeDataString(guid.ToLower())));

                return JsonConvert.DeserializeObject<ReactivateResponse>(_client.GetString(uri)).IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
