/*
 * Supplies the texts of the dialog for entering an existing license key, and because it also
 * implements IKeyValidationTextProvider, the same object can serve the key-check messages. Every
 * text except the thank-you message is stored as given. The thank-you message is rebuilt from its
 * template on each read, using the pack name that is set afterwards.
 */
namespace Monetization.Services.TextProviders
{
    public class AlreadyHaveKeyTextProvider : IAlreadyHaveKeyTextProvider, IKeyValidationTextProvider
    {
        private readonly string _thankYouText;

        public AlreadyHaveKeyTextProvider(string title, string keyInstructionsText, string thankYouText, string illegalKeyText,
            string hasAlreadyBeenActivatedText, string hasAlreadInstalledOnCurrentPcText, 
            string unsuccessfulCaseHandlingInstructionsText, string enterKeyOrEmailText, string keyHasExpiredText)
        {
            Title = title;
            KeyInstructionsText = keyInstructionsText;
            _thankYouText = thankYouText;
            IllegalKeyText = illegalKeyText;
            HasAlreadyBeenActivatedText = hasAlreadyBeenActivatedText;
            HasAlreadyInstalledOnCurrentPcText = hasAlreadInstalledOnCurrentPcText;
            UnsuccessfulCaseHandlingInstructionsText = unsuccessfulCaseHandlingInstructionsText;
            EnterKeyOrEmailText = enterKeyOrEmailText;
            KeyHasExpiredText = keyHasExpiredText;
        }

        public string PackName { get; set; }
        public string Title { get; }
        public string KeyInstructionsText { get; }

        /// <summary>
        /// Computed on every read, so PackName must be set before this text is shown. Every
        /// %PackName% is replaced, and a null PackName removes the placeholder.
        /// </summary>
        public string ThankYouText => _thankYouText.Replace("%PackName%", PackName);

        public string IllegalKeyText { get; }

        public string HasAlreadyBeenActivatedText { get; }

        public string HasAlreadyInstalledOnCurrentPcText { get; }

        public string UnsuccessfulCaseHandlingInstructionsText { get; }

        public string EnterKeyOrEmailText { get; }

        public string KeyHasExpiredText { get; }
    }
}
