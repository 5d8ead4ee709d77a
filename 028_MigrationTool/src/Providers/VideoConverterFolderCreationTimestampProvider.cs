/*
 * Estimates the install time as the creation time of the video converter's folder, which is found
 * through the path provider.
 */
using System;

namespace MigrationTool.Providers
{
    public class VideoConverterFolderCreationTimestampProvider : IInstallationTimestampProvider
    {
        private readonly IDirectoryCreationTime _directoryCreationTime;
        private readonly IVideoConverterFolderPathProvider _videoConverterFolderPathProvider;

        public VideoConverterFolderCreationTimestampProvider(IDirectoryCreationTime directoryCreationTime, IVideoConverterFolderPathProvider videoConverterFolderPathProvider)
        {
            _directoryCreationTime = directoryCreationTime;
            _videoConverterFolderPathProvider = videoConverterFolderPathProvider;
        }

        public DateTime? GetInstallationTimestamp()
        {
            var folderPath = _videoConverterFolderPathProvider.GetFolderPath();
            // A null or empty folder path gives null without asking for a creation time; otherwise
            // the directory provider's answer is returned as it is.
            return string.IsNullOrEmpty(folderPath) ? null : _directoryCreationTime.GetCreationTime(folderPath);
        }
    }
}
