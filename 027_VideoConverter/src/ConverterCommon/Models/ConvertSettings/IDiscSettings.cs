using ConverterCommon.Models.ConvertSettings;

namespace VideoConverter.Models.ConvertSettings
{
    public interface IDiscSettings : ISettings
    {
    }
}
