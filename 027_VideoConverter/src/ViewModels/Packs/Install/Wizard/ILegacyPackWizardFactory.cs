namespace VideoConverter.ViewModels.Packs.Install.Wizard
{
    public interface ILegacyPackWizardFactory
    {
        LegacyPackWizard Create(InstallPackMainViewModel installPackMainViewModel);
    }
}
