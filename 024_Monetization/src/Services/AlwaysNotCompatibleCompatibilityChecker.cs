/*
 * Compatibility checker whose answer is always false.
 */
namespace Monetization.Services
{
    public class AlwaysNotCompatibleCompatibilityChecker : ICompatibilityChecker
    {
        public bool IsCompatible()
        {
            return false;
        }
    }
}
