using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Services.LicenseKeySetters
{
    public class SubtitlesPackLicenseKeySetter : LicenseKeySetter
    {
        public SubtitlesPackLicenseKeySetter(IOptions options, LicenseManagerBase licenseManager)
            : base(options, licenseManager)
        {
        }

        protected override void StoreKey(string key)
        {
            Options.SubtitlesPackLicenseKey = key;
        }
    }
}
