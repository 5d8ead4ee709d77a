using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Services.LicenseKeySetters
{
    public class SuperSpeedPackLicenseKeySetter : LicenseKeySetter
    {
        public SuperSpeedPackLicenseKeySetter(IOptions options, LicenseManagerBase licenseManager)
            : base(options, licenseManager)
        {
        }

        protected override void StoreKey(string key)
        {
            Options.SuperSpeedPackLicenseKey = key;
        }
    }
}
