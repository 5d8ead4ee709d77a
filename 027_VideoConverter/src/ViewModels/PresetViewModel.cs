using Common.Presets;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// A preset in a format dialog's preset list.
    /// </summary>
    public abstract class PresetViewModel
    {
        protected PresetViewModel(Preset preset)
        {
            Preset = preset;
        }

        public Preset Preset { get; }

        public string Name
        {
            get { return Preset.Name; }
        }

        public bool IsUserPreset { get; protected set; }

        /// <summary>
        /// The preset's entry in the format chooser's list; null where the dialog shows none.
        /// </summary>
        public virtual IFullInfoPresetModel FullInfo
        {
            get { return null; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
