/*
 * Contract for sending a named event with free-form parameters to analytics.
 */
namespace MigrationTool.Analytics
{
    public interface IAnalyticCollector
    {
        void Send(ApplicationEvents eventName, params object[] parameters);
    }
}
