namespace ConverterCommon.Models
{
    /// <summary>
    /// A codec a preset group offers: its CUID, display name, file extension and whether a user preset may choose it.
    /// </summary>
    public class CodecProfileInGroup
    {
        public string CUID { get; set; }

        public string Name { get; set; }

        public string Extension { get; set; }

        public bool UserPresetEnable { get; set; }
    }
}
