using Common.Tools.License;
using Monetization.Services;

namespace Monetization.Packs.Downloader
{
    /// <summary>
    /// Premium pack logic.
    /// </summary>
    public class PremiumPack : BasePack
    {
        #region Constructor.

        /// <summary>
        /// Initialize.
        /// </summary>
        public PremiumPack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker) : base(licenseStorage, licenseChecker)
        {
        }

        #endregion
    }
}
