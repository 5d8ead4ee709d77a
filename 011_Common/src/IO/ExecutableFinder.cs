using System.Runtime.InteropServices;
using System.Text;

namespace Common.IO
{
    /// <summary>
    /// The program Windows opens a file with.
    /// </summary>
    public static class ExecutableFinder
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int FindExecutable(string file, string directory, StringBuilder result);

        /// <summary>
        /// The associated program's path, or an empty string when there is none.
        /// </summary>
        public static string FindExecutable(string path)
        {
            var result = new StringBuilder(1024);
            return FindExecutable(path, null, result) > 32 ? result.ToString() : string.Empty;
        }
    }
}
