using System;

namespace Analytics.Events.FAC
{
    public class InfinitePackPurchaseFormShowEvent : IEvent, IWizardSessionId
    {
        public InfinitePackPurchaseFormShowEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
