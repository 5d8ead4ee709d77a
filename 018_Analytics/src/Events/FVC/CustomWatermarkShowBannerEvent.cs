namespace Analytics.Events.FVC
{
    public class CustomWatermarkShowBannerEvent : IEvent
    {
    }
}
