using System;

namespace Common.Tools.License
{
    public interface ILicenseChecker
    {
        /// <summary>
        /// Raised when the server refuses a key checked without silent.
        /// </summary>
        event EventHandler LicenseInvalid;

        KeyValidationResult CheckKey(string key, bool silent = false);
    }
}
