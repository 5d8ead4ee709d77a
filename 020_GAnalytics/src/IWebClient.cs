/*
 * Abstracts posting a raw byte payload so transports can be swapped.
 */
namespace GAnalytics
{
    public interface IWebClient
    {
        void Post(byte[] data);
    }
}
