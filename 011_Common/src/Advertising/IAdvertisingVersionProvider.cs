namespace Common.Advertising
{
    /// <summary>
    /// The version of the advertisement last seen, kept between runs.
    /// </summary>
    public interface IAdvertisingVersionProvider
    {
        bool IsLess(int version);

        void Update(int version);

        void Save();
    }
}
