namespace Analytics.UserBehaviour
{
    public interface IElapsedTimer
    {
        long GetElapsedMillis();
    }
}
