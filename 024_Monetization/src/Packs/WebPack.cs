/*
 * Web pack; key loading, activation and the IsInstalled check are all inherited from BasePack.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class WebPack : BasePack
    {
        public WebPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
