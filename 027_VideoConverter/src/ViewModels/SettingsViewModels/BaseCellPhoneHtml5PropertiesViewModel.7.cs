/*
 * Declares, for video format settings, a size-bounded output that subclasses must supply: megabyte
 * limits, the size being edited, a display string for the output size and an index into a size
 * collection. The constructor forwards every argument to the base unchanged.
 */
using Common;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel
    {
        protected BaseCellPhoneHtml5PropertiesViewModel(FormatSettings settings, ConvertManager manager, Regedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider)
            : base(settings, manager, regedit, removeBrandingVisibilityProvider)
		{
		}

        public abstract long MaxSizeInMBytes { get; }

		public abstract long MinSizeInMBytes { get; }

		public abstract long EditedSizeInMBytes { get; set; }

        public abstract string OutputFileSize { get; }

        public abstract int SizeCollectionIndex { get; set; }
    }
}
