using System;
using System.IO;
using NLog;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Creates the job's temporary folder under the system's temp folder and keeps it in the options'
    /// TempFolder; a temp path the engine can't take (containsBadCharacters) moves to the drive's Temp.
    /// </summary>
    public class TempFolderManager : ITempFolderManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IOptions _options;

        public TempFolderManager(IOptions options)
        {
            _options = options;
        }

        public string CreateTempFolder(long sizeInBytes, bool checkFreeSpace = true, Func<string, bool> containsBadCharacters = null)
        {
            try
            {
                string root = Path.GetTempPath();
                if (containsBadCharacters != null && containsBadCharacters(root))
                    root = Path.Combine(Path.GetPathRoot(root), "Temp");
                if (checkFreeSpace && !CheckFreeSpace(sizeInBytes, root))
                    return null;
                string folder = Path.Combine(root, Path.GetRandomFileName());
                Directory.CreateDirectory(folder);
                _options.TempFolder = folder;
                return folder;
            }
            catch (Exception e)
            {
                _logger.ErrorException("CreateTempFolder failed", e);
                return null;
            }
        }

        /// <summary>
        /// True when the drive holding the folder has at least sizeInBytes free.
        /// </summary>
        public bool CheckFreeSpace(long sizeInBytes, string folder)
        {
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
                return drive.AvailableFreeSpace >= sizeInBytes;
            }
            catch (Exception e)
            {
                _logger.WarnException("CheckFreeSpace failed", e);
                return false;
            }
        }

        public void DeleteTempFolder()
        {
            _options.DeleteTempFolder();
        }
    }
}
