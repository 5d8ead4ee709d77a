/*
 * Subtitles pack; its key storage, validation, activation and install state all come from
 * BasePack.
 */
namespace Monetization.Packs
{
    using Common.Tools.License;
    using Services;

    public class SubtitlesPack : BasePack
    {
        public SubtitlesPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
            : base(licenseStorage, licenseChecker)
        {
        }
    }
}
