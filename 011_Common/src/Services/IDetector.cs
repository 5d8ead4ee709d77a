namespace Common.Services
{
    public interface IDetector
    {
        bool Detect();
    }
}
