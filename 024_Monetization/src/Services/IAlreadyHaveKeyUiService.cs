/*
 * Drives the already-have-key dialog. InitializeViewModel takes the text provider and the
 * IAlreadyHaveKeyResultHandler that receives the results; the other members show the dialog, close
 * it and pass in a KeyValidationResult.
 */
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.Services.TextProviders;

namespace Monetization.Services
{
    public interface IAlreadyHaveKeyUiService
    {
        void InitializeViewModel(IAlreadyHaveKeyTextProvider textProvider, IAlreadyHaveKeyResultHandler resultHandler);

        void ShowEnterKey();

        void CloseEnterKey();

        void ApplyKeyValidationResult(KeyValidationResult keyValidationResult);
    }
}
