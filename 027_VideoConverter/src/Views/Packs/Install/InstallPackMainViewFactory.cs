/*
 * Creates the pack offer window through an IWindowFactory, binds it to the given data context and
 * assigns it an owner.
 */
using System.Windows;
using VideoConverter.Models.Packs;

namespace VideoConverter.Views.Packs.Install
{
    public class InstallPackMainViewFactory : IPackOfferViewFactory
    {
        private readonly IWindowFactory _windowFactory;

        public InstallPackMainViewFactory(IWindowFactory windowFactory)
        {
            _windowFactory = windowFactory;
        }

        public IPackOfferView Create(object ownerWindow, object dataContext)
        {   
            var window = _windowFactory.CreateWindow();
            window.DataContext = dataContext;
            // An owner that is null or is not a Window falls back to MainView._MainView.
            window.Owner = ownerWindow as Window ?? MainView._MainView;
            // The created window must implement IPackOfferView, or else this cast throws
            // InvalidCastException.
            return (IPackOfferView)window;
        }
    }
}
