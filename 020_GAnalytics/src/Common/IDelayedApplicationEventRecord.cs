/*
 * Read-only event with a settable send flag, consumed by delayed collectors.
 */
namespace GAnalytics.Common
{
    public interface IDelayedApplicationEventRecord
    {
        ApplicationEvents Event { get; }

        bool NeedToSend { get; set; }
    }
}
