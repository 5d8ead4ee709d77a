/*
 * Activates a pack with the given key, but only if the pack is not installed yet; otherwise the
 * key is ignored.
 */
using Common.Services;
using Monetization.Packs;

namespace Monetization.Services
{
    public class PackLicenseKeySetter : ILicenseKeySetter
    {
        public PackLicenseKeySetter( IPack pack )
        {
            _pack = pack;
        }

        public void SetLicenseKey( string key )
        {
            if( !_pack.IsInstalled )
            {
                _pack.Activate( key );
            }
        }

        private readonly IPack _pack;
    }
}
