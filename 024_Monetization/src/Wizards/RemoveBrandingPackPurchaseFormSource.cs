/*
 * Lists the places in the app from which the remove-branding purchase form can be opened.
 */
namespace Monetization.Wizards
{
    public enum RemoveBrandingPackPurchaseFormSource
    {
        FromMenu,
        FromOutputProperties,
        FromPopupNotification,
        FromAfterConversionPopup,
        FromPlayerAfterConversion,
        FromConversion,
        FromUnlockPresets,
    }
}
