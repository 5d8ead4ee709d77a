/*
 * Mega pack; it relies entirely on BasePack for key loading, activation and install state.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class MegaPack : BasePack
    {
        public MegaPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
