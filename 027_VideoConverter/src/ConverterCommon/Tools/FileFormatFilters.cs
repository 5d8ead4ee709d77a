namespace ConverterCommon.Tools
{
    /// <summary>
    /// Filters of the open-file dialogs.
    /// </summary>
    public static class FileFormatFilters
    {
        public const string Audio = "Audio|*.mp3;*.wav;*.wma;*.aac;*.m4a;*.ogg;*.flac;*.ac3";
    }
}
