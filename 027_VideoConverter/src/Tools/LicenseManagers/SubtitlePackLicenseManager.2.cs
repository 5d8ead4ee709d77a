/*
 * Tracks the subtitle pack license from its own key option and copies the checker result into
 * SubtitlesPackActivated. EnsureLicenseIsValid triggers UpdateLicense only while IsInitialized is
 * false; otherwise it returns the cached key flag. RemoveLicense invalidates the stored key by
 * replacing it with a fresh random GUID string and saving the options, ignoring any exception.
 */
namespace VideoConverter.Tools.LicenseManagers
{
    using System;
    using Common.Tools.License;
    using ConverterCommon;
    using ConverterCommon.Models;
    using ConverterCommon.DataConverters;
    using ConverterCommon.Tools; 

    public partial class SubtitlePackLicenseManager : LicenseManagerBase
    {
        //-------------------------------------------
        #region Constructor
        public SubtitlePackLicenseManager(IOptions options, ILicenseChecker licenseChecker)
            : base(licenseChecker)
        {
            _options = options;
        }
        #endregion
        public override void RemoveLicense()
        {
            try
            {
                // The new key is 32 upper-case hex digits without dashes.
                _options.SubtitlesPackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();

                _options.WriteToRegistry();
            }
            catch
            { }
        }
        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
            {
                UpdateLicense();
            }

            return IsLicenseKeyValid;
        }

        protected override string GetLicenseKey()
        {
            return _options.SubtitlesPackLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            // The notification fires before the flag is written, so any handler reading
            // SubtitlesPackActivated sees the previous value.
            OnLicenseUpdated();
            _options.SubtitlesPackActivated = IsLicenseKeyValid;
        }
    }
}
