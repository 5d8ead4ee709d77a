using System;

namespace Analytics.Events.FVC
{
    public class WebPackPayPalClickEvent : IEvent, IWizardSessionId
    {
        public WebPackPayPalClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
