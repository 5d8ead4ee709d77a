/*
 * Posts a string body to a URL and returns a string.
 */
namespace MigrationTool.Utils
{
    public interface IHttpClient
    {
        string Post(string url, string body);
    }
}
