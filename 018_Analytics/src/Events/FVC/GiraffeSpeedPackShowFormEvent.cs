namespace Analytics.Events.FVC
{
    public class GiraffeSpeedPackShowFormEvent : IEvent
    {
    }
}
