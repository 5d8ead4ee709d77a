namespace Common.Advertising
{
    /// <summary>
    /// Counts how often an advertisement was shown.
    /// </summary>
    public interface IAdvertisingShowCounter
    {
        bool IsShowsLessThan(int count);

        void Increment();

        void Delete();
    }
}
