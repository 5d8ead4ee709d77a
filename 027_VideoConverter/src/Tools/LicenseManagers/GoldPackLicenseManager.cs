/*
 * Manages the Gold Pack license, reading its key from the options' LicenseKey and running the base
 * update once, on the first validity query. Each update copies the result into GoldPackActivated
 * before notifying listeners, so handlers already see the new flag.
 */
using System;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Tools.LicenseManagers
{
    public class GoldPackLicenseManager : LicenseManagerBase
    {
        public GoldPackLicenseManager(IOptions options, ILicenseChecker licenseChecker)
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
                // Replaces the key with a random uppercase GUID string and persists it; errors are
                // ignored.
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {
            }
        }

        protected override string GetLicenseKey()
        {
            return _options.LicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.GoldPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }

        private readonly IOptions _options;
    }
}
