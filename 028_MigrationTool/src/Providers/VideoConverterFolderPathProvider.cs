/*
 * Finds the converter's folder from a registry value that holds a file path, and returns that
 * file's directory.
 */
using System.IO;
using MigrationTool.Utils;

namespace MigrationTool.Providers
{
    public class VideoConverterFolderPathProvider : IVideoConverterFolderPathProvider
    {
        private readonly IRegedit _localMachineRegedit;

        public VideoConverterFolderPathProvider(IRegedit localMachineRegedit)
        {
            _localMachineRegedit = localMachineRegedit;
        }

        public string GetFolderPath()
        {
            // A missing or empty value gives null; for example, a value of C:\Apps\Conv\conv.exe
            // gives C:\Apps\Conv.
            var videoConverterEntry = _localMachineRegedit.GetValue("DravotoVideoConverter", null);
            return string.IsNullOrEmpty(videoConverterEntry)
                ? null
                : new FileInfo(videoConverterEntry).DirectoryName;
        }
    }
}
