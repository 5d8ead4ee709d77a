namespace Common.Models
{
    /// <summary>
    /// A presenter whose window owner and data context are set before it is shown.
    /// </summary>
    public interface IBindablePresenter : IPresenter
    {
        object Owner { get; set; }

        object DataContext { get; set; }
    }
}
