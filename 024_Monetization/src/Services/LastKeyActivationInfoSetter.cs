/*
 * Records the current local time of a key activation in the registry value LastKeyActivationTime.
 */
using System.Globalization;
using Common.Tools;

namespace Monetization.Services
{
    public class LastKeyActivationInfoSetter : ILastKeyActivationInfoSetter
    {
        public LastKeyActivationInfoSetter( IRegedit regedit )
        {
            _regedit = regedit;
        }

        private const string RegistryKey = "LastKeyActivationTime";
        private readonly IRegedit _regedit;

        public void SetLastKeyActivationTime()
        {
            using( var session = _regedit.OpenSession() )
            {
                // Invariant culture keeps the stored text in one fixed format, such as
                // month/day/year, whatever the user's regional settings are.
                session.SetValue( RegistryKey, System.DateTime.Now.ToString( CultureInfo.InvariantCulture ) );
            }
        }
    }
}
