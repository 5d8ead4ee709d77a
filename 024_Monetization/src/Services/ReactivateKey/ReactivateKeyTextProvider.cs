using Common;

namespace Monetization.Services.ReactivateKey
{
    /// <summary>
    /// Supplies the reactivation dialog texts from the QuavaLia resources. The failed text is
    /// used as a format string with the next activation date in placeholder 0.
    /// </summary>
    public class ReactivateKeyTextProvider : IReactivateKeyTextProvider
    {
        public string ReactivationButtonText
        {
            get { return QuavaLia.ReactivateButton; }
        }

        public string ReactivationSuccessTitleText
        {
            get { return QuavaLia.ReactivateSuccessTitle; }
        }

        public string ReactivationSuccessText
        {
            get { return QuavaLia.ReactivateSuccessText; }
        }

        public string ReactivationFailedTitleText
        {
            get { return QuavaLia.ReactivateFailedTitle; }
        }

        public string ReactivationFailedText
        {
            get { return QuavaLia.ReactivateFailedText; }
        }
    }
}
