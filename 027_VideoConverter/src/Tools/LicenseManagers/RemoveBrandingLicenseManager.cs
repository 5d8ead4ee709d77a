/*
 * Manages the remove-branding license keyed by the options' RemoveBrandingLicenseKey, running the
 * base update once, on the first validity query.
 */
using System;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Tools.LicenseManagers
{
    public class RemoveBrandingLicenseManager : LicenseManagerBase
    {
        public RemoveBrandingLicenseManager(IOptions options, ILicenseChecker licenseChecker)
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
                // Removal writes a random 32-digit uppercase hex GUID over this key only and saves
                // it to the registry, swallowing failures.
                _options.RemoveBrandingLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {
            }
        }

        protected override string GetLicenseKey()
        {
            return _options.RemoveBrandingLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            // Listeners are notified before RemoveBrandingActivated changes, so a handler reading
            // that flag still sees the previous value.
            OnLicenseUpdated();
            _options.RemoveBrandingActivated = IsLicenseKeyValid;
        }

        private readonly IOptions _options;
    }
}
