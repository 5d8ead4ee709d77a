using Common.Presets;

namespace VideoConverter.ViewModels
{
    public class HTML5PresetViewModel : PresetViewModel
    {
        public HTML5PresetViewModel(Preset preset)
            : base(preset)
        {
        }
    }
}
