/*
 * Media access pack; all key storage, activation and install checks come from BasePack.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class MediaAccessPack : BasePack
    {
        public MediaAccessPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
