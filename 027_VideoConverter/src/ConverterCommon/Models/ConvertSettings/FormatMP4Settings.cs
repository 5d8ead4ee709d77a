namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Settings of the Apple devices' MP4 format, and MP3's (the project saves and restores both through them): MP3's presets
    /// while MP3 is the chosen format. A finished output can be added to iTunes (kept in the registry).
    /// </summary>
    public class FormatMP4Settings : FormatSettings
    {
        public const string ExportToiTunesString = @"ExportToiTunes";

        public FormatMP4Settings() : base("Apple")
        {
            ReadFromRegistry();
            System.AppDomain.CurrentDomain.ProcessExit += (sender, args) => WriteToRegistry();
        }

        ~FormatMP4Settings()
        {
            WriteToRegistry();
        }

        public bool ExportToiTunes { get; set; }

        public override string GroupName => CurrentFormat == "MP3" ? "MP3" : base.GroupName;

        public override string Format => GroupName;

        void ReadFromRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(false);
                ExportToiTunes = Regedit.GetValue(ExportToiTunesString, false);
                Regedit.Close();
            }
        }

        void WriteToRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(true);
                Regedit.SetValue(ExportToiTunesString, ExportToiTunes);
                Regedit.Close();
            }
        }
    }
}
