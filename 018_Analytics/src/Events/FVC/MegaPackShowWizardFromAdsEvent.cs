using System;

namespace Analytics.Events.FVC
{
    public class MegaPackShowWizardFromAdsEvent : IEvent, IWizardSessionId
    {
        public MegaPackShowWizardFromAdsEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
