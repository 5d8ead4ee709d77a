/*
 * Supplies the packs found installed, each with its license key.
 */
using System.Collections.Generic;
using MigrationTool.DataAccessLayer;

namespace MigrationTool.Providers
{
    public interface IInstalledPacksProvider
    {
        IList<Pack> GetInstalledPacks();
    }
}
