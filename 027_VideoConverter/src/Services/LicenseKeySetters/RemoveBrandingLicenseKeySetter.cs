using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Services.LicenseKeySetters
{
    public class RemoveBrandingLicenseKeySetter : LicenseKeySetter
    {
        public RemoveBrandingLicenseKeySetter(IOptions options, LicenseManagerBase licenseManager)
            : base(options, licenseManager)
        {
        }

        protected override void StoreKey(string key)
        {
            Options.RemoveBrandingLicenseKey = key;
        }
    }
}
