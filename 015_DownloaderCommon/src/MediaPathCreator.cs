/*
 * Builds a random file path inside a named subfolder of the system temp directory; it only
 * combines names and creates no folder or file.
 */
using System.IO;

namespace DownloaderCommon
{
    public class MediaPathCreator : IMediaPathCreator
    {
        private readonly string _tempFolderName;

        public MediaPathCreator(string tempFolderName)
        {
            _tempFolderName = tempFolderName;
        }

        public string CreateRandomPathInTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), _tempFolderName, Path.GetRandomFileName());
        }
    }
}
