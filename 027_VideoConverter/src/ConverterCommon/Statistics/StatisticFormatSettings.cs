namespace ConverterCommon.Statistics
{
    /// <summary>
    /// The output format of a conversion as the statistics report it.
    /// </summary>
    public class StatisticFormatSettings
    {
        public StatisticFormatSettings(string format, int menuIndex, bool userBackground, string extension)
        {
            Format = format;
            MenuIndex = menuIndex;
            UserBackground = userBackground;
            Extension = extension;
        }

        public string Format { get; }
        public int MenuIndex { get; }
        public bool UserBackground { get; }
        public string Extension { get; }

        public override string ToString()
        {
            return Format + " (" + Extension + "), menu " + MenuIndex + (UserBackground ? ", user background" : string.Empty);
        }
    }
}
