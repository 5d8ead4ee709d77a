/*
 * Exposes a boolean license check and an event raised on license updates.
 */
using System;

namespace Monetization.Services
{
    public interface ILicenseInformer
    {
        bool EnsureLicenseIsValid();

        event EventHandler LicenseUpdated;
    }
}
