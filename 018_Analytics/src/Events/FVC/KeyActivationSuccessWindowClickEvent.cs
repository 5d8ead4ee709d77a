namespace Analytics.Events.FVC
{
    public class KeyActivationSuccessWindowClickEvent : IEvent
    {
    }
}
