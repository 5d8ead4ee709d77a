/*
 * Sends a request body as raw bytes to some endpoint.
 */
namespace MigrationTool.Analytics.WebClient
{
    public interface IWebClient
    {
        void Post(byte[] data);
    }
}
