using Common.Presets;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// A preset of the format chooser's list: it is its own entry there.
    /// </summary>
    public class VideoPresetViewModel : PresetViewModel, IFullInfoPresetModel
    {
        public VideoPresetViewModel(Preset preset)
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
