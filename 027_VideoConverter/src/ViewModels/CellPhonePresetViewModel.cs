using Common.Presets;

namespace VideoConverter.ViewModels
{
    public class CellPhonePresetViewModel : PresetViewModel
    {
        public CellPhonePresetViewModel(Preset preset)
            : base(preset)
        {
        }
    }
}
