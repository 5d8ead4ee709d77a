/*
 * Saves, reads and deletes one stored key string.
 */
namespace Monetization.Services
{
    public interface ILicenseStorage
    {
        void Save(string key);

        void Delete();

        string Read();
    }
}
