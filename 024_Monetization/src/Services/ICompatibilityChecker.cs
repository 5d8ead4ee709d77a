/*
 * Reports compatibility as a single bool; the criteria belong to the implementation.
 */
namespace Monetization.Services
{
    public interface ICompatibilityChecker
    {
        bool IsCompatible();
    }
}
