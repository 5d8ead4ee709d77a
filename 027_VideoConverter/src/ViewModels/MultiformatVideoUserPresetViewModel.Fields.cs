using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace VideoConverter.ViewModels
{
    internal partial class MultiformatVideoUserPresetViewModel
    {
        /// <summary>
        /// One tab per file extension of the preset's group.
        /// </summary>
        public ObservableCollection<TabItem> VideoFormatTypeTabCollection { get; set; }
    }
}
