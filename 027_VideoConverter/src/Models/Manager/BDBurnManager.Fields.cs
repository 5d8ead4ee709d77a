using VideoConverter.Models.Converter;

namespace VideoConverter.Models.Manager
{
    public partial class BDBurnManager
    {
        private readonly BDSettings _BDSettings;

        public BDConverter Converter { get; set; }

        public bool DiscIsInput { get; set; }

        public ViewModels.SettingsViewModels.BDPropertiesViewModel ConvertPropertiesViewModel { get; set; }
    }
}
