namespace ProductUpdater.Tools
{
    public interface IPeephole
    {
        void WriteLine(string message);
    }
}
