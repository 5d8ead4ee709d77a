/*
 * Contract for a gift that can be claimed and that reports whether it already has been.
 */
namespace Monetization.Model
{
    public interface IGift
    {
        void Obtain();
        bool IsObtained { get; }
    }
}
