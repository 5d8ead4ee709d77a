/*
 * Texts for the pack purchase forms: the header and body, duration labels, PayPal and FastSpring
 * button captions, and reactivation success and failure messages, plus the inherited
 * installed-window texts.
 */
namespace Monetization.Services
{
    public interface IPackFormsTextProvider: IPackInstalledTextProvider
    {
        string PurchaseBodyTopText { get; }
        string PurchaseHeader { get; }
        string PurchaseBodyBottom { get; }
        string PackDurationOneYearText { get; }
        string PackDurationUnlimitedText { get; }
        string PayPalButtonText { get; }
        string FastspringButtonText { get; }
        string ReactivationButtonText { get; }
        string ReactivationSuccessTitleText { get; }
        string ReactivationSuccessText { get; }
        string ReactivationFailedTitleText { get; }
        string ReactivationFailedText { get; }
    }

    /// <summary>
    /// Base interface that IPackFormsTextProvider extends, usable on its own for the pack installed
    /// window.
    /// </summary>
    public interface IPackInstalledTextProvider
    {
        string PackInstalledWindowTitle { get; }
        string PackInstalledWindowText { get; }
        string PackInstalledButtonText { get; }
    }
}
