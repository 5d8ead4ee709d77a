using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Converter
{
    public partial class HTML5Converter
    {
        private const string HTML5ConverterString = "HTML5Converter";
        private HTML5Settings _settings;
    }
}
