/*
 * Creates a new LegacyPackWizard bound to the given InstallPackMainViewModel on each call, keeping
 * no state.
 */
namespace VideoConverter.ViewModels.Packs.Install.Wizard
{
    public class LegacyPackWizardFactory : ILegacyPackWizardFactory
    {
        public LegacyPackWizard Create(InstallPackMainViewModel installPackMainViewModel)
        {
            return new LegacyPackWizard(installPackMainViewModel);
        }
    }
}
