using System;

namespace Analytics.Events.FVC
{
    public class WebPackShowOfferEvent : IEvent, IWizardSessionId
    {
        public WebPackShowOfferEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
