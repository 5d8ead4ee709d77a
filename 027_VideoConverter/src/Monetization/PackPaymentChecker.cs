using Common.Tools;
using Common.Tools.License;

namespace VideoConverter.Monetization
{
    /// <summary>
    /// A pack's payment check: an e-mail address entered instead of a key is marked as such and not accepted; a key is
    /// checked by the licence server.
    /// </summary>
    public class PackPaymentChecker : IPackPaymentChecker
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly MailChecker _mailChecker;

        public PackPaymentChecker(ILicenseChecker licenseChecker, MailChecker mailChecker)
        {
            _licenseChecker = licenseChecker;
            _mailChecker = mailChecker;
        }

        public KeyValidationResult CheckKey(string key)
        {
            if (_mailChecker.IsMail(key))
            {
                return new KeyValidationResult { Key = key, IsMail = true };
            }

            return _licenseChecker.CheckKey(key, true);
        }
    }
}
