/*
 * Supplies the deployment environment the tool should run against.
 */
namespace MigrationTool.Environment
{
    public interface IEnvironmentProvider
    {
        ApplicationEnvironment GetEnvironment();
    }
}
