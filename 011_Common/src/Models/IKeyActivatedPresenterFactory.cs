namespace Common.Models
{
    public interface IKeyActivatedPresenterFactory
    {
        IKeyActivatedPresenter Create();
    }
}
