/*
 * Holds event category strings; the exact text, spaces and case included, is the category value
 * itself.
 */
namespace GAnalytics.GAnalytics
{
    /// <summary>
    /// Non-static but holds only constants, read as GATrackingCategories.Name.
    /// </summary>
    public class GATrackingCategories
    {

        public const string PremiumPack = "Premium Pack";
        public const string ExitPopup = "Exit Popup";
        public const string SpeedOptionPremiumPack = "Speed Option Premium Pack";

        public const string FvdUseStat = "FVD use stat";

        public const string DownloadBanner = "Download banner";

        public const string PremiumConversion = "Premium Conversion";
        public const string SuperSalePack = "Super Sale";
        public const string OpenFvd = "Open FVD";
    }
    
}
