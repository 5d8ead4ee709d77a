namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Settings of the MP4 (Apple devices) format; a finished output can be added to iTunes.
    /// </summary>
    public class FormatMP4Settings : FormatSettings
    {
        public FormatMP4Settings() : base("MP4")
        {
        }

        public bool ExportToiTunes { get; set; }
    }
}
