using System;

namespace Common.Tools
{
    /// <summary>
    /// The Windows version by its marketing name, e.g. "Windows 10".
    /// </summary>
    public static class FriendlyOsVersion
    {
        public static string VersionString
        {
            get
            {
                var version = Environment.OSVersion.Version;
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return Environment.OSVersion.VersionString;
                }
                switch (version.Major * 10 + version.Minor)
                {
                    case 51: return "Windows XP";
                    case 60: return "Windows Vista";
                    case 61: return "Windows 7";
                    case 62: return "Windows 8";
                    case 63: return "Windows 8.1";
                    default: return version.Major >= 10 ? "Windows 10" : Environment.OSVersion.VersionString;
                }
            }
        }
    }
}
