/*
 * Remove-branding pack with no members of its own; all its licensing behavior is inherited from
 * BasePack.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class RemoveBrandingPack : BasePack
    {
        public RemoveBrandingPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
