using System;

namespace Analytics.Events.FVC
{
    public class WebPackFastspringClickEvent : IEvent, IWizardSessionId
    {
        public WebPackFastspringClickEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
