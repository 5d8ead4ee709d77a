namespace VideoConverter.Models.Manager
{
    public partial class DVDBurnManager
    {
        private readonly DVDSettings _DVDSettings;

        public DVDConverter Converter { get; set; }

        public bool DiscIsInput { get; set; }

        public ViewModels.DVDPropertiesViewModel ConvertPropertiesViewModel { get; set; }
    }
}
