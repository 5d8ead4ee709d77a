/*
 * Gives a folder's creation time, as a nullable date.
 */
using System;

namespace MigrationTool.Providers
{
    public interface IDirectoryCreationTime
    {
        DateTime? GetCreationTime(string folderPath);
    }
}
