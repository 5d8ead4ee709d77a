using System;

namespace Analytics.Events.FVC
{
    public class MegaPackPaddleOneYearClickEvent : IEvent, IWizardSessionId
    {
        public MegaPackPaddleOneYearClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
