namespace Common.ViewModels
{
    /// <summary>
    /// Marks a view model that a navigator can show.
    /// </summary>
    public interface IViewModelBase
    {
    }
}
