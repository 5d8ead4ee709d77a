/*
 * Answers whether migration is allowed and whether it is needed.
 */
namespace MigrationTool.Services
{
    public interface IMigrationDeterminator
    {
        bool CheckIsMigrationAllowed();
        bool CheckIsMigrationNeeded();
    }
}
