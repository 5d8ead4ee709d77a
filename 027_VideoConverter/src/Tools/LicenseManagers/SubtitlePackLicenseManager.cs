/*
 * Manages the subtitles pack licence, whose key is stored in the options object.
 * EnsureLicenseIsValid runs the first update on demand. Each update raises the notification first
 * and then stores the validity in SubtitlesPackActivated.
 */
using System;
using ConverterCommon.Models;
using Common.Tools.License;

namespace VideoConverter.Tools.LicenseManagers
{
    public class SubtitlePackLicenseManager : LicenseManagerBase
    {
        public SubtitlePackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        public override void RemoveLicense()
        {
            try
            {
                // Removal overwrites the key with a random 32-character uppercase hex string and
                // saves the options. Any exception, including one from the registry write, is
                // ignored.
                _options.SubtitlesPackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {
            }
        }

        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
                UpdateLicense();

            return IsLicenseKeyValid;
        }

        protected override string GetLicenseKey()
        {
            return _options.SubtitlesPackLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            OnLicenseUpdated();
            _options.SubtitlesPackActivated = IsLicenseKeyValid;
        }
    }
}
