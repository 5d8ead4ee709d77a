/*
 * Validates a key once, in the constructor, through the license checker, and keeps the result. The
 * query methods only read that stored result and do not call the checker again.
 */
namespace Monetization.Packs
{
    using Common.Tools;
    using Common.Tools.License;

    public class License : ILicense
    {
        private readonly KeyValidationResult _keyValidationResult;

        public License(ILicenseChecker licenseChecker, string key)
        {
            _keyValidationResult = licenseChecker.CheckKey(key, true);
            Key = key;
        }

        public bool IsKeyValid()
        {
            return _keyValidationResult.IsKeyValid;
        }

        public bool IsKeyExpired()
        {
            return _keyValidationResult.IsKeyExpired;
        }

        public bool IsKeyBlacklisted()
        {
            return _keyValidationResult.IsKeyBlackListed;
        }

        public bool IsKeyActivatedOnAnotherPC()
        {
            return _keyValidationResult.IsKeyActivatedOnOtherPc;
        }

        public string Key { get; }

        /// <summary>
        /// Usable only when the key is valid and is neither blacklisted, activated on another PC
        /// nor expired; a valid but expired key, for example, yields false.
        /// </summary>
        public bool CanBeUsedOnThisPc
        {
            get
            {
                bool canBeUsed = IsKeyValid() && !IsKeyBlacklisted() && !IsKeyActivatedOnAnotherPC() && !IsKeyExpired();
                return canBeUsed;
            }
        }
    }
}
