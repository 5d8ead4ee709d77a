/*
 * Carries the messages shown while a license key is entered and checked. One constructor takes
 * every message. The other takes only the success message and fills the rest from resources
 * through constructor chaining.
 */
namespace Monetization.Services.TextProviders
{
    public class KeyValidationTextProvider : IKeyValidationTextProvider
    {
        public string KeyInstructionsText { get; }
        public string ThankYouText { get; }
        public string IllegalKeyText { get; }
        public string HasAlreadyBeenActivatedText { get; }
        public string HasAlreadyInstalledOnCurrentPcText { get; }
        public string UnsuccessfulCaseHandlingInstructionsText { get; }
        public string EnterKeyOrEmailText { get; }
        public string KeyHasExpiredText { get; }

        /// <summary>
        /// Values are stored as given, with no null checks and no placeholder substitution, and the
        /// properties are read-only afterwards.
        /// </summary>
        public KeyValidationTextProvider(
            string keyInstructionsText,
            string thankYouText,
            string illegalKeyText,
            string hasAlreadyBeenActivatedText,
            string hasAlreadyInstalledOnCurrentPcText, 
            string unsuccessfulCaseHandlingInstructionsText, 
            string enterKeyOrEmailText, 
            string keyHasExpiredText)
        {
            KeyInstructionsText = keyInstructionsText;
            ThankYouText = thankYouText;
            IllegalKeyText = illegalKeyText;
            HasAlreadyBeenActivatedText = hasAlreadyBeenActivatedText;
            HasAlreadyInstalledOnCurrentPcText = hasAlreadyInstalledOnCurrentPcText;
            UnsuccessfulCaseHandlingInstructionsText = unsuccessfulCaseHandlingInstructionsText;
            EnterKeyOrEmailText = enterKeyOrEmailText;
            KeyHasExpiredText = keyHasExpiredText;
        }

        /// <summary>
        /// Defaults are bound by parameter position: EmptyKeyMessage becomes KeyInstructionsText,
        /// validKeyMessage becomes ThankYouText, and the already-installed-on-this-PC message is
        /// left empty. This order must keep matching the full constructor's parameter list.
        /// </summary>
        public KeyValidationTextProvider(string validKeyMessage) : this(
            Resources.Monetization.EmptyKeyMessage,
            validKeyMessage,
            Resources.Monetization.IllegalKeyMessage,
            Resources.Monetization.AlreadyActivatedKeyMessage,
            string.Empty, 
            Resources.Monetization.UnsuccessfulCaseHandlingInstructionsMessage,
            Resources.Monetization.EnterKeyOrEmailMessage,
            Resources.Monetization.KeyHasExpiredText)
        {
        }
    }
}
