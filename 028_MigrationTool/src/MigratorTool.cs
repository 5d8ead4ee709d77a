/*
 * Drives a single migration run. It wires console output, analytics and the migration-state flag
 * onto the Migrator's events, then Start decides whether to call Migrate at all. Start asks first
 * whether migration is needed and only then whether the network is reachable, so a machine that
 * needs no migration never makes a connectivity request.
 */
using System;
using System.Net;
using MigrationTool.Analytics;
using MigrationTool.Services;
using MigrationTool.Utils;


namespace MigrationTool
{
    public class MigratorTool
    {
        private readonly Migrator _migrator;
        private readonly IMigrationDeterminator _migrationDeterminator;
        private readonly IConsole _console;

        public MigratorTool(Migrator migrator, IMigrationDeterminator migrationDeterminator,
                            IAnalyticCollector analyticCollector, IMigrationStateService migrationStateService, IConsole console)
        {
            _migrator = migrator;
            _migrationDeterminator = migrationDeterminator;
            _console = console;
            // Subscribing in the constructor guarantees the handlers are attached before Start can
            // raise any event.
            Subscribe(_migrator, analyticCollector, _console, migrationStateService);
        }
        
        /// <summary>
        /// Only WebException is swallowed here, so any other exception from the analytics send
        /// escapes the handler.
        /// </summary>
        private void SendAnalyticsSafely(Action send)
        {
            try
            {
                send();
            }
            catch (WebException exc)
            {
                _console.WriteLine($"Failed to send analytics: {exc}.");
            }
        }

        private void Subscribe(Migrator migrator, IAnalyticCollector analyticCollector, IConsole console, IMigrationStateService migrationStateService)
        {
            migrator.MigrationStarted += packNames =>
            {
                SendAnalyticsSafely(() => analyticCollector.Send(ApplicationEvents.MigrationStart, packNames));
            };

            migrator.MigrationSucceeded += willBeInstalledPackNames =>
            {
                console.WriteLine($"Migration success.");

                // The state is recorded before the analytics call. A failed analytics send
                // therefore cannot leave the migration unrecorded and make the next run repeat it.
                migrationStateService.SetMigrationExecuted();

                SendAnalyticsSafely(() => analyticCollector.Send(ApplicationEvents.MigrationSuccess,
                    willBeInstalledPackNames));
            };

            migrator.MigrationFailed += exception =>
            {
                console.WriteLine($"Migration failed: {exception}.");

                SendAnalyticsSafely(() => analyticCollector.Send(ApplicationEvents.MigrationFail, exception.ToString()));
            };
        }

        public void Start()
        {
            try
            {
                // CheckIsMigrationNeeded can throw UnsupportedMigrationVersionException when the
                // stored migration version is unknown. The catch below only logs that exception
                // and ends the run.
                if (!_migrationDeterminator.CheckIsMigrationNeeded())
                {
                    _console.WriteLine("Migration not needed.");
                    return;
                }

                if (!_migrationDeterminator.CheckIsMigrationAllowed())
                {
                    _console.WriteLine("No Internet connection.");
                    return;
                }

                _migrator.Migrate();
            }
            catch (UnsupportedMigrationVersionException exception)
            {
                _console.WriteLine($"Migration failed: {exception}.");
                return;
            }
        }
    }
}
