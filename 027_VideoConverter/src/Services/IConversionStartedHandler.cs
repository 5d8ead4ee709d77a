namespace VideoConverter.Services
{
    public interface IConversionStartedHandler
    {
        void HandleConversionStarted();
    }
}
