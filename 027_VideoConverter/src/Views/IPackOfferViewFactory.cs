namespace VideoConverter.Views
{
    public interface IPackOfferViewFactory
    {
        IPackOfferView Create(object ownerWindow, object dataContext);
    }
}
