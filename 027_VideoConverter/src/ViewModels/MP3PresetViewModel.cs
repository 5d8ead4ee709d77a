using Common.Presets;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// A preset of the format chooser's list: it is its own entry there.
    /// </summary>
    public class MP3PresetViewModel : PresetViewModel, IFullInfoPresetModel
    {
        public MP3PresetViewModel(Preset preset)
            : base(preset)
        {
        }

        public string Size { get; set; }

        public override IFullInfoPresetModel FullInfo
        {
            get { return this; }
        }
    }
}
