/*
 * Texts for the key entry flow: instructions, a thank-you text, and one message per validation
 * outcome. The outcomes are an illegal key, an already activated key, a key already installed on
 * this PC and an expired key.
 */
namespace Monetization.Services
{
    public interface IKeyValidationTextProvider
    {
        string KeyInstructionsText { get; }
        string ThankYouText { get; }
        string IllegalKeyText { get; }
        string HasAlreadyBeenActivatedText { get; }
        string HasAlreadyInstalledOnCurrentPcText { get; }
        string UnsuccessfulCaseHandlingInstructionsText { get; }
        string EnterKeyOrEmailText { get; }
        string KeyHasExpiredText { get; }
    }
}
