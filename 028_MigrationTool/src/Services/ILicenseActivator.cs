/*
 * Installs licenses from the packs listed in a response.
 */
using MigrationTool.DataAccessLayer;

namespace MigrationTool.Services
{
    public interface ILicenseActivator
    {
        void InstallFrom(Response response);
    }
}
