/*
 * Loads the user GUID from the registry once at construction. UserId stays Guid.Empty when the
 * value is absent or not a valid GUID.
 */
using System;
using MigrationTool.Utils;


namespace MigrationTool.Services
{
    public class ApplicationSettings
    {
        public Guid UserId { get; set; } = Guid.Empty;

        public ApplicationSettings(IRegedit regedit)
        {
            InitGuid(regedit);
        }

        private void InitGuid(IRegedit regedit)
        {
            var strGuid = regedit.GetValue("GUID", string.Empty);
            Guid guid;
            if (!string.IsNullOrEmpty(strGuid) && Guid.TryParse(strGuid, out guid))
            {
                UserId = guid;
            }
        }
    }
}
