using System;

namespace Analytics
{
    /// <summary>
    /// Events of one purchase wizard share the id, so a sender can report them once per wizard.
    /// </summary>
    public interface IWizardSessionId
    {
        Guid WizardSessionId { get; }
    }
}
