using System;

namespace Analytics.Events.FVC
{
    public class MegaPackFastSpringOneYearClickEvent : IEvent, IWizardSessionId
    {
        public MegaPackFastSpringOneYearClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
