/*
 * Runs one migration round trip. It collects the installed pack names and two installation
 * timestamps, posts them as JSON to the migration API, and on an "ok" status writes the returned
 * licenses into the registry. Progress is reported only through three events, so callers must
 * subscribe before calling Migrate. MigrationStarted fires before any network call and
 * MigrationSucceeded fires after the licenses are installed. MigrationFailed takes the place of
 * any exception of the four filtered types, while any other exception propagates to the caller.
 */
using System;
using System.Linq;
using System.Net;
using MigrationTool.DataAccessLayer;
using MigrationTool.Providers;
using MigrationTool.Services;
using MigrationTool.Utils;
using Newtonsoft.Json;


namespace MigrationTool
{
    public class Migrator
    {
        private readonly IInstallationTimestampProvider _installationTimestampProvider;
        private readonly IInstallationTimestampProvider _folderCreationTimestampProvider;
        private readonly IInstalledPacksProvider _installedPacksProvider;
        private readonly ILicenseActivator _licenseActivator;
        private readonly IHttpClient _httpClient;
        private readonly IMigrationApiUrlProvider _migrationApiUrlProvider;

        public Migrator(IInstallationTimestampProvider installationTimestampProvider, IInstallationTimestampProvider folderCreationTimestampProvider, IInstalledPacksProvider installedPacksProvider, ILicenseActivator licenseActivator, IHttpClient httpClient, IMigrationApiUrlProvider migrationApiUrlProvider)
        {
            _installationTimestampProvider = installationTimestampProvider;
            _folderCreationTimestampProvider = folderCreationTimestampProvider;
            _installedPacksProvider = installedPacksProvider;
            _licenseActivator = licenseActivator;
            _httpClient = httpClient;
            _migrationApiUrlProvider = migrationApiUrlProvider;
        }


        public event Action<string> MigrationStarted;
        public event Action<string> MigrationSucceeded;
        public event Action<Exception> MigrationFailed;

        public void Migrate()
        {
            // The event handlers run inside this try. If a MigrationStarted or MigrationSucceeded
            // handler throws one of the four filtered exception types, that exception is also
            // reported through MigrationFailed.
            try
            {
                var installedPackNames = string.Join(",", _installedPacksProvider.GetInstalledPacks().Select(p => p.PackName));
                MigrationStarted?.Invoke(installedPackNames);

                var jsonRequest = JsonConvert.SerializeObject(new Request
                {
                    InstallationTimestamp = _installationTimestampProvider.GetInstallationTimestamp(),
                    VideoConverterFolderCreationTimestamp = _folderCreationTimestampProvider.GetInstallationTimestamp(),
                    ActivatedPacks = _installedPacksProvider.GetInstalledPacks()
                });

                var response = JsonConvert.DeserializeObject<Response>(_httpClient.Post(_migrationApiUrlProvider.GetApiUrl(), jsonRequest));
                // The status check ignores case, so "OK" and "Ok" both count as success. Any other
                // status becomes a MigrationException carrying the server's error message, and the
                // filter below routes it to MigrationFailed.
                if (response.Status.ToLower() != "ok")
                {
                    throw new MigrationException(response.ErrorMessage);
                }

                // Licenses are written before MigrationSucceeded fires, so a subscriber that marks
                // the migration as done only runs once the registry holds the keys.
                _licenseActivator.InstallFrom(response);

                // A response without ActivatedPacks still counts as success and reports an empty
                // name list.
                var willBeInstalledPackNames = response.ActivatedPacks != null
                    ? string.Join(",", response.ActivatedPacks.Select(p => p.PackName))
                    : string.Empty;
                MigrationSucceeded?.Invoke(willBeInstalledPackNames);
            }
            catch (Exception exception) when (exception is WebException || exception is JsonSerializationException || exception is MigrationException || exception is FormatException)
            {
                MigrationFailed?.Invoke(exception);
            }
        }
    }
}
