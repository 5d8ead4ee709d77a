/*
 * Lists the packs whose license keys are stored in the registry. For each known pack, it reads the
 * value named in the table, decodes it with DataProtector, and keeps only packs whose decoded key
 * has text. The registry key is opened read-only for the whole scan and closed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using MigrationTool.DataAccessLayer;
using MigrationTool.Utils;

namespace MigrationTool.Providers
{
    public class InstalledPacksProvider : IInstalledPacksProvider
    {
        private readonly IRegedit _regedit;
        private readonly DataProtector _dataProtector;
        /// <summary>
        /// Maps each pack name to the registry value that holds its encoded license key.
        /// </summary>
        private readonly Dictionary<string, string> _packsInfo;

        public InstalledPacksProvider(IRegedit regedit)
        {
            _regedit = regedit;
            _dataProtector = new DataProtector();
            _packsInfo = new Dictionary<string, string>()
                             {
                                 {"RemoveBrandingPack", "RemoveBrandingLicenseKey"},
                                 {"SubtitlesPack", "SubtitlesLicenseKey"},
                                 {"SuperSalePack", "SuperSalePackLicenseKey"},
                                 {"SuperSpeedPack", "SuperSpeedPackLicenseKey"},
                                 {"WebPack", "WebPackLicenseKey"},
                                 {"BusinessPack", "BusinessLicenseKey"},
                                 {"GoldPack", "LicenseKey"}
                             };
        }

        public IList<Pack> GetInstalledPacks()
        {
            _regedit.Open(false);
            // ToList runs the lazy query immediately, so every registry read happens before Close
            // is called.
            var installedPacks = _packsInfo.Select(packInfo => GetInstalledPack(packInfo.Key, packInfo.Value)).Where(installedPack => installedPack != null).ToList();
            _regedit.Close();
            return installedPacks;
        }

        private Pack GetInstalledPack(string packName, string licenseKeyString)
        {
            // A missing value is read as an empty string. A decoded key that is null, empty or
            // whitespace gives null, and the caller filters that out.
            var encryptedkey = _regedit.GetValue(licenseKeyString, string.Empty);
            var key = _dataProtector.DecodeString(encryptedkey, false);
            return string.IsNullOrWhiteSpace(key) ? null : new Pack(packName, key);
        }
    }
}
