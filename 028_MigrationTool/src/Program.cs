/*
 * Builds the whole object graph by hand and runs one migration. Three registry wrappers are
 * shared. One sits on the vendor's machine-wide key and supplies the user GUID. One sits on the
 * product's machine-wide key and supplies the installation timestamp. The third sits on the
 * product's per-user key, which environment, licenses, installed packs and migration state all
 * read and write. Setup must run before Migrate because it assigns the static MigratorTool that
 * Migrate uses.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MigrationTool.Analytics;
using MigrationTool.Analytics.Parameters;
using MigrationTool.Analytics.WebClient;
using MigrationTool.Environment;
using MigrationTool.Providers;
using MigrationTool.Services;
using MigrationTool.Utils;
using Microsoft.Win32;


namespace MigrationTool
{
    [ExcludeFromCodeCoverage]
    internal class Program
    {
        private const string RegistryPath = @"SOFTWARE\Dravoto";
        private const string AppPathsPath = RegistryPath + @"\AppPaths";
        private const string FvcRegistryPath = @"SOFTWARE\Dravoto\DravotoVideoConverter";
        private static MigratorTool _migratorTool;

        private static void Main()
        {
            Setup();
            Migrate();
        }
        
        private static void Setup()
        {
            var regedit = new Regedit(RegistryPath, RegistryHive.LocalMachine);
            var dravotoVideoConverterRegeditLocalMachine = new Regedit(FvcRegistryPath, RegistryHive.LocalMachine);
            // Creating this per-user wrapper also creates the key under the current user if it
            // does not exist yet.
            var dravotoVideoRegeditCurrentUser = new Regedit(FvcRegistryPath);
            var applicationSettings = new ApplicationSettings(regedit);
            var folderCreationTimestampProvider =
                new VideoConverterFolderCreationTimestampProvider(new DirectoryCreationTime(),
                    new VideoConverterFolderPathProvider(new Regedit(AppPathsPath, RegistryHive.LocalMachine)));
            var mapping = new Mapper().GetMapping();
            IConsole console = new ConsoleWrapper();
            var dataProtector = new DataProtector();
            IHttpClient httpClient = new HttpClientWrapper();
            IEnvironmentProvider environmentProvider = new EnvironmentProvider(dravotoVideoRegeditCurrentUser);
            IInstallationTimestampProvider installationTimestampProvider =
                new InstallationTimestampProvider(dravotoVideoConverterRegeditLocalMachine);
            ILicenseActivator licenseActivator = new LicenseActivator(dravotoVideoRegeditCurrentUser, dataProtector);
            IInstalledPacksProvider installedPacksProvider = new InstalledPacksProvider(dravotoVideoRegeditCurrentUser);
            IMigrationStateService migrationStateService = new MigrationStateService(dravotoVideoRegeditCurrentUser);
            // The user ID was read from the registry when ApplicationSettings was constructed
            // above. If the GUID value is missing or unparsable, an empty GUID is sent instead.
            IParameter parameters = new RequiredParameters("UA-00000000-0", applicationSettings.UserId.ToString());
            IWebClient httpWebClient = new PostRequest(new Uri("http://www.google-analytics.com/collect"));
            IAnalyticCollector analyticCollector = new AnalyticCollector(mapping, parameters, httpWebClient);
            // This migration state service is the same instance the MigratorTool later uses to
            // record success, so the check and the write go through one wrapper.
            IMigrationDeterminator migrationDeterminator = new MigrationDeterminator(new InternetChecker(), installationTimestampProvider, migrationStateService);
            // MigrationApiUrlProvider reads the environment in its constructor. An invalid
            // EnvironmentName therefore throws FormatException here in Setup, before
            // MigratorTool's or Migrator's exception handling exists.
            IMigrationApiUrlProvider migrationApiUrlProvider = new MigrationApiUrlProvider(environmentProvider);
            _migratorTool = new MigratorTool(
                new Migrator(installationTimestampProvider, folderCreationTimestampProvider, installedPacksProvider,
                    licenseActivator, httpClient, migrationApiUrlProvider),
                migrationDeterminator,
                analyticCollector,
                migrationStateService,
                console);
        }

        private static void Migrate() => _migratorTool.Start();
    }
}
