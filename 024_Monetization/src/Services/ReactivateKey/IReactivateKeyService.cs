/*
 * Tries to reactivate a key, reporting success as a bool, and handles a KeyValidationResult.
 */
using Common.Tools;

namespace Monetization.Services.ReactivateKey
{
    public interface IReactivateKeyService
    {
        bool TryReactivateKey(string key);
        void HandleKeyValidationResult(KeyValidationResult keyValidationResult);
    }
}
