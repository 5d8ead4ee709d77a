using System;

namespace Analytics.Events.FVC
{
    public class MegaPackPayPalUnlimitedClickEvent : IEvent, IWizardSessionId
    {
        public MegaPackPayPalUnlimitedClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
