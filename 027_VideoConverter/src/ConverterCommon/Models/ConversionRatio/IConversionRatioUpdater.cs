namespace ConverterCommon.Models.ConversionRatio
{
    public interface IConversionRatioUpdater
    {
    }
}
