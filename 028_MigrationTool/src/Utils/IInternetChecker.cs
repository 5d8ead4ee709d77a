/*
 * Reports whether an internet connection is available.
 */
namespace MigrationTool.Utils
{
    public interface IInternetChecker
    {
        bool CheckInternetConnection();
    }
}
