/*
 * Compatibility checker that returns the fixed answer given to its constructor.
 */
namespace Monetization.Services
{
    public class CompatibilityCheckerStub : ICompatibilityChecker
    {
        private readonly bool _isCompatible;

        public CompatibilityCheckerStub( bool isCompatible )
        {
            _isCompatible = isCompatible;
        }

        public bool IsCompatible()
        {
            return _isCompatible;
        }
    }
}
