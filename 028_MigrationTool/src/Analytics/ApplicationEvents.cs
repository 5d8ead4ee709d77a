/*
 * Event names that a caller passes to the analytics collector's Send.
 */
namespace MigrationTool.Analytics
{
    public enum ApplicationEvents
    {
        MigrationStart,
        MigrationSuccess,
        MigrationFail,
        InexistingEvent
    }
}
