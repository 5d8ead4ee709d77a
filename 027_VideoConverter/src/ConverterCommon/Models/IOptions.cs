using System.Globalization;
using Common.Advertising;

namespace ConverterCommon.Models
{
    public interface IOptions
    {
        string TempFolder { get; set; }
        CultureInfo CultureInfo { get; set; }
        string UserCulture { get; set; }
        bool UseCUDA { get; set; }
        bool UseDXVA { get; set; }
        bool AutoAcceleration { get; set; }
        bool IsPAL { get; set; }
        bool MakeAdultVideoHidden { get; set; }
        bool AutoCropEnabled { get; set; }
        string LicenseKey { get; set; }
        bool GoldPackActivated { get; set; }
        string BusinessLicenseKey { get; set; }
        string RemoveBrandingLicenseKey { get; set; }
        bool RemoveBrandingActivated { get; set; }
        string WebPackLicenseKey { get; set; }
        bool WebPackActivated { get; set; }
        string SuperSpeedPackLicenseKey { get; set; }
        bool SuperSpeedPackActivated { get; set; }
        string SuperSalePackLicenseKey { get; set; }
        bool SuperSalePackActivated { get; set; }
        string SubtitlesPackLicenseKey { get; set; }
        bool SubtitlesPackActivated { get; set; }
        int GoldPackAlreadyShownTimes { get; set; }
        int SubtitlesPackAlreadyShownTimes { get; set; }
        int SuperSaleAlreadyShownTimes { get; set; }
        int FeedbackAlreadyShownTimes { get; set; }
        IAdvertisingShowCounter GoldPackOnConversionWindowShowCounter { get; }
        IAdvertisingVersionProvider GoldPackOnConversionWindowVersionProvider { get; }
        IAdvertisingShowCounter SubtitlesPackOnConversionWindowShowCounter { get; }
        IAdvertisingVersionProvider SubtitlesPackOnConversionWindowVersionProvider { get; }
        void WriteToRegistry();
        void DeleteTempFolder();
    }
}
