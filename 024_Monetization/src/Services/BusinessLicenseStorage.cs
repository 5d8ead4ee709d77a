/*
 * License storage that combines a machine-wide store with a per-user store. Writes and deletes go
 * only to the per-user store. Reads prefer the machine-wide value.
 */
namespace Monetization.Services
{
    public class BusinessLicenseStorage : ILicenseStorage
    {
        public BusinessLicenseStorage( ILicenseStorage localMachineLicenseStorage, ILicenseStorage currentUserLicenseStorage )
        {
            _localMachineLicenseStorage = localMachineLicenseStorage;
            _currentUserLicenseStorage = currentUserLicenseStorage;
        }

        public void Save( string key )
        {
            _currentUserLicenseStorage.Save( key );
        }

        public void Delete()
        {
            _currentUserLicenseStorage.Delete();
        }

        public string Read()
        {
            // The machine-wide key wins whenever it is non-empty. The per-user store is read only
            // when that value is null or empty, and its result is returned even if it is also
            // empty.
            var result = _localMachineLicenseStorage.Read();

            if( string.IsNullOrEmpty( result ) )
            {
                result = _currentUserLicenseStorage.Read();
            }

            return result;
        }

        private readonly ILicenseStorage _localMachineLicenseStorage;
        private readonly ILicenseStorage _currentUserLicenseStorage;
    }
}
