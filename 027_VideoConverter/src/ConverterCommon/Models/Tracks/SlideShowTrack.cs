using System.Collections.Generic;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// Photos shown one after another, with an optional soundtrack.
    /// </summary>
    public class SlideShowTrack : Track
    {
        public List<string> ImageFileNameList { get; } = new List<string>();

        public string AudioFileName { get; set; }
    }
}
