using System;

namespace Analytics.Events.FVC
{
    public class SuperSalePackShowOfferEvent : IEvent, IWizardSessionId
    {
        public SuperSalePackShowOfferEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
