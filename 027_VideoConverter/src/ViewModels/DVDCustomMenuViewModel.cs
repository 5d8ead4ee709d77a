using System.Collections.Generic;
using System.Windows;
using VideoConverter.Models;
using VideoConverter.Views;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// The DVD menu editor: the user picks a menu template, its own background and the disc title.
    /// </summary>
    public class DVDCustomMenuViewModel : ViewModelBase
    {
        public DVDCustomMenuViewModel(bool is4To3)
        {
        }

        public List<DVDMenuTemplate> Templates { get; private set; }

        public int TemplateIndex { get; set; }

        public string DiscName { get; set; }

        /// <summary>
        /// Shows the editor over the owner; true when the user confirmed, with the chosen template, its index and the title.
        /// </summary>
        public bool ShowDVDMenuProperties(List<DVDMenuTemplate> templates, int templateIndex, out DVDMenuTemplate template, out int newTemplateIndex,
            string discName, out string newDiscName, Window owner)
        {
            Templates = templates;
            TemplateIndex = templateIndex;
            DiscName = discName;
            bool confirmed = new DVDCustomMenuView { Owner = owner, DataContext = this }.ShowDialog() == true;
            template = Templates[TemplateIndex];
            newTemplateIndex = TemplateIndex;
            newDiscName = confirmed ? DiscName : discName;
            return confirmed;
        }
    }
}
