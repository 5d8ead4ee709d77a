namespace Monetization.Services.TextProviders
{
    /// <summary>
    /// Messages shown while a key is validated, one per result.
    /// </summary>
    public interface IKeyValidationTextProvider
    {
        // Key stage
        string KeyInstructionsText { get; }

        // first message
        string ThankYouText { get; }

        // Second message if in case of not used keys
        string IllegalKeyText  { get; }

        string HasAlreadyBeenActivatedText { get; }

        string HasAlreadyInstalledOnCurrentPcText { get; }

        // last message with suggestions to purchase new key
        string UnsuccessfulCaseHandlingInstructionsText { get; }

        string EnterKeyOrEmailText { get; }

        string KeyHasExpiredText { get; }
    }
}
