using System;
using System.Globalization;
using System.IO;
using Common.Advertising;
using Common.Tools;
using NLog;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The converter's options, read from and written back to the program's registry key. The last
    /// one created is Instance.
    /// </summary>
    public class Options : IOptions
    {
        /// <summary>
        /// The Subtitles Pack's key and the Remove Branding pack's activation are kept under the names the migration tool writes; every licence
        /// key is kept DPAPI-protected, as it writes them.
        /// </summary>
        private const string SubtitlesLicenseKeyName = "SubtitlesLicenseKey";
        private const string RemoveBrandingActivatedName = "RemoveBrandingPackActivated";
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IRegedit _regedit;

        public Options(IRegedit regedit)
        {
            _regedit = regedit;
            ReadFromRegistry();
            Instance = this;
        }

        public static Options Instance { get; private set; }

        public string TempFolder { get; set; }
        public CultureInfo CultureInfo { get; set; }
        public string UserCulture { get; set; }
        public bool UseCUDA { get; set; }
        public bool UseDXVA { get; set; }
        public bool AutoAcceleration { get; set; }
        public bool IsPAL { get; set; }
        public bool MakeAdultVideoHidden { get; set; }
        public bool AutoCropEnabled { get; set; }
        public string LicenseKey { get; set; }
        public bool GoldPackActivated { get; set; }
        public string BusinessLicenseKey { get; set; }
        public string RemoveBrandingLicenseKey { get; set; }
        public bool RemoveBrandingActivated { get; set; }
        public string WebPackLicenseKey { get; set; }
        public bool WebPackActivated { get; set; }
        public string SuperSpeedPackLicenseKey { get; set; }
        public bool SuperSpeedPackActivated { get; set; }
        public string SuperSalePackLicenseKey { get; set; }
        public bool SuperSalePackActivated { get; set; }
        public string SubtitlesPackLicenseKey { get; set; }
        public bool SubtitlesPackActivated { get; set; }
        public int GoldPackAlreadyShownTimes { get; set; }
        public int SubtitlesPackAlreadyShownTimes { get; set; }
        public int SuperSaleAlreadyShownTimes { get; set; }
        public int FeedbackAlreadyShownTimes { get; set; }
        public IAdvertisingShowCounter GoldPackOnConversionWindowShowCounter => new AdvertisingShowCounter(_regedit, nameof(GoldPackOnConversionWindowShowCounter));
        public IAdvertisingVersionProvider GoldPackOnConversionWindowVersionProvider => new AdvertisingVersionProvider(_regedit, nameof(GoldPackOnConversionWindowVersionProvider));
        public IAdvertisingShowCounter SubtitlesPackOnConversionWindowShowCounter => new AdvertisingShowCounter(_regedit, nameof(SubtitlesPackOnConversionWindowShowCounter));
        public IAdvertisingVersionProvider SubtitlesPackOnConversionWindowVersionProvider => new AdvertisingVersionProvider(_regedit, nameof(SubtitlesPackOnConversionWindowVersionProvider));

        private void ReadFromRegistry()
        {
            TempFolder = _regedit.GetValue(nameof(TempFolder), Path.GetTempPath());
            UserCulture = _regedit.GetValue(nameof(UserCulture), string.Empty);
            CultureInfo = string.IsNullOrWhiteSpace(UserCulture) ? CultureInfo.CurrentUICulture : new CultureInfo(UserCulture);
            UseCUDA = _regedit.GetValue(nameof(UseCUDA), false);
            UseDXVA = _regedit.GetValue(nameof(UseDXVA), false);
            AutoAcceleration = _regedit.GetValue(nameof(AutoAcceleration), true);
            IsPAL = _regedit.GetValue(nameof(IsPAL), false);
            MakeAdultVideoHidden = _regedit.GetValue(nameof(MakeAdultVideoHidden), true);
            AutoCropEnabled = _regedit.GetValue(nameof(AutoCropEnabled), false);
            LicenseKey = DataProtection.DecodeString(_regedit.GetValue(nameof(LicenseKey), string.Empty));
            GoldPackActivated = _regedit.GetValue(nameof(GoldPackActivated), false);
            BusinessLicenseKey = DataProtection.DecodeString(_regedit.GetValue(nameof(BusinessLicenseKey), string.Empty));
            RemoveBrandingLicenseKey = DataProtection.DecodeString(_regedit.GetValue(nameof(RemoveBrandingLicenseKey), string.Empty));
            RemoveBrandingActivated = _regedit.GetValue(RemoveBrandingActivatedName, false);
            WebPackLicenseKey = DataProtection.DecodeString(_regedit.GetValue(nameof(WebPackLicenseKey), string.Empty));
            WebPackActivated = _regedit.GetValue(nameof(WebPackActivated), false);
            SuperSpeedPackLicenseKey = DataProtection.DecodeString(_regedit.GetValue(nameof(SuperSpeedPackLicenseKey), string.Empty));
            SuperSpeedPackActivated = _regedit.GetValue(nameof(SuperSpeedPackActivated), false);
            SuperSalePackLicenseKey = DataProtection.DecodeString(_regedit.GetValue(nameof(SuperSalePackLicenseKey), string.Empty));
            SuperSalePackActivated = _regedit.GetValue(nameof(SuperSalePackActivated), false);
            SubtitlesPackLicenseKey = DataProtection.DecodeString(_regedit.GetValue(SubtitlesLicenseKeyName, string.Empty));
            SubtitlesPackActivated = _regedit.GetValue(nameof(SubtitlesPackActivated), false);
            GoldPackAlreadyShownTimes = _regedit.GetValue(nameof(GoldPackAlreadyShownTimes), 0);
            SubtitlesPackAlreadyShownTimes = _regedit.GetValue(nameof(SubtitlesPackAlreadyShownTimes), 0);
            SuperSaleAlreadyShownTimes = _regedit.GetValue(nameof(SuperSaleAlreadyShownTimes), 0);
            FeedbackAlreadyShownTimes = _regedit.GetValue(nameof(FeedbackAlreadyShownTimes), 0);
        }

        public void WriteToRegistry()
        {
            _regedit.SetValue(nameof(UserCulture), UserCulture ?? string.Empty);
            _regedit.SetValue(nameof(UseCUDA), UseCUDA);
            _regedit.SetValue(nameof(UseDXVA), UseDXVA);
            _regedit.SetValue(nameof(AutoAcceleration), AutoAcceleration);
            _regedit.SetValue(nameof(IsPAL), IsPAL);
            _regedit.SetValue(nameof(MakeAdultVideoHidden), MakeAdultVideoHidden);
            _regedit.SetValue(nameof(AutoCropEnabled), AutoCropEnabled);
            _regedit.SetValue(nameof(LicenseKey), DataProtection.EncodeString(LicenseKey));
            _regedit.SetValue(nameof(GoldPackActivated), GoldPackActivated);
            _regedit.SetValue(nameof(BusinessLicenseKey), DataProtection.EncodeString(BusinessLicenseKey));
            _regedit.SetValue(nameof(RemoveBrandingLicenseKey), DataProtection.EncodeString(RemoveBrandingLicenseKey));
            _regedit.SetValue(RemoveBrandingActivatedName, RemoveBrandingActivated);
            _regedit.SetValue(nameof(WebPackLicenseKey), DataProtection.EncodeString(WebPackLicenseKey));
            _regedit.SetValue(nameof(WebPackActivated), WebPackActivated);
            _regedit.SetValue(nameof(SuperSpeedPackLicenseKey), DataProtection.EncodeString(SuperSpeedPackLicenseKey));
            _regedit.SetValue(nameof(SuperSpeedPackActivated), SuperSpeedPackActivated);
            _regedit.SetValue(nameof(SuperSalePackLicenseKey), DataProtection.EncodeString(SuperSalePackLicenseKey));
            _regedit.SetValue(nameof(SuperSalePackActivated), SuperSalePackActivated);
            _regedit.SetValue(SubtitlesLicenseKeyName, DataProtection.EncodeString(SubtitlesPackLicenseKey));
            _regedit.SetValue(nameof(SubtitlesPackActivated), SubtitlesPackActivated);
            _regedit.SetValue(nameof(GoldPackAlreadyShownTimes), GoldPackAlreadyShownTimes);
            _regedit.SetValue(nameof(SubtitlesPackAlreadyShownTimes), SubtitlesPackAlreadyShownTimes);
            _regedit.SetValue(nameof(SuperSaleAlreadyShownTimes), SuperSaleAlreadyShownTimes);
            _regedit.SetValue(nameof(FeedbackAlreadyShownTimes), FeedbackAlreadyShownTimes);
        }

        /// <summary>
        /// Removes the job's temporary folder with everything in it; a folder still in use is left.
        /// </summary>
        public void DeleteTempFolder()
        {
            try
            {
                if (!string.IsNullOrEmpty(TempFolder) && Directory.Exists(TempFolder) && TempFolder != Path.GetTempPath())
                    Directory.Delete(TempFolder, true);
            }
            catch (Exception e)
            {
                _logger.WarnException("DeleteTempFolder failed", e);
            }
        }
    }
}
