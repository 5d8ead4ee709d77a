/*
 * Holds one pack's license. The constructor loads any stored key and validates it. Activate
 * validates a new key, saves it and raises Activated when the key can be used on this PC.
 * IsInstalled is true only when a license exists, a non-empty key was read from storage or saved,
 * and that license passes CanBeUsedOnThisPc. When the checker raises LicenseInvalid, the stored
 * key is deleted.
 */
namespace Monetization.Packs
{
    using System;
    using Common.Tools;
    using Common.Tools.License;
    using Services;

    public class BasePack : IPack
    {
        private ILicense _license;

        private readonly ILicenseStorage _licenseStorage;

        private readonly ILicenseChecker _licenseChecker;

        private bool _licenseSaved;

        public BasePack(ILicenseStorage licenseStorage, ILicenseChecker licenseChecker)
        {
            _licenseStorage = licenseStorage;
            _licenseChecker = licenseChecker;

            string key = _licenseStorage.Read();
            if (!string.IsNullOrEmpty(key))
            {
                _licenseSaved = true;
            }

            licenseChecker.LicenseInvalid += OnLicenseInvalid;

            _license = new License(licenseChecker, key);
        }

        private void OnLicenseInvalid(object sender, EventArgs e)
        {
            _licenseStorage.Delete();
        }

        public event Action<IPack> Activated;

        public void Activate(string key)
        {
            if (IsInstalled)
            {
                throw new InvalidOperationException("Pack already installed");
            }

            // A key that cannot be used on this PC leaves storage, the current license and
            // Activated untouched, and raises no error.
            var license = new License(_licenseChecker, key);
            if (license.CanBeUsedOnThisPc)
            {
                _licenseStorage.Save(license.Key);
                _license = license;
                _licenseSaved = true;

                if (Activated != null)
                {
                    Activated(this);
                }
            }
        }

        public bool IsInstalled
        {
            get
            {
                return _license != null && _licenseSaved && _license.CanBeUsedOnThisPc;
            }
        }

        public ILicense GetLicense()
        {
            return _license;
        }
    }
}
