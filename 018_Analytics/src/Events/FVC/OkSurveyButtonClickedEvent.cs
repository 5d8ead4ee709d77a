namespace Analytics.Events.FVC
{
    public class OkSurveyButtonClickedEvent : IEvent
    {
        public OkSurveyButtonClickedEvent(string selectedVariant)
        {
            SelectedVariant = selectedVariant;
        }

        public string SelectedVariant { get; }
    }
}
