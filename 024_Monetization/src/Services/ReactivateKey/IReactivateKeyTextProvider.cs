/*
 * Texts for key reactivation: the button label, plus a title and body text for success and another
 * pair for failure.
 */
namespace Monetization.Services.ReactivateKey
{
    public interface IReactivateKeyTextProvider
    {
        string ReactivationButtonText { get; }
        string ReactivationSuccessTitleText { get; }
        string ReactivationSuccessText { get; }

        string ReactivationFailedTitleText { get; }
        string ReactivationFailedText { get; }
    }
}
