using System.Collections.Generic;
using System.IO;
using Common.Presets;

namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Settings of a file format: its preset group, the chosen preset and where the output goes.
    /// </summary>
    public class FormatSettings : ConvertSettings
    {
        private string _outputDirectory;

        public FormatSettings(string groupName)
        {
            GroupName = groupName;
            Format = groupName;
            CorrectnessFileSizeFactor = 1;
            OutputPathCurrentIndex = -1;
        }

        public string GroupName { get; }

        public virtual int PresetIndex { get; set; }

        public override Preset Preset
        {
            get
            {
                List<Preset> presets = Presets.PresetsByGroup(GroupName);
                return PresetIndex >= 0 && PresetIndex < presets.Count ? presets[PresetIndex] : new Preset();
            }
        }

        /// <summary>
        /// A new folder clears the overwrite flag; setting the same folder again keeps it.
        /// </summary>
        public string OutputDirectory
        {
            get { return _outputDirectory; }
            set
            {
                if (_outputDirectory == value)
                    return;
                RewriteExistenedFile = false;
                _outputDirectory = value;
            }
        }

        public string OutputFileName { get; set; }

        public virtual string OutputPath
        {
            get { return Path.Combine(OutputDirectory, OutputFileName); }
        }

        public int OutputPathCurrentIndex { get; set; }

        public double CorrectnessFileSizeFactor { get; set; }
    }
}
