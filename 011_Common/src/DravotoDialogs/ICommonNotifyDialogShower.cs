namespace Common.DravotoDialogs
{
    /// <summary>
    /// Shows the notification that suits a licence key.
    /// </summary>
    public interface ICommonNotifyDialogShower
    {
        void Show(string key);
    }
}
