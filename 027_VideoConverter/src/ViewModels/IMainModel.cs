namespace VideoConverter.ViewModels
{
    /// <summary>
    /// What the menus ask of the main window: installing the packs.
    /// </summary>
    public interface IMainModel
    {
        void InstallGoldPack(string source);

        void InstallSubtitlePack();

        void InstallSuperSpeedPack();
    }
}
