/*
 * Infinite pack wizard that handles offer, close, enter-key and barrier results. It can start with
 * or without the barrier or show the key-installed step.
 */
using Monetization.Packs;
using Monetization.ResultHandlers;

namespace Monetization.Wizards
{
    public interface IInfinitePackSellingWizard : IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IBarrierHandler
    {
        void StartWithoutBarrier();

        void Start();
        void ShowEnterKeyInstalled();

        event System.Action Completed;
    }
}
