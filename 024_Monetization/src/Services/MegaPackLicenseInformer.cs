/*
 * License informer for a pack that treats the license as valid exactly when the pack is installed;
 * it has no key text.
 */
using System;
using Common.Tools.License;
using Monetization.Packs;

namespace Monetization.Services
{
    public class MegaPackLicenseInformer : ILicenseInformer
    {
        public MegaPackLicenseInformer( IPack pack )
        {
            _pack = pack;
        }

        public event EventHandler LicenseUpdated;
        
        public bool EnsureLicenseIsValid()
        {
            return _pack.IsInstalled;
        }

        /// <summary>
        /// No key is exposed, so callers always see an empty string.
        /// </summary>
        public string Key => string.Empty;

        /// <summary>
        /// Raises LicenseUpdated; derived classes can call it to notify subscribers.
        /// </summary>
        protected virtual void OnLicenseUpdated()
        {
            LicenseUpdated?.Invoke( this, EventArgs.Empty );
        }

        private readonly IPack _pack;
    }
}
