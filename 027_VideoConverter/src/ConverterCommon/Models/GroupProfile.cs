using System.Collections.Generic;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The codecs a preset group (MP4, WebM, ...) offers.
    /// </summary>
    public class GroupProfile
    {
        public string Name { get; set; }

        public List<CodecProfileInGroup> CodecProfiles { get; set; } = new List<CodecProfileInGroup>();
    }
}
