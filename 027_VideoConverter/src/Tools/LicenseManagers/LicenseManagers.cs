/*
 * Keeps one license manager per paid feature, each reading its own key from the shared IOptions,
 * asking the injected checker whether it is valid and turning the result into an "activated" flag
 * in the same options. Callers use EnsureLicenseIsValid, which runs the base-class UpdateLicense
 * only on the first call and afterwards answers from the cached IsLicenseKeyValid. The base class
 * reaches each manager's GetLicenseKey and UpdateLicenseInternal overrides. Every manager writes
 * into the same options object, and SuperSpeedPackLicenseManager reads flags that other managers
 * set, so the order in which managers update matters.
 */
using System;
using ConverterCommon.Models;
using Common.Tools.License;

namespace VideoConverter.Tools.LicenseManagers
{
    public partial class BusinessLicenseManager : LicenseManagerBase
    {
        /// <summary>
        /// Stores the options object that every later key read, flag write and registry save goes
        /// through; the checker goes to the base class.
        /// </summary>
        public BusinessLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        /// <summary>
        /// Only the first call does any work, through the base UpdateLicense; later calls return
        /// the cached IsLicenseKeyValid without checking the key again, so a key changed afterwards
        /// is not seen here.
        /// </summary>
        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
            {
                UpdateLicense();
            }
            return IsLicenseKeyValid;
        }

        /// <summary>
        /// Overwrites the stored key with a fresh GUID in "N" format, which is 32 hex digits with
        /// no hyphens, upper-cased, and saves the options to the registry. Any exception from
        /// setting or saving is swallowed, so the caller gets no sign that removal failed.
        /// </summary>
        public override void RemoveLicense()
        {
            try
            {
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {}
        }

        protected override string GetLicenseKey()
        {
            return _options.BusinessLicenseKey;
        }

        /// <summary>
        /// Always returns false, so the license is never reported invalid by this path. The call
        /// matters only for its side effects: it refreshes IsLicenseKeyValid from the checker and
        /// marks the manager initialized, which stops EnsureLicenseIsValid from updating again.
        /// </summary>
        protected override bool IsLicenseInvalid()
        {
            IsLicenseKeyValid = LicenseChecker.CheckKey(Key, true).IsKeyValid;
            if (!IsInitialized)
            {
                IsInitialized = true;
            }
            return false;
        }

        /// <summary>
        /// Copies the check result into an options flag before OnLicenseUpdated runs, so anything
        /// that reads the options from there sees the new value.
        /// </summary>
        protected override void UpdateLicenseInternal()
        {
            _options.GoldPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }
    }

    public partial class GoldPackLicenseManager : LicenseManagerBase
    {
        public GoldPackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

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
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            { }
        }

        /// <summary>
        /// Reads LicenseKey, the same option that this manager's RemoveLicense overwrites.
        /// </summary>
        protected override string GetLicenseKey()
        {
            return _options.LicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.GoldPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }
    }

    public partial class RemoveBrandingLicenseManager : LicenseManagerBase
    {
        public RemoveBrandingLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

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

        /// <summary>
        /// OnLicenseUpdated runs before the flag is written, so anything it reads from the options
        /// still sees the previous RemoveBrandingActivated value.
        /// </summary>
        protected override void UpdateLicenseInternal()
        {
            OnLicenseUpdated();
            _options.RemoveBrandingActivated = IsLicenseKeyValid;
        }
    }

    public partial class SubtitlePackLicenseManager : LicenseManagerBase
    {
        public SubtitlePackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        public override void RemoveLicense()
        {
            try
            {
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

        /// <summary>
        /// As in RemoveBrandingLicenseManager, the update notification comes before
        /// SubtitlesPackActivated changes.
        /// </summary>
        protected override void UpdateLicenseInternal()
        {
            OnLicenseUpdated();
            _options.SubtitlesPackActivated = IsLicenseKeyValid;
        }
    }

    public partial class SuperSalePackLicenseManager : LicenseManagerBase
    {
        public SuperSalePackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        public override void RemoveLicense()
        {
            try
            {
                _options.SuperSalePackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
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
            return _options.SuperSalePackLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.SuperSalePackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }
    }

    public partial class SuperSpeedPackLicenseManager : LicenseManagerBase
    {
        public SuperSpeedPackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        /// <summary>
        /// The feature also counts as licensed when RemoveBrandingActivated or GoldPackActivated is
        /// already set in the options. Those flags are written by the other managers, so they only
        /// take effect here if those managers updated first.
        /// </summary>
        public override bool EnsureLicenseIsValid()
        {
            if (!IsInitialized)
            {
                UpdateLicense();
            }
            return IsLicenseKeyValid || _options.RemoveBrandingActivated || _options.GoldPackActivated;
        }

        public override void RemoveLicense()
        {
            try
            {
                _options.SuperSpeedPackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch { }
        }

        protected override string GetLicenseKey()
        {
            return _options.SuperSpeedPackLicenseKey;
        }

        /// <summary>
        /// Stores the same combined condition as EnsureLicenseIsValid returns, so the flag can be
        /// true even when this manager's own key is invalid.
        /// </summary>
        protected override void UpdateLicenseInternal()
        {
            _options.SuperSpeedPackActivated = IsLicenseKeyValid || _options.RemoveBrandingActivated || _options.GoldPackActivated;
            OnLicenseUpdated();
        }
    }

    public partial class WebPackLicenseManager : LicenseManagerBase
    {
        public WebPackLicenseManager(IOptions options, ILicenseChecker licenseChecker) : base(licenseChecker)
        {
            _options = options;
        }

        public override void RemoveLicense()
        {
            try
            {
                _options.WebPackLicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch { }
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
            return _options.WebPackLicenseKey;
        }

        protected override void UpdateLicenseInternal()
        {
            _options.WebPackActivated = IsLicenseKeyValid;
            OnLicenseUpdated();
        }
    }
}
