/*
 * Super speed pack; a BasePack with no extra behavior, sharing its activation and install logic.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class SuperSpeedPack : BasePack
    {
        public SuperSpeedPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
