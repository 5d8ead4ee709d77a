/*
 * Abstraction for opening a target URI that the implementation already holds.
 */
namespace ProductUpdater.Services
{
    public interface IUrlOpener
    {
        void OpenUri();
    }
}
