/*
 * Survey step shown after an offer, which reports only the OK click.
 */
namespace Monetization.ViewModels
{
    public interface ISurveyAfterOfferViewModel : IViewModelWithVisibility
    {
        event System.Action OkSurveyClicked;
    }
}
