using System.Collections.Generic;
using System.Linq;
using Common.Presets;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The conversion presets the program knows, by group (MP4, WebM, DVD, ...).
    /// </summary>
    public static class Presets
    {
        private static readonly List<Preset> _presets = new List<Preset>();

        public static List<Preset> PresetsByGroup(string groupName)
        {
            return _presets.Where(p => p.GroupName == groupName).ToList();
        }

        public static IEnumerable<string> PresetGroupNames()
        {
            return _presets.Select(p => p.GroupName).Distinct();
        }
    }
}
