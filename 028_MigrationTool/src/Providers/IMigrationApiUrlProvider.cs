/*
 * Supplies the URL of the migration API as a string.
 */
namespace MigrationTool.Providers
{
    public interface IMigrationApiUrlProvider
    {
        string GetApiUrl();
    }
}
