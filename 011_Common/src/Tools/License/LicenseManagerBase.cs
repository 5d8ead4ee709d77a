using System;

namespace Common.Tools.License
{
    /// <summary>
    /// Keeps one product's licence state: the stored key and whether the licence server accepts
    /// it.
    /// </summary>
    public abstract class LicenseManagerBase : ILicenseManager
    {
        /// <summary>
        /// The program's options (ConverterCommon's IOptions, which lives above this library).
        /// </summary>
        protected dynamic _options;

        protected LicenseManagerBase(ILicenseChecker licenseChecker)
        {
            LicenseChecker = licenseChecker;
        }

        public event EventHandler LicenseUpdated;

        public string Key { get; protected set; }

        public bool IsInitialized { get; protected set; }

        public bool IsLicenseKeyValid { get; protected set; }

        protected ILicenseChecker LicenseChecker { get; }

        public void UpdateLicense()
        {
            Key = GetLicenseKey();
            if (IsLicenseInvalid())
            {
                IsLicenseKeyValid = false;
            }
            IsInitialized = true;
            UpdateLicenseInternal();
        }

        public abstract bool EnsureLicenseIsValid();

        public abstract void RemoveLicense();

        protected abstract string GetLicenseKey();

        protected abstract void UpdateLicenseInternal();

        protected virtual bool IsLicenseInvalid()
        {
            IsLicenseKeyValid = LicenseChecker.CheckKey(Key).IsKeyValid;
            return !IsLicenseKeyValid;
        }

        protected void OnLicenseUpdated()
        {
            LicenseUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
