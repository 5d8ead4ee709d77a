/*
 * Wizard contract that combines the offer, close and enter-key result handlers with Start,
 * ShowEnterKeyInstalled and a Completed event, plus a factory for it.
 */
namespace Monetization.Wizards
{
    public interface IMegaPackSellingWizard : ResultHandlers.IOfferResultHandler, ResultHandlers.ICloseHandler,
        ResultHandlers.IEnterKeyResultHandler
    {
        void Start();

        void ShowEnterKeyInstalled();

        event System.Action Completed;
    }

    public interface IMegaPackSellingWizardFactory
    {
        IMegaPackSellingWizard CreateInstance();
    }
}
