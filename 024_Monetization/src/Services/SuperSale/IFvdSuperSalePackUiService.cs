/*
 * Shows the Fvd super sale stages: offer, key entry, installed key and success dialog.
 * ExecuteInDisabledKeyEnterContext takes an Action to run, and the member set equals that of
 * IFvcSuperSalePackUiService.
 */
using System;
using Common.Tools;
using Monetization.ResultHandlers;

namespace Monetization.Services.SuperSale
{
    public interface IFvdSuperSalePackUiService
    {
        void InitializeViewModels(IOfferResultHandler handler, IEnterKeyResultHandler enterKeyHandler);

        void ShowOffer();
        void ShowEnterKey();
        void ShowEnterKeyInstalled(string key);

        void ApplyKeyValidationResult(KeyValidationResult keyValidationResult);

        void ShowSuccessDialog();
        void CloseEnterKey();

        void ExecuteInDisabledKeyEnterContext(Action action);
    }
}
