/*
 * Operation states with fixed integer values; Null is zero, the default.
 */
namespace VideoConverter.Models
{
    public enum OperationState
    {
        Null = 0, InProgress = 1, Success = 2, Error = 3,
        Finalizing = 4,
        Cancelled = 5,
        Cancelling = 6,
        Paused = 7
    }
}
