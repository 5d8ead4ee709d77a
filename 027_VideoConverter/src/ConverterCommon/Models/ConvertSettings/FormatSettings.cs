using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Common;
using Common.Presets;

namespace ConverterCommon.Models.ConvertSettings
{
    /// <summary>
    /// Settings of a file format: its preset group, the chosen preset and where the output goes.
    /// </summary>
    public class FormatSettings : ConvertSettings
    {
        private static string _outputDirectory;
        private static readonly Dictionary<string, FormatSettings> ByFormat = new Dictionary<string, FormatSettings>();

        public FormatSettings(string groupName)
        {
            GroupName = groupName;
            Format = groupName;
            ByFormat[groupName] = this;
        }

        public virtual string GroupName { get; }

        public override int PresetIndex { get; set; }

        /// <summary>
        /// The preset index of the settings of SettingsBase.CurrentFormat (0 while no such settings exist).
        /// </summary>
        public static int PresetIndexCurrentFormat
        {
            get
            {
                FormatSettings settings;
                return ByFormat.TryGetValue(CurrentFormat ?? string.Empty, out settings) ? settings.PresetIndex : 0;
            }
        }

        public override Preset Preset
        {
            get
            {
                List<Preset> presets = Presets;
                return PresetIndex >= 0 && PresetIndex < presets.Count ? presets[PresetIndex] : new Preset();
            }
        }

        /// <summary>
        /// The presets of the format's group.
        /// </summary>
        public List<Preset> Presets
        {
            get { return Models.Presets.PresetsByGroup(GroupName); }
        }

        /// <summary>
        /// The output folder, file name and the dialogs' recent folders are the same for every format.
        /// A new folder clears the overwrite flag; setting the same folder again keeps it.
        /// </summary>
        public static string OutputDirectory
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

        public static string OutputFileName { get; set; }

        public static ObservableCollection<OutputPathViewModel> OutputPathCollection { get; } = new ObservableCollection<OutputPathViewModel>();

        public virtual string OutputPath
        {
            get { return Path.Combine(OutputDirectory, OutputFileName); }
        }

        public static int OutputPathCurrentIndex { get; set; } = -1;

        public static double CorrectnessFileSizeFactor { get; set; } = 1;
    }
}
