using System.Collections.ObjectModel;
using System.Linq;
using Common.HowToDeserializer;
using Common.Tools.Web;

namespace VideoConverter.ViewModels.HowToMenu
{
    /// <summary>
    /// One how-to category of the Help menu with its links.
    /// </summary>
    public class HowToCategoryMenuItemViewModel : ViewModelBase
    {
        public HowToCategoryMenuItemViewModel(HowToCategory category, IUrlOpener urlOpener)
        {
            Header = category.Name;
            Items = new ObservableCollection<HowToMenuItemViewModel>(category.Items.Select(item => new HowToMenuItemViewModel(item, urlOpener)));
        }

        public string Header { get; }

        public ObservableCollection<HowToMenuItemViewModel> Items { get; }
    }
}
