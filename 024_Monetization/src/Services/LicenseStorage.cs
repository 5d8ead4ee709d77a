/*
 * Keeps a license key encrypted in one registry value, named by keyName. Save and Delete each open
 * a writable session. Read opens a read-only one and decrypts what it finds. Registry failures are
 * swallowed, so a failed write is silent and a failed read returns an empty string.
 */
using System;
using Common.Tools;

namespace Monetization.Services
{
    public class LicenseStorage : ILicenseStorage
    {
        public LicenseStorage( IRegedit regedit, string keyName )
        {
            _regedit = regedit;
            _keyName = keyName;
        }

        public void Save( string key )
        {
            try
            {
                using( var registrySession = _regedit.OpenSession() )
                {
                    // The key is stored only in its DataProtection-encoded form.
                    var encryptedData = DataProtection.EncodeString( key );
                    registrySession.SetValue( _keyName, encryptedData );
                }
            }
            catch( Exception ) {}
        }

        public void Delete()
        {
            try
            {
                using( var registrySession = _regedit.OpenSession() )
                {
                    // Delete overwrites the value with an encoded random GUID rather than removing
                    // it. A later Read therefore returns that GUID text, not an empty string.
                    var encryptedData = DataProtection.EncodeString( Guid.NewGuid().ToString() );
                    registrySession.SetValue( _keyName, encryptedData );
                }
            }
            catch( Exception ) {}
        }

        public string Read()
        {
            var result = string.Empty;

            try
            {
                using( var registrySession = _regedit.OpenReadonlySession() )
                {
                    // A missing value yields the empty default.
                    result = registrySession.GetValue( _keyName, string.Empty );
                }
            }
            catch( Exception ) {}

            // Decoding happens outside the try block, so an exception from DecodeString reaches
            // the caller. Null or empty values skip decoding.
            return string.IsNullOrEmpty( result ) ? result : DataProtection.DecodeString( result );
        }

        private readonly IRegedit _regedit;
        private readonly string _keyName;
    }
}
