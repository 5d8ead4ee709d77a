/*
 * Which deployment the tool runs against: production or staging.
 */
namespace MigrationTool.Environment
{
    public enum ApplicationEnvironment
    {
        Production,
        Staging
    }
}
