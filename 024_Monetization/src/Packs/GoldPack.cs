/*
 * Gold pack; it adds nothing, so key loading, activation and IsInstalled all come from BasePack.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class GoldPack : BasePack
    {
        public GoldPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
