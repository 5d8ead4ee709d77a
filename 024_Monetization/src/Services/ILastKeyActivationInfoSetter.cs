/*
 * Records the time of the last key activation and takes no arguments.
 */
namespace Monetization.Services
{
    public interface ILastKeyActivationInfoSetter
    {
        void SetLastKeyActivationTime();
    }
}
