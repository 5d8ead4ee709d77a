using Common.Presets;

namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Settings of a format converted by preset.
    /// </summary>
    public abstract class ConvertSettings : SettingsBase
    {
        public abstract Preset Preset { get; }

        public virtual int PresetIndex { get; set; }

        public override Preset LoadPreset()
        {
            return Preset;
        }
    }
}
