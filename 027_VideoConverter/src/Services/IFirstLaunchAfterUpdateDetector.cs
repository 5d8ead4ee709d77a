namespace VideoConverter.Services
{
    public interface IFirstLaunchAfterUpdateDetector
    {
        bool IsFirstLaunchAfterUpdate();
    }
}
