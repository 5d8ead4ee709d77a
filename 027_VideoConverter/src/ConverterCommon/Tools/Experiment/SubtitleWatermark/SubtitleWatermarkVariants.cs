namespace ConverterCommon.Tools.Experiment.SubtitleWatermark
{
    public enum SubtitleWatermarkVariants
    {
        NoWatermark,
        CornerTwo,
        DiagonalTwo,
        CenterThree,
        BlinkCenterThree
    }
}
