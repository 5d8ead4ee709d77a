using Common.Tools.License;
using ConverterCommon.Models;

namespace VideoConverter.Services.LicenseKeySetters
{
    /// <summary>
    /// The gift's key is a Web Pack key.
    /// </summary>
    public class WebPackLicenseKeySetter : LicenseKeySetter
    {
        public WebPackLicenseKeySetter(IOptions options, LicenseManagerBase licenseManager)
            : base(options, licenseManager)
        {
        }

        protected override void StoreKey(string key)
        {
            Options.WebPackLicenseKey = key;
        }
    }
}
