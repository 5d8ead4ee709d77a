using Common.Tools.License;
using Monetization.Services;

namespace Monetization.Packs
{
    /// <summary>
    /// Infinite pack logic.
    /// </summary>
    public class InfinitePack : BasePack
    {
        #region Constructor.

        /// <summary>
        /// Initialize.
        /// </summary>
        public InfinitePack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker) : base(licenseStorage, licenseChecker)
        {
        }

        #endregion
    }
}
