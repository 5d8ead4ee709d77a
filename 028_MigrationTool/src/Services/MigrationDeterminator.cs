/*
 * Decides whether a migration should run and whether it can run. It is needed only when no
 * migration has been recorded and the installation timestamp does not mark the user as already
 * monetized. It is allowed only when the connectivity check succeeds.
 */
using System;
using MigrationTool.Providers;
using MigrationTool.Utils;


namespace MigrationTool.Services
{
    public class MigrationDeterminator : IMigrationDeterminator
    {
        private readonly IInternetChecker _internetChecker;
        private readonly IInstallationTimestampProvider _installationTimestampProvider;
        private readonly IMigrationStateService _migrationStateService;
        

        public MigrationDeterminator(IInternetChecker internetChecker,
                                     IInstallationTimestampProvider installationTimestampProvider,
                                     IMigrationStateService migrationStateService)
        {
            _internetChecker = internetChecker;
            _installationTimestampProvider = installationTimestampProvider;
            _migrationStateService = migrationStateService;
        }
        

        public bool CheckIsMigrationAllowed()
        {
            if (!_internetChecker.CheckInternetConnection())
            {
                return false;
            }
            
            return true;
        }
        
        public bool CheckIsMigrationNeeded()
        {
            // The timestamp is read before the state check, so the provider is queried even when
            // the migration has already run. IsMigrationExecuted may throw
            // UnsupportedMigrationVersionException, which is left to the caller.
            var installDate = _installationTimestampProvider.GetInstallationTimestamp();

            if (_migrationStateService.IsMigrationExecuted() || IsAlreadyMonetizedUser(installDate))
            {
                return false;
            }

            return true;
        }

        private static bool IsAlreadyMonetizedUser(DateTime? installationTimestamp)
        {
            // A missing timestamp or the Unix-epoch value is treated as unknown and does not block
            // migration.
            if (installationTimestamp == null || installationTimestamp == new DateTime(1970, 1, 1))
            {
                return false;
            }

            // Only installations strictly after the cutoff count as monetized. A timestamp exactly
            // at the cutoff still needs migration.
            return installationTimestamp > new DateTime(2017, 5, 30);
        }
    }
}
