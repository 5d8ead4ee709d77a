using Common.Services;
using Common.Tools;
using Common.Tools.License;
using Monetization.Packs;
using Monetization.Services;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;

namespace Monetization.Wizards
{
    public class AlreadyHaveKeyWizardFactory : IAlreadyHaveKeyWizardFactory
    {
        private readonly IPack _pack;
        private readonly ILicenseChecker _licenseChecker;
        private readonly INavigator _navigator;
        private readonly IAlreadyHaveKeyTextProvider _textProvider;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;

        public AlreadyHaveKeyWizardFactory(IPack pack, ILicenseChecker licenseChecker, INavigator navigator,
            IAlreadyHaveKeyTextProvider textProvider, IReactivateKeyService reactivateKeyService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender)
        {
            _pack = pack;
            _licenseChecker = licenseChecker;
            _navigator = navigator;
            _textProvider = textProvider;
            _reactivateKeyService = reactivateKeyService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
        }

        public IAlreadyHaveKeyWizard CreateInstance()
        {
            return new AlreadyHaveKeyWizard(_pack, _licenseChecker, new AlreadyHaveKeyUiService(_navigator), _textProvider,
                _reactivateKeyService, _keyActivationStatisticsSender);
        }
    }
}
