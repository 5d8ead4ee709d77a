/*
 * Super sale pack that only forwards its storage and checker to BasePack, which does everything
 * else.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class SuperSalePack : BasePack
    {
        public SuperSalePack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
