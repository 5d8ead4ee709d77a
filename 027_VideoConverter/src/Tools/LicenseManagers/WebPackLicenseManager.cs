/*
 * Manages the web pack licence, whose key comes from the options object. EnsureLicenseIsValid runs
 * UpdateLicense once if the manager is not yet initialized. Each update copies the key's validity
 * into WebPackActivated and then raises the update notification.
 */
using System;
using ConverterCommon.Models;
using Common.Tools.License;

namespace VideoConverter.Tools.LicenseManagers
{
    public class WebPackLicenseManager : LicenseManagerBase
    {
        public WebPackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        public override void RemoveLicense()
        {
            try
            {
                // Removal writes a random 32-character uppercase hex key and saves the options.
                // Exceptions are ignored.
                _options.WebPackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {
            }
        }

        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
                UpdateLicense();

            return IsLicenseKeyValid;
        }

        protected override string GetLicenseKey()
        {
            return _options.WebPackLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.WebPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }
    }
}
