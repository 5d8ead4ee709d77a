namespace ConverterCommon.Tools.Experiment.CustomWatermark
{
    public enum CustomWatermarkVariants
    {
        WithoutCustomWatermark,
        WithCustomWatermark
    }
}
