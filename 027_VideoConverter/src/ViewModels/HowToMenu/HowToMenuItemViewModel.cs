using System;
using System.Windows.Input;
using Common.HowToDeserializer;
using Common.Tools.Web;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.HowToMenu
{
    /// <summary>
    /// One how-to link of the Help menu: the command opens its page.
    /// </summary>
    public class HowToMenuItemViewModel : ViewModelBase
    {
        private readonly HowToItem _item;
        private readonly IUrlOpener _urlOpener;
        private ICommand _openCommand;

        public HowToMenuItemViewModel(HowToItem item, IUrlOpener urlOpener)
        {
            _item = item;
            _urlOpener = urlOpener;
        }

        public string Header => _item.Name;

        public ICommand OpenCommand => _openCommand ?? (_openCommand = new DelegateCommand(() => _urlOpener.OpenUrl(new Uri(_item.Url))));
    }
}
