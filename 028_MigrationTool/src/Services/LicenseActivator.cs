/*
 * Writes the licenses returned by the migration API into the registry. Each returned pack whose
 * name appears in the mapping has its key encrypted through DataProtector and stored under the
 * mapped value name, along with an activation flag. Packs with unknown names are skipped without
 * error.
 */
using System.Collections.Generic;
using MigrationTool.DataAccessLayer;
using MigrationTool.Utils;


namespace MigrationTool.Services
{
    public class LicenseActivator : ILicenseActivator
    {
        private readonly IRegedit _regedit;
        private readonly DataProtector _dataProtector;
        /// <summary>
        /// Lookups use the default string comparer, so pack names must match these keys exactly,
        /// including case.
        /// </summary>
        private readonly Dictionary<string, string> _registryMapping = new Dictionary<string, string>
        {
            {"GoldPack", "LicenseKey"},
            {"SubtitlesPack", "SubtitlesLicenseKey"},
            {"RemoveBrandingPack", "RemoveBrandingLicenseKey"},
            {"SuperSalePack", "SuperSalePackLicenseKey"},
            {"SuperSpeedPack", "SuperSpeedPackLicenseKey"},
            {"WebPack", "WebPackLicenseKey"}
        };


        public LicenseActivator(IRegedit regedit, DataProtector dataProtector)
        {
            _regedit = regedit;
            _dataProtector = dataProtector;
        }

        public void InstallFrom(Response response)
        {
            if (response.ActivatedPacks != null)
            {
                foreach (var pack in response.ActivatedPacks)
                {
                    if (_registryMapping.ContainsKey(pack.PackName))
                    {
                        InstallLicenseForPack(pack);
                    }
                }
            }
        }

        private void InstallLicenseForPack(Pack pack)
        {
            // If encryption fails, EncodeString returns an empty string. That empty string is
            // still written, because the string overload of SetValue only skips null.
            _regedit.SetValue(_registryMapping[pack.PackName], _dataProtector.EncodeString(pack.Key));
            // For example, pack "WebPack" writes WebPackLicenseKey and sets WebPackActivated to
            // DWORD 1 through the bool overload.
            _regedit.SetValue(pack.PackName + "Activated", true);
        }
    }
}
