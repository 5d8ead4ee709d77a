/*
 * Checkout wizard begun by Start that handles already-have-key results and raises Completed.
 */
using Monetization.ResultHandlers;

namespace Monetization.Wizards
{
    public interface IOneClickToCheckoutSellingWizard : IAlreadyHaveKeyResultHandler
    {
        void Start();
        event System.Action Completed;
    }
}
