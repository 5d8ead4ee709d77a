using Common.Tools.License;

namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Accepts a key only when the pack's licence checker confirms it; without a checker every key
    /// is refused.
    /// </summary>
    public class KeyValidator : IValidator
    {
        private readonly ILicenseChecker _licenseChecker;

        public KeyValidator(ILicenseChecker licenseChecker)
        {
            _licenseChecker = licenseChecker;
        }

        public bool Check(string key)
        {
            return _licenseChecker != null && !string.IsNullOrWhiteSpace(key) && _licenseChecker.CheckKey(key, true).IsKeyValid;
        }
    }
}
