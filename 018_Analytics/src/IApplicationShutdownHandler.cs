namespace Analytics
{
    public interface IApplicationShutdownHandler
    {
        void HandleApplicationShutdown();
    }
}
