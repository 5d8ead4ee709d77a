using System;

namespace Analytics.Events.FVC
{
    public class GiraffeWebPackPayPalClickEvent : IEvent, IWizardSessionId
    {
        public GiraffeWebPackPayPalClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
