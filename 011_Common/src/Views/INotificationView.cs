namespace Common.Views
{
    /// <summary>
    /// Marks a window that pops up as a notification.
    /// </summary>
    public interface INotificationView
    {
    }
}
