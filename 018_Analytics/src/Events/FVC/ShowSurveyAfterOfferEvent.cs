namespace Analytics.Events.FVC
{
    public class ShowSurveyAfterOfferEvent : IEvent
    {
    }
}
