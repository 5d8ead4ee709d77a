using System;

namespace Analytics.Events.FVC
{
    public class GiraffeGoldPackShowFormEvent : IEvent, IWizardSessionId
    {
        public GiraffeGoldPackShowFormEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
