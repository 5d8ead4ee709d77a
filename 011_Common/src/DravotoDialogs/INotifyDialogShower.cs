namespace Common.DravotoDialogs
{
    /// <summary>
    /// Shows one fixed notification.
    /// </summary>
    public interface INotifyDialogShower
    {
        void Show();
    }
}
