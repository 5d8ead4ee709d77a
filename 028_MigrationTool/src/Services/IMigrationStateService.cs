/*
 * Records and reports whether the migration has already run.
 */
namespace MigrationTool.Services
{
    public interface IMigrationStateService
    {
        bool IsMigrationExecuted();
        void SetMigrationExecuted();
    }
}
