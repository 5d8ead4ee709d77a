using System.IO;

namespace DownloaderCommon
{
    /// <summary>
    /// Removes files from the disk.
    /// </summary>
    public class SimpleFileOperations : IFileOperations
    {
        public void RemoveFile(string filename)
        {
            File.Delete(filename);
        }
    }
}
