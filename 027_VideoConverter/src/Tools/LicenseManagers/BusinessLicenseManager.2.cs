/*
 * Manages the business license. Its key comes from the business key option and is checked by the
 * license checker with a second argument of true, and the result is copied into the shared
 * options' gold-pack flag. EnsureLicenseIsValid asks the base to update while the manager is not
 * yet initialized, then returns the cached key flag. IsLicenseInvalid sets that flag and
 * IsInitialized, and sends a statistics message when the gold pack is flagged active but the key
 * fails. It returns false in every case.
 */
using Common.Statistics;

namespace VideoConverter.Tools.LicenseManagers
{
    using System;
    using Common.Tools.License;
    using ConverterCommon.DataConverters;
    using ConverterCommon.Models;

    public partial class BusinessLicenseManager : LicenseManagerBase
    {
        //-------------------------------------------
        #region Constructor
        public BusinessLicenseManager(IOptions options, ILicenseChecker licenseChecker, IStatisticsCollector statisticsCollector)
            : base(licenseChecker)
        {
            _options = options;
            _statisticsCollector = statisticsCollector;            
           
        }
        #endregion
        //-------------------------------------------
        #region Methods

        public override bool EnsureLicenseIsValid()
        {
            // The refresh runs only while IsInitialized is false; once it is set, later calls
            // return the cached flag.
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
                // The "N" format gives 32 hex digits without dashes, upper-cased here. Any
                // exception from setting the key or writing the options is swallowed.
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();

                _options.WriteToRegistry();
            }
            catch
            { }
        }

        protected override string GetLicenseKey()
        {
            return _options.BusinessLicenseKey;
        }

        protected override bool IsLicenseInvalid()
        {
            // The check result is cached here so that EnsureLicenseIsValid and
            // UpdateLicenseInternal read it without checking again.
            IsLicenseKeyValid = LicenseChecker.CheckKey(Key, true).IsKeyValid;
            if (!IsInitialized)
            {
                IsInitialized = true;
            }

            // Reports only the case where the gold pack is flagged active while the key fails. A
            // null collector skips the report.
            if (_options.GoldPackActivated && !IsLicenseKeyValid)
            {
                _statisticsCollector?.SendMessage();
            }

            return false;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.GoldPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }
        #endregion
        //-------------------------------------------
       
    }
}
