/*
 * Manages the super speed pack licence, which also counts as active when the remove-branding or
 * gold pack is activated. The first validity check runs UpdateLicense, and updates store the
 * combined result in SuperSpeedPackActivated.
 */
using System;
using ConverterCommon.Models;
using Common.Tools.License;

namespace VideoConverter.Tools.LicenseManagers
{
    public class SuperSpeedPackLicenseManager : LicenseManagerBase
    {
        public SuperSpeedPackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
                UpdateLicense();

            // Returns true even with an invalid key if either of the other two packs is active.
            // For example, a missing key with GoldPackActivated set still passes.
            return IsLicenseKeyValid || _options.RemoveBrandingActivated || _options.GoldPackActivated;
        }

        public override void RemoveLicense()
        {
            try
            {
                // Replaces the key with a random uppercase hex GUID and writes the options. Any
                // failure is caught and ignored.
                _options.SuperSpeedPackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {
            }
        }

        protected override string GetLicenseKey()
        {
            return _options.SuperSpeedPackLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.SuperSpeedPackActivated = IsLicenseKeyValid || _options.RemoveBrandingActivated || _options.GoldPackActivated;
            OnLicenseUpdated();
        }
    }
}
