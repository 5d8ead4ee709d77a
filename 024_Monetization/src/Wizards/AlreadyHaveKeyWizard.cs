using Common.Tools;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Services;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;

namespace Monetization.Wizards
{
    /// <summary>
    /// Key entry for a pack bought earlier: each typed key is checked, an accepted one activates the pack.
    /// </summary>
    public class AlreadyHaveKeyWizard : IAlreadyHaveKeyWizard, IAlreadyHaveKeyWizardSpy
    {
        private readonly IPack _pack;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IAlreadyHaveKeyUiService _alreadyHaveKeyUiService;
        private readonly IAlreadyHaveKeyTextProvider _textProvider;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private KeyValidationResult _keyValidationResult;

        public AlreadyHaveKeyWizard(IPack pack, ILicenseChecker licenseChecker, IAlreadyHaveKeyUiService alreadyHaveKeyUiService,
            IAlreadyHaveKeyTextProvider textProvider, IReactivateKeyService reactivateKeyService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender)
        {
            _pack = pack;
            _licenseChecker = licenseChecker;
            _alreadyHaveKeyUiService = alreadyHaveKeyUiService;
            _textProvider = textProvider;
            _reactivateKeyService = reactivateKeyService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
        }

        public IAlreadyHaveKeyUiServiceSpy AlreadyHaveKeyUiService => (IAlreadyHaveKeyUiServiceSpy)_alreadyHaveKeyUiService;

        public void Start()
        {
            _alreadyHaveKeyUiService.InitializeViewModel(_textProvider, this);
            _alreadyHaveKeyUiService.ShowEnterKey();
        }

        public void HandleKeyChanged(string key)
        {
            _keyValidationResult = _licenseChecker.CheckKey(key, true);
            _reactivateKeyService.HandleKeyValidationResult(_keyValidationResult);
            _alreadyHaveKeyUiService.ApplyKeyValidationResult(_keyValidationResult);
        }

        /// <summary>
        /// Only a key the last check accepted activates the pack.
        /// </summary>
        public void HandleEnteredKeyAccept(string key)
        {
            if (_keyValidationResult == null || _keyValidationResult.Key != key || !_keyValidationResult.CanAcceptKey)
                return;

            _pack.Activate(key);
            _keyActivationStatisticsSender?.SendKeyActivation(key);
            _alreadyHaveKeyUiService.CloseEnterKey();
        }

        public void HandleCancel()
        {
            _alreadyHaveKeyUiService.CloseEnterKey();
        }

        public void HandleReactivateKey(string key)
        {
            if (_reactivateKeyService.TryReactivateKey(key))
            {
                _pack.Activate(key);
                _keyActivationStatisticsSender?.SendKeyActivation(key);
                _alreadyHaveKeyUiService.CloseEnterKey();
            }
        }
    }
}
