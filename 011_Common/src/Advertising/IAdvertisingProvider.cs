namespace Common.Advertising
{
    /// <summary>
    /// Decides whether an advertisement is shown.
    /// </summary>
    public interface IAdvertisingProvider
    {
        bool CheckShow();

        void Close();
    }
}
