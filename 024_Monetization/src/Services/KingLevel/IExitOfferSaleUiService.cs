/*
 * Shows the exit offer stages to the handlers given to InitializeViewModels. Its other members all
 * appear in IPackSaleUiService, which adds the barrier, gift, survey and discount stages.
 */
using Common.Tools;
using Monetization.ResultHandlers;

namespace Monetization.Services.KingLevel
{
    public interface IExitOfferSaleUiService
    {
        void InitializeViewModels(IOfferResultHandler handler, IEnterKeyResultHandler enterKeyHandler);

        void ShowOffer();
        void ShowEnterKey();
        void ShowWaitingKey();
        void ShowReceivedKey(string key);
        void ShowEnterKeyInstalled(string key);

        void ApplyKeyValidationResult(KeyValidationResult keyValidationResult);

        void ShowSuccessDialog();
        void CloseEnterKey();
    }
}
