/*
 * Finds the online installer address for an application by mapping its type to a section name,
 * downloading a releases INI file and reading that section's URL entry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ElnoRia;
using ProductUpdater.Model;
using ProductUpdater.Tools;

namespace ProductUpdater.Services
{
    public class OnlineInstallerUrlProvider : IOnlineInstallerUrlProvider
    {
        private const string PathToReleasesIni = @"http://www.dravoto.example/releases.ini";

        public Uri GetOnlineInstallerUrl(IDravotoApplication application)
        {
            // An application type that is not in the mapping throws KeyNotFoundException before
            // any download happens.
            var iniSection = ApplicationToIniSectionMapping[application.AppType];
            var releasesIni = DownloadReleasesIni();
            var ini = new Ini(); 
            ini.Load(releasesIni);
            // Surrounding quotes and spaces are trimmed from the stored value, and a result that
            // is not an absolute URI makes the Uri constructor throw.
            return new Uri(ini.GetValue("OnlineUrl ", iniSection).Trim('"',' '));
        }

        private string DownloadReleasesIni()
        {
            // The file is downloaded again on every call, and network errors propagate to the
            // caller.
            var client = new WebClient {Proxy = new WebProxy()};
            return client.DownloadString(new Uri(PathToReleasesIni));
        }

        private Dictionary<AppType, string> ApplicationToIniSectionMapping = new Dictionary<AppType, string>
        {
            {AppType.DravotoVideoConverter, "FVC"},
            {AppType.DravotoAudioConverter, "FAC"},
            {AppType.DravotoBurningStudio, "FMB"},
            {AppType.DravotoVideoConverterBusiness, "FVC_BUSINESS"},
            {AppType.DravotoVideoDownloader, "FVD"},
            {AppType.DravotoYouTubeConverter, "FYC"},
            {AppType.DravotoYouTubeBlaster, "FYB"},
        };
    }
}
