/*
 * Carries one release's version, download link, changelog link and date as strings, the shape the
 * XML deserializer fills from the manifest. The parameterless constructor supplies defaults and
 * builds the single shared Empty instance, which the updater compares by reference to detect
 * failure.
 */
using System;
using System.CodeDom.Compiler;

namespace ElnoRia
{
    public class UpdateInfo
    {
        public UpdateInfo(Version version, string url, string historyURL, DateTime releaseDate)
        {
            AppVersion = version.ToString();
            ChangelogURL = historyURL;
            // ToShortDateString uses the current culture, so the stored date text differs between
            // locales.
            ReleaseDate = releaseDate.ToShortDateString();
            DownloadURL = url;
        }

        public UpdateInfo()
        {
            AppVersion = "0.0.0";
            DownloadURL = string.Empty;
            ChangelogURL = string.Empty;
            ReleaseDate = DateTime.MinValue.ToShortDateString();
        }

        public static UpdateInfo Empty
        {
            get { return empty; }
        }

        private static readonly UpdateInfo empty = new UpdateInfo();

        public string AppVersion { get; set; }
        public string DownloadURL { get; set; }
        public string ReleaseDate { get; set; }
        public string ChangelogURL { get; set; }
    }
}
