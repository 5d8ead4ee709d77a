using Common.Services;
using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Services.LicenseKeySetters
{
    /// <summary>
    /// Stores a key received for a pack in the options, saves them and has the pack's licence
    /// manager check it again.
    /// </summary>
    public abstract class LicenseKeySetter : ILicenseKeySetter
    {
        private readonly LicenseManagerBase _licenseManager;

        protected LicenseKeySetter(IOptions options, LicenseManagerBase licenseManager)
        {
            Options = options;
            _licenseManager = licenseManager;
        }

        protected IOptions Options { get; }

        public void SetLicenseKey(string key)
        {
            StoreKey(key);
            Options.WriteToRegistry();
            _licenseManager.UpdateLicense();
        }

        protected abstract void StoreKey(string key);
    }
}
