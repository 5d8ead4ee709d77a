/*
 * Read-only view of the shared user and session values; AmplitudeParameter reads every member
 * except ShortAppName.
 */
namespace GAnalytics
{
    public interface ICommonAnalyticsParameters
    {
        string UserId { get; }
        long SessionId { get; }
        string CohortDay { get; }
        string CohortWeek { get; }
        string Language { get; }
        string Country { get; }
        string Region { get; }
        string City { get; }
        string AppVersion { get; }
        string OsVersion { get; }
        string ShortAppName { get; }
    }
}
