/*
 * Waits for a key by parameter id, limited either by a TimeSpan or by a CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Monetization.Services
{
    public interface ILicenseKeyReceiver
    {
        Task<string> WaitForLicenseKey(string paramId, TimeSpan waitTime);
        Task<string> WaitForLicenseKeyAsync(string paramId, CancellationToken cancellationToken);
    }
}
