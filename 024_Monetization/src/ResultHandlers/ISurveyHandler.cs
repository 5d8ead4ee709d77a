/*
 * Receives the OK result of the survey shown after an offer.
 */
namespace Monetization.ResultHandlers
{
    public interface ISurveyHandler
    {
        void HandleOk();
    }
}
