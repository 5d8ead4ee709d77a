/*
 * Reads the install time from the registry value InstallationTimeStamp. The key is opened
 * read-only and is closed even when reading or parsing throws.
 */
using System;
using System.Globalization;
using MigrationTool.Utils;

namespace MigrationTool.Providers
{
    public class InstallationTimestampProvider : IInstallationTimestampProvider
    {
        private readonly IRegedit _regedit;

        public InstallationTimestampProvider(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public DateTime? GetInstallationTimestamp()
        {
            _regedit.Open(false);
            try
            {
                var timestampString = _regedit.GetValue("InstallationTimeStamp", null);
                // A missing or empty value falls back to a fixed date instead of null, so this
                // provider never returns null.
                return string.IsNullOrEmpty(timestampString) ? new DateTime(1970, 1, 1) : ParseTimestamp(timestampString);
            }
            finally
            {
                _regedit.Close();
            }
        }

        private static DateTime ParseTimestamp(string rawTimestamp)
        {
            DateTime timestamp;
            // The text is parsed with the invariant culture; text that does not parse throws
            // FormatException instead of falling back to a default.
            if (!DateTime.TryParse(rawTimestamp, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
            {
                throw new FormatException("InstallationTimeStamp");
            }
            return timestamp;
        }
    }
}
