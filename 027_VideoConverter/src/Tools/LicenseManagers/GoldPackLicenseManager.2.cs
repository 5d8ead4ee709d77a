/*
 * Decides whether the gold pack is active. It counts as active when the license key is valid or
 * when either of two installation checks built from the options succeeds. UpdateLicenseInternal
 * runs both checks and caches their results in fields. It then writes the combined outcome into
 * the options' gold-pack flag and raises the update notification. EnsureLicenseIsValid updates
 * once while not initialized, then recomputes the combined result from the cached flags.
 */
namespace VideoConverter.Tools.LicenseManagers
{
    using System;
    using Common.Tools.License;
    using ConverterCommon;
    using ConverterCommon.Models;
    using ConverterCommon.DataConverters;
    using ConverterCommon.Tools;

    public partial class GoldPackLicenseManager : LicenseManagerBase
    {
        //-------------------------------------------
        #region Constructor
        public GoldPackLicenseManager(IOptions options, ILicenseChecker licenseChecker)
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

            // Unlike the key-only managers, this result also includes the two check flags, as they
            // were left by the last UpdateLicenseInternal.
            return IsLicenseValid();
        }

        public override void RemoveLicense()
        {
            try
            {
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();

                _options.WriteToRegistry();
            }
            catch
            { }
        }

        protected override string GetLicenseKey()
        {
            return _options.LicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            // Both checks must run before IsLicenseValid below, because it reads the fields they
            // set.
            InfoSpaceSearchChecker infoSpaceSearchChecker = new InfoSpaceSearchChecker(_options);
            _isInfoSpaceSearchInstalled = infoSpaceSearchChecker.Check();

            ConduitToolbarChecker toolbarChecker = new ConduitToolbarChecker(_options);
            _isToolbarValid = toolbarChecker.CheckToolbarEnabled();

            _options.GoldPackActivated = IsLicenseValid();
            OnLicenseUpdated();
        }

        private bool IsLicenseValid()
        {
            // Any one of the three flags is enough. For example, an invalid key with the toolbar
            // check passing still gives true.
            return IsLicenseKeyValid || _isToolbarValid || _isInfoSpaceSearchInstalled;
        }
        #endregion
        //-------------------------------------------
       
    }
}
