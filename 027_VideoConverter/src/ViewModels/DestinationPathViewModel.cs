/*
 * Represents one entry in the disc-destination list: its type, its path and an icon chosen by
 * type. FolderPath and ISOPath entries get a left indent. Changing IsSelected raises a change for
 * ElementMargin, so the view re-reads the margin.
 */
using System.Drawing;
using System.Windows;
using Common;
using Common.Presets;
using VideoConverter.Properties;

namespace VideoConverter.ViewModels
{
    public class DestinationPathViewModel : ViewModelBase
    {
        public enum DestinationPathType { Drive, FolderPath, ISOPath, SaveToFolder, CreateISO }

        private bool _isSelected;
        private const string ElementMarginString = "ElementMargin";

        public DestinationPathType DestinationType { get; private set; }
        public string DestinationPathToForm
        {
            get
            {
                // In WPF labels a single underscore marks an access key, so each underscore is
                // doubled to display literally: "a_b" becomes "a__b". Null stays null.
                return DestinationPath == null ? null : DestinationPath.Replace("_", "__");
            }
        }
        public string DestinationPath{ get; set;}
        public Bitmap Icon { get; private set; }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(ElementMarginString);
            }
        }
        public Thickness ElementMargin
        {
            get
            {
                // A 20-unit left indent for FolderPath and ISOPath entries only; every other type
                // gets no margin.
                if (DestinationType == DestinationPathType.ISOPath || DestinationType == DestinationPathType.FolderPath)
                {
                    return new Thickness(20, 0, 0, 0);
                }
                return new Thickness(0);
            }
        }

        public DestinationPathViewModel(DestinationPathType destinationType, string path)
        {
            DestinationPath = path;
            DestinationType = destinationType;
            // Each enum value has its own icon; a value outside these cases leaves Icon null.
            switch (destinationType)
            {
                case DestinationPathType.Drive:
                    Icon = Resources.cddvdbd;
                    break;
                case DestinationPathType.FolderPath:
                    Icon = Resources.hdd;
                    break;
                case DestinationPathType.ISOPath:
                    Icon = Resources.iso;
                    break;
                case DestinationPathType.SaveToFolder:
                    Icon = Resources.hdd_;
                    break;
                case DestinationPathType.CreateISO:
                    Icon = Resources.iso_;
                    break;
            }
        }
        /// <summary>
        /// Returns the raw path, without the underscore doubling used by DestinationPathToForm.
        /// </summary>
        public override string ToString()
        {
            return DestinationPath;
        }
    }
}
