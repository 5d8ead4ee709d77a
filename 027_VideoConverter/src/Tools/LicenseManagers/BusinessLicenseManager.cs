/*
 * Manages a business license whose key comes from the options' BusinessLicenseKey and is checked
 * through the shared license checker. The base UpdateLicense runs only when validity is first
 * queried, and each update then copies validity into the options' GoldPackActivated flag before
 * notifying listeners.
 */
using System;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Tools.LicenseManagers
{
    public class BusinessLicenseManager : LicenseManagerBase
    {
        public BusinessLicenseManager(IOptions options, ILicenseChecker licenseChecker)
            : base(licenseChecker)
        {
            _options = options;
        }

        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
                UpdateLicense();

            return IsLicenseKeyValid;
        }

        public override void RemoveLicense()
        {
            try
            {
                // Removal writes a new random GUID, as 32 uppercase hex digits, over the stored
                // LicenseKey and saves it to the registry; any failure is swallowed.
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {
            }
        }

        protected override string GetLicenseKey()
        {
            return _options.BusinessLicenseKey;
        }

        protected override bool IsLicenseInvalid()
        {
            IsLicenseKeyValid = LicenseChecker.CheckKey(Key, true).IsKeyValid;
            
            if (!IsInitialized)
                IsInitialized = true;

            return false;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.GoldPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }

        private readonly IOptions _options;
    }
}
