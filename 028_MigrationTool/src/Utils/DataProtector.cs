/*
 * Encrypts and decrypts strings with Windows DPAPI in the current-user scope and carries the
 * result as Base64. Data can be decoded only by the same Windows user, using the same entropy
 * bytes that were used to encode it. Blank input yields an empty string in both directions.
 */
using System;
using System.Security.Cryptography;
using System.Text;


namespace MigrationTool.Utils
{
    public class DataProtector
    {
        /// <summary>
        /// Passed as the optional entropy to both Protect and Unprotect. Changing it makes every
        /// previously stored value undecodable.
        /// </summary>
        private readonly byte[] _key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public string EncodeString(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            try
            {
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), _key,
                    DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                // Any failure is reduced to an empty string, which callers cannot tell apart from
                // the result for blank input.
                return string.Empty;
            }
        }

        public string DecodeString(string text, bool throwOnError = false)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), _key,
                    DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                // With throwOnError set, the original exception is rethrown with its stack trace
                // instead of returning an empty string.
                if (throwOnError)
                {
                    throw;
                }

                return string.Empty;
            }
        }
    }
}
