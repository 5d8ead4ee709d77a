/*
 * Attempts to reactivate a license key for this machine and tells the user how it went.
 * TryReactivateKey uses the hash calculator's result as the machine id and sends it with the key
 * through the reactivation API. It then logs an analytics event and shows a dialog, but only on
 * success or on a refusal that carries a waiting period. HandleKeyValidationResult only records
 * that the reactivate option was offered.
 */
using System;
using System.Globalization;
using Analytics;
using Analytics.Events.FVC;
using Common.DravotoDialogs;
using Common.Tools;
using Common.Tools.HashCalculators;
using Monetization.Model;

namespace Monetization.Services.ReactivateKey
{
    public class ReactivateKeyService : IReactivateKeyService
    {
        private readonly IDravotoDialogShower _dravotoDialogShower;
        private readonly IReactivateKeyApi _reactivateKeyApi;
        private readonly IHashCalculator _hashCalculator;
        private readonly IReactivateKeyTextProvider _reactivateKeyTextProvider;
        private readonly IAnalytics _analytics;

        public ReactivateKeyService(IDravotoDialogShower dravotoDialogShower, IReactivateKeyApi reactivateKeyApi,
            IHashCalculator hashCalculator, IReactivateKeyTextProvider reactivateKeyTextProvider, IAnalytics analytics)
        {
            _dravotoDialogShower = dravotoDialogShower;
            _reactivateKeyApi = reactivateKeyApi;
            _hashCalculator = hashCalculator;
            _reactivateKeyTextProvider = reactivateKeyTextProvider;
            _analytics = analytics;
        }

        public void HandleKeyValidationResult(KeyValidationResult keyValidationResult)
        {
            // The show event is logged only when the validation result allows reactivation, and
            // nothing else happens here.
            if (keyValidationResult.CanReactivate)
            {
                _analytics.HandleEvent(new ReactivateKeyShowEvent());
            }
        }

        public bool TryReactivateKey(string key)
        {
            // The hash's string form is the machine id, and ReactivateKeyApi lower-cases it before
            // sending.
            var guid = _hashCalculator.GetHash().ToString();
            var reactivateResponse = _reactivateKeyApi.ReactivateKeyForMachine(key, guid);

            if (reactivateResponse.IsSuccess)
            {
                _analytics.HandleEvent(new ReactivateKeySuccessEvent());
                _dravotoDialogShower.Show(_reactivateKeyTextProvider.ReactivationSuccessTitleText,
                    _reactivateKeyTextProvider.ReactivationSuccessText,
                    DravotoDialogIcon.Information);

                return true;
            }
            
            // Reaches the dialog only when the server gave no message and a positive wait. For
            // example, DaysBeforeNextActivation 5 gives today plus five days, formatted as a short
            // date in the current UI culture and placed in placeholder 0 of the failed text. The
            // API's fallback value of -1, or any Message, skips this branch.
            if (string.IsNullOrEmpty(reactivateResponse.Message) && reactivateResponse.DaysBeforeNextActivation > 0)
            {
                _analytics.HandleEvent(new ReactivateKeyFailedEvent());
                var nextActivationDate = DateTime.Today.AddDays(reactivateResponse.DaysBeforeNextActivation);

                var text = string.Format(_reactivateKeyTextProvider.ReactivationFailedText,
                    nextActivationDate.Date.ToString("d", CultureInfo.CurrentUICulture));

                _dravotoDialogShower.Show(_reactivateKeyTextProvider.ReactivationFailedTitleText, text,
                    DravotoDialogIcon.Attention);

                return false;
            }

            // Any other failure returns false with no dialog and no analytics event.
            return false;
        }
    }
}
