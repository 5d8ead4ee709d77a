/*
 * Returns a directory's creation time in local time, or null when the directory does not exist.
 */
using System;
using System.IO;


namespace MigrationTool.Providers
{
    public class DirectoryCreationTime : IDirectoryCreationTime
    {
        public DateTime? GetCreationTime(string folderPath)
        {
            var info = new DirectoryInfo(folderPath);

            if (!info.Exists)
            {
                return null;
            }
            return info.CreationTime;
        }
    }
}
