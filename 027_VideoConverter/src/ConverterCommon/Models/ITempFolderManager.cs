using System;

namespace ConverterCommon.Models
{
    public interface ITempFolderManager
    {
        string CreateTempFolder(long sizeInBytes, bool checkFreeSpace = true, Func<string, bool> containsBadCharacters = null);
        bool CheckFreeSpace(long sizeInBytes, string folder);
        void DeleteTempFolder();
    }
}
