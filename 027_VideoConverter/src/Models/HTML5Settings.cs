/*
 * Holds output settings for the three HTML5 output groups, keyed "HTML5", "WebM" and "OGG". Each
 * group has a chosen flag and a list of presets, and one shared index selects a preset within
 * every list. The chosen flags are loaded from the registry in the constructor and written back
 * when the process exits or the object is finalized. InitOutputDirectory must run before
 * OutputPath is used, because it sets the subfolder placed between the output directory and the
 * file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using Common.Presets;
using VideoConverter.Tools;

namespace VideoConverter.Models
{
    public class HTML5Settings : FormatSettings
    {
        private const string MP4IsCheckedString = "HTML5MP4IsChecked";
        private const string WebMIsCheckedString = "HTML5WebMIsChecked";
        private const string OGGIsCheckedString = "HTML5OGGIsChecked";

        private int _presetIndex;
        private string _subDir;
        public Dictionary<string, bool> IsGroupChosen { get; private set; }

        /// <summary>
        /// Returns one preset per chosen group, each at the same index, in dictionary enumeration
        /// order.
        /// </summary>
        public List<Preset> ChosenPresets
        {
            get
            {
                var chosenList = new List<Preset>();
                var keys = IsGroupChosen.Keys.ToList();
                foreach (var key in keys)
                {
                    if (IsGroupChosen[key])
                        chosenList.Add(HTML5Presets[key][_presetIndex]);
                }
                return chosenList;
            }
        }

        public override int PresetIndex
        {
            get { return _presetIndex; }
            set { _presetIndex = value; }
        }

        public Dictionary<string, List<Preset>> HTML5Presets { get; private set; }

        /// <summary>
        /// Falls back to the WebM list when no group is chosen. Otherwise the last chosen group in
        /// enumeration order wins. An index outside that list yields an empty Preset.
        /// </summary>
        public override Preset Preset
        {
            get
            {
                List<Preset> Presets = HTML5Presets["WebM"];
                var keys = HTML5Presets.Keys.ToList();
                foreach (var key in keys)
                {
                    if(IsGroupChosen[key])
                        Presets = HTML5Presets[key];
                }
                if (this.PresetIndex >= 0 && this.PresetIndex < Presets.Count)
                {
                    return Presets[PresetIndex];
                }
                return new Preset();
            }
        }

        public override string OutputPath
        {
            get
            {
                return Path.Combine(this.OutputDirectoryWithSubDir, OutputFileName);
            }
        }
        public string OutputDirectoryWithSubDir
        {
            get { return Path.Combine(OutputDirectory,_subDir); }
        }

        /// <summary>
        /// Finds the first subfolder name that does not exist yet, based on the join title or the
        /// first track's title. For example, if "Clip" and "Clip (1)" exist, it picks "Clip (2)".
        /// The starting value only serves to enter the first pass of the loop.
        /// </summary>
        public void InitOutputDirectory()
        {
            string tempOutputDir = @"C:\";
            int index = 0;
            while (Directory.Exists(tempOutputDir))
            {
                if (Track.Tracks.Count > 1 && JoinSettings.Join)
                {
                    tempOutputDir = Path.Combine(OutputDirectory, JoinSettings.Instance.Title) + (index > 0 ? " (" + index + ")" : "");
                }
                else
                {
                    tempOutputDir = Path.Combine(OutputDirectory, Track.Tracks[0].Title) + (index > 0 ? " (" + index + ")" : "");
                }
                index++;
            }
            // Only the folder name is kept. OutputDirectoryWithSubDir combines it with
            // OutputDirectory again.
            _subDir = Path.GetFileName(tempOutputDir);
        }

        /// <summary>
        /// All three groups default to chosen and are then overwritten from the registry. A
        /// ProcessExit handler saves them back at exit.
        /// </summary>
        public HTML5Settings(string groupName)
            : base(groupName)
        {
            IsGroupChosen = new Dictionary<string, bool>();
            IsGroupChosen.Add("HTML5", true);
            IsGroupChosen.Add("WebM", true);
            IsGroupChosen.Add("OGG", true);

            HTML5Presets = new Dictionary<string, List<Preset>>();
            HTML5Presets.Add("HTML5", ConverterCommon.Models.Presets.PresetsByGroup("HTML5"));
            HTML5Presets.Add("WebM", ConverterCommon.Models.Presets.PresetsByGroup("WebM"));
            HTML5Presets.Add("OGG", ConverterCommon.Models.Presets.PresetsByGroup("OGG"));

            ReadFromRegistry();
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => WriteToRegistry();
        }

        /// <summary>
        /// Settings are saved when the process exits and also when the finalizer runs.
        /// </summary>
        ~HTML5Settings()
        {
            WriteToRegistry();
        }

        /// <summary>
        /// Takes a lock on the shared Regedit object so that reads and writes do not interleave.
        /// Each key is read with true passed alongside it, matching the constructor's defaults.
        /// </summary>
        private void ReadFromRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(false);
                IsGroupChosen["HTML5"] = Regedit.GetValue(MP4IsCheckedString, true);
                IsGroupChosen["WebM"] = Regedit.GetValue(WebMIsCheckedString, true);
                IsGroupChosen["OGG"] = Regedit.GetValue(OGGIsCheckedString, true);
                Regedit.Close();
            }
        }

        private void WriteToRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(true);
                Regedit.SetValue(MP4IsCheckedString, IsGroupChosen["HTML5"]);
                Regedit.SetValue(WebMIsCheckedString, IsGroupChosen["WebM"]);
                Regedit.SetValue(OGGIsCheckedString, IsGroupChosen["OGG"]);
                Regedit.Close();
            }
        }

        /// <summary>
        /// Only five combinations have a label. Any other mix, such as H.264 with Ogg without WebM,
        /// or nothing chosen, returns an empty string.
        /// </summary>
        public static string ChosenCodecsToString(bool H264, bool WebM, bool OGG)
        {
            if (WebM && H264 && OGG)
                return "VP8 (WebM) & H.264 & Ogg Theora";
            if (WebM && H264 && !OGG)
                return "VP8 (WebM) & H.264";
            if (WebM && !H264 && !OGG)
                return "VP8 (WebM)";
            if (H264 && !WebM && !OGG)
                return "H.264";

            if (OGG && !H264 && !WebM)
                return "Ogg Theora";

            return "";
        }
    }
}
