using System;

namespace Common.Tools.License
{
    public interface ILicenseManager
    {
        event EventHandler LicenseUpdated;

        bool EnsureLicenseIsValid();
    }
}
