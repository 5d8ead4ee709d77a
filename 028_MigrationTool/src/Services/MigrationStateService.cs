/*
 * Stores and checks the migration marker in the registry. An absent or empty MigrationVersion
 * means not migrated and "1" means migrated. Any other value throws
 * UnsupportedMigrationVersionException, so an unknown version is never treated as either.
 */
using MigrationTool.Utils;


namespace MigrationTool.Services
{
    public class MigrationStateService : IMigrationStateService
    {
        private readonly IRegedit _regedit;
        
        public MigrationStateService(IRegedit regedit)
        {
            _regedit = regedit;
        }
        
        public bool IsMigrationExecuted()
        {
            var version = _regedit.GetValue("MigrationVersion", string.Empty);
            
            if (version != "1" && version != string.Empty)
            {
                throw new UnsupportedMigrationVersionException("Migration version is invalid");
            }
            return version != string.Empty;
        }

        public void SetMigrationExecuted()
        {
            _regedit.SetValue("MigrationVersion", "1");
        }
    }
}
