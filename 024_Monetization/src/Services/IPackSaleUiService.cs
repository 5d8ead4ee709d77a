/*
 * Shows and closes the pack sale dialogs. InitializeViewModels hands over the offer, enter-key and
 * survey handlers that receive user choices, whereas the barrier and gift methods take their view
 * model and handler on each call. The Show methods move between stages, and
 * ApplyKeyValidationResult reports key checks.
 */
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.ViewModels;

namespace Monetization.Services
{
    public interface IPackSaleUiService
    {
        void InitializeViewModels(IOfferResultHandler handler, IEnterKeyResultHandler enterKeyHandler, ISurveyHandler surveyHandler);

        void ShowBarrier(IBarrierViewModel barierViewModel, IBarrierHandler handler);
        void ShowGift(IGiftViewModel giftViewModel, IGiftHandler handler);

        void ShowOffer();
        void ShowSurveyAfterOffer();
        void ShowDiscountOffer();
        void ShowEnterKey();
        void ShowWaitingKey();
        void ShowReceivedKey(string key);
        void ShowEnterKeyInstalled(string key);

        void ApplyKeyValidationResult(KeyValidationResult keyValidationResult);

        void CloseBarrier(IBarrierViewModel barrierViewModel);
        void CloseGift(IGiftViewModel giftViewModel);
        void ShowSuccessDialog();
        void CloseEnterKey();

        void ExecuteInDisabledKeyEnterContext(System.Action action);
    }
}
