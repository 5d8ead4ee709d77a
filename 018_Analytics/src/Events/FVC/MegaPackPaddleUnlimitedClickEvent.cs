using System;

namespace Analytics.Events.FVC
{
    public class MegaPackPaddleUnlimitedClickEvent : IEvent, IWizardSessionId
    {
        public MegaPackPaddleUnlimitedClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
