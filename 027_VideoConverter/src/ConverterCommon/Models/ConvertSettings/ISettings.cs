namespace ConverterCommon.Models.ConvertSettings
{
    public interface ISettings
    {
        string Format { get; }
    }
}
