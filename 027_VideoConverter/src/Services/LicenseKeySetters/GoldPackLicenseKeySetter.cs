using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Services.LicenseKeySetters
{
    public class GoldPackLicenseKeySetter : LicenseKeySetter
    {
        public GoldPackLicenseKeySetter(IOptions options, LicenseManagerBase licenseManager)
            : base(options, licenseManager)
        {
        }

        protected override void StoreKey(string key)
        {
            Options.LicenseKey = key;
        }
    }
}
