using Common.Presets;
using ConverterCommon.Models.ConvertSettings;

namespace VideoConverter.Models.ConvertSettings
{
    public interface IDiscSettings : ISettings
    {
        BurnActionEnum BurnAction { get; set; }

        string OutputDirectory { get; set; }

        string OutputPath { get; }

        Preset LoadPreset();
    }
}
