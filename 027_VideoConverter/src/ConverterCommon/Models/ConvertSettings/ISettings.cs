using Common.Presets;

namespace ConverterCommon.Models.ConvertSettings
{
    public interface ISettings
    {
        string Format { get; }

        Preset LoadPreset();
    }
}
