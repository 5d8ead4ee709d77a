/*
 * Produces pack payment checkers from settings fixed at construction. Each CreateInstance call
 * returns a new PackPaymentChecker. It pairs the shared license checker with a freshly built
 * MailChecker made from the pack name, environment, installation date, version and hash
 * calculator. Instances share only the injected services.
 */
using System;
using Common.Monetization;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Tools.LicenseValidation;

namespace VideoConverter.Monetization
{
    public class PaymentCheckerFactory : IPaymentCheckerFactory
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly string _packName;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly DateTime _installationDate;
        private readonly string _version;
        private readonly IHashCalculator _hashCalculator;

        public PaymentCheckerFactory(ILicenseChecker licenseChecker, string packName, IEnvironmentProvider environmentProvider, DateTime installationDate, string version, IHashCalculator hashCalculator)
        {
            _licenseChecker = licenseChecker;
            _packName = packName;
            _environmentProvider = environmentProvider;
            _installationDate = installationDate;
            _version = version;
            _hashCalculator = hashCalculator;
        }

        public IPackPaymentChecker CreateInstance()
        {
            return new PackPaymentChecker(_licenseChecker, new MailChecker(_packName, _environmentProvider, _installationDate, _version, _hashCalculator));
        }
    }
}
