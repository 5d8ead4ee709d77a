using System;
using System.Security.Cryptography;
using System.Text;

namespace Common.Tools
{
    /// <summary>
    /// Encrypts strings for the registry with DPAPI, as Base64.
    /// </summary>
    public static class DataProtection
    {
        public enum Scope
        {
            CurrentUser,
            LocalMachine
        }

        private static readonly byte[] Entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string EncodeString(string text, Scope scope = Scope.CurrentUser)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            try
            {
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), Entropy, ToDataProtectionScope(scope)));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string DecodeString(string text, Scope scope = Scope.CurrentUser, bool throwOnError = false)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), Entropy, ToDataProtectionScope(scope)));
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }

                return string.Empty;
            }
        }

        private static DataProtectionScope ToDataProtectionScope(Scope scope)
        {
            return scope == Scope.LocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }
    }
}
