using System;

namespace Analytics.Events.FVC
{
    public class GiraffeWebPackShowFormEvent : IEvent, IWizardSessionId
    {
        public GiraffeWebPackShowFormEvent(Guid wizardSessionId = default)
        {
            WizardSessionId = wizardSessionId;
        }

        public Guid WizardSessionId { get; }
    }
}
