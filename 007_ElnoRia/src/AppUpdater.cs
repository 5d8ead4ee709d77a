/*
 * Checks a web server for a newer release of a product. A query URL is built from the product id,
 * the culture's language and the running version. The response body is fetched over HTTP with
 * caching off and deserialized from XML into an UpdateInfo. Any failure on that path becomes the
 * shared UpdateInfo.Empty, which the check reports as UpdateStatus.Failed, and every check
 * overwrites the static UpdateInformation with its outcome.
 */
using System;
using System.Text;
using System.Net;
using System.Xml.Serialization;
using System.IO;
using System.Net.Cache;
using System.Globalization;

namespace ElnoRia
{
    public static class AppUpdater
    {
        private const string UpdateRequestStingBase = "http://www.update-server.example/update?";

        /// <summary>
        /// After a check this is Empty if the check failed, otherwise the server's info whether or
        /// not it is newer.
        /// </summary>
        public static UpdateInfo UpdateInformation { get; private set; }

        public static UpdateStatus CheckForUpdate(AppType applicationType, Version currentVersion, CultureInfo culture)
        {
            return CheckForUpdate(applicationType, currentVersion, culture, UpdateRequestStingBase);
        }

        /// <summary>
        /// Asks the update server on the domain that getDomain gives, e.g. "www.update-server.example".
        /// </summary>
        public static UpdateStatus CheckForUpdate(AppType applicationType, Version currentVersion, CultureInfo culture, Func<string> getDomain)
        {
            return CheckForUpdate(applicationType, currentVersion, culture, "http://" + getDomain() + "/update?");
        }

        private static UpdateStatus CheckForUpdate(AppType applicationType, Version currentVersion, CultureInfo culture, string requestBase)
        {
            // Cleared first so a check that fails leaves Empty rather than the previous result.
            UpdateInformation = UpdateInfo.Empty;
            string url = MakeUpdateInfoURL(applicationType, currentVersion, culture, requestBase);
            UpdateInfo latestVersionInfo = GetUpdateInfo(url);

            // A reference comparison: it matches only the shared instance returned by the failure
            // paths, so a manifest that deserializes to default values still counts as a reply.
            if (latestVersionInfo == UpdateInfo.Empty)
                return UpdateStatus.Failed;

            // Example: a server value of "2.1" against a running 2.0.5 compares minor 1 > 0,
            // giving NewVersion, while an equal or lower version gives UpToDate.
            if (Version.Parse(latestVersionInfo.AppVersion) > currentVersion)
            {
                UpdateInformation = latestVersionInfo;
                return UpdateStatus.NewVersion;
            }

            UpdateInformation = latestVersionInfo;
            return UpdateStatus.UpToDate;
        }

        private static string MakeUpdateInfoURL(AppType applicationType, Version version, CultureInfo culture, string requestBase)
        {
            string appType = applicationType.GetString();

            string lang = culture.TwoLetterISOLanguageName;
            
            // Japanese is sent as "jp", and other languages keep their two-letter ISO code.
            if (lang == "ja")
                lang = "jp";

            // Example: VideoConverter, version 1.2.3 and culture en-US give the base followed by
            // id=DravotoVideoConverter&hl=en&v=1.2.3.
            return requestBase
                + "id="
                + appType
                + "&hl="
                + lang
                + "&v="
                + version;
        }

        private static UpdateInfo GetUpdateInfo(string updateInfoURL)
        {
            string manifest;
            OperationResult result = GetManifest(updateInfoURL, out manifest);

            if (result == OperationResult.Failed)
                return UpdateInfo.Empty;

            return ParseManifest(manifest);
        }

        private static UpdateInfo ParseManifest(string manifest)
        {
            try
            {
                var xmlReader = new StringReader(manifest);
                // Any deserialization error, such as malformed XML or an unexpected root element,
                // ends in the catch and yields Empty.
                var serializer = new XmlSerializer(typeof(UpdateInfo));
                return (UpdateInfo)serializer.Deserialize(xmlReader);
            }
            catch (Exception) // реакции пользователя на неопознанные исключения нет
            {
                return UpdateInfo.Empty;
            }
        }

        private static OperationResult GetManifest(string url, out string manifest)
        {
            WebRequest request = WebRequest.Create(url);
            // NoCacheNoStore makes each check go to the server instead of reading or storing a
            // cached copy.
            request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

            try
            {
                // For HTTP, an error status makes GetResponse throw a WebException, which the
                // catch below turns into Failed.
                WebResponse response = request.GetResponse();

                if (response != null)
                {
                    Stream responseStream = response.GetResponseStream();

                    if (responseStream == null)
                        throw new WebException("Responce stream is null");

                    var sr = new StreamReader(responseStream);
                    // Surrounding whitespace is trimmed before the text reaches the XML
                    // deserializer.
                    manifest = sr.ReadToEnd().Trim();
                    response.Close();
                }
                else
                {
                    throw new WebException("Responce is null");
                }
            }
            catch (Exception)
            {
                manifest = string.Empty;
                return OperationResult.Failed;
            }

            return OperationResult.Success;
        }
    }
}
