/*
 * File-system abstraction with a single operation: removing a file by name.
 */
namespace DownloaderCommon
{
    public interface IFileOperations
    {
        void RemoveFile(string filename);
    }
}
