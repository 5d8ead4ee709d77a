using System;

namespace VideoConverter.Tools
{
    /// <summary>
    /// The output folders offered while the user has chosen none: videos, documents, desktop.
    /// </summary>
    public static class ConstantPaths
    {
        public static string DefaultOutputFolder0
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos); }
        }

        public static string DefaultOutputFolder1
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }

        public static string DefaultOutputFolder2
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }
        }
    }
}
