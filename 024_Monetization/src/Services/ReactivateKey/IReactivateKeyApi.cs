/*
 * Requests reactivation of a key for a machine guid and returns a ReactivateResponse.
 */
using Monetization.Model;

namespace Monetization.Services.ReactivateKey
{
    public interface IReactivateKeyApi
    {
        ReactivateResponse ReactivateKeyForMachine(string key, string guid);
    }
}
