/*
 * Tracks the remove-branding license, whose key is kept in its own option. EnsureLicenseIsValid
 * updates once while not initialized and then returns the cached key flag. RemoveLicense
 * overwrites that key with a random GUID string and saves the options, ignoring failures.
 * UpdateLicenseInternal runs the two installation checks and discards their results. It raises the
 * update notification before it writes the key flag into RemoveBrandingActivated.
 */
namespace VideoConverter.Tools.LicenseManagers
{
    using System;
    using Common.Tools.License;
    using ConverterCommon;
    using ConverterCommon.Models;
    using ConverterCommon.Tools;
    using ConverterCommon.DataConverters;

    public partial class RemoveBrandingLicenseManager : LicenseManagerBase
    {
        //-------------------------------------------
        #region Constructor
        public RemoveBrandingLicenseManager(IOptions options, ILicenseChecker licenseChecker)
            : base(licenseChecker)
        {
            _options = options;
        }
        #endregion
        //-------------------------------------------
        #region Methods

        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
            {
                UpdateLicense();
            }

            return IsLicenseKeyValid;
        }

        public override void RemoveLicense()
        {
            try
            {
                // Only the remove-branding key is replaced; other pack keys stay as they are.
                _options.RemoveBrandingLicenseKey = Guid.NewGuid().ToString("N").ToUpper();

                _options.WriteToRegistry();
            }
            catch
            { }
        }

        protected override string GetLicenseKey()
        {
            return _options.RemoveBrandingLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            InfoSpaceSearchChecker infoSpaceSearchChecker = new InfoSpaceSearchChecker(_options);
            // The result of this check is not used by this manager.
            infoSpaceSearchChecker.Check();

            ConduitToolbarChecker toolbarChecker = new ConduitToolbarChecker(_options);
            toolbarChecker.CheckToolbarEnabled();

            // Because the notification fires first, any handler reading RemoveBrandingActivated
            // still sees the previous value.
            OnLicenseUpdated();
            _options.RemoveBrandingActivated = IsLicenseKeyValid;
        } 
        #endregion
        //-------------------------------------------
       
    }
}
