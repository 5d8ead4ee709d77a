using WelroTo;

namespace VideoConverter.Models.ConvertSettings
{
    public interface IDVDSettings : IDiscSettings
    {
        FormatCodecVideo VideoFormat { get; }
    }
}
