using System;

namespace Analytics.Events.FVC
{
    public class MegaPackShowWizardEvent : IEvent, IWizardSessionId
    {
        public MegaPackShowWizardEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
