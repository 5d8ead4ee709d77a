namespace Analytics.Events.FVC.NewDesignRemoveBranding
{
    public class FvcNewDesignRbShowPropertiesEvent : IEvent
    {
        public FvcNewDesignRbShowPropertiesEvent(bool isExperimentEnabled)
        {
            IsExperimentEnabled = isExperimentEnabled;
        }

        public bool IsExperimentEnabled { get; }
    }
}
