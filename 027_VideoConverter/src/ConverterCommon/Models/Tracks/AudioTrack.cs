using System.Collections.ObjectModel;
using WelroTo;

namespace ConverterCommon.Models.Tracks
{
    /// <summary>
    /// An audio file on disk, shown with a cover image.
    /// </summary>
    public class AudioTrack : Track
    {
        public string FileName { get; set; }

        public string ImageFileName { get; set; }

        /// <summary>
        /// The frame its picture or visualisation is drawn at, as a slide show's: the HD frame at 25 fps (the file has no
        /// video).
        /// </summary>
        public override FormatCodecVideo VideoFormat
        {
            get { return new FormatCodecVideo { Width = ConverterBase.HDWidth, Height = ConverterBase.HDHeight, FrameRate = 25 }; }
            set { }
        }

        /// <summary>
        /// False when the picture is drawn from the sound by the visualisation VisualisationPreset.
        /// </summary>
        public bool IsImageVisualization { get; set; } = true;

        /// <summary>
        /// The visualisation presets, by the names the editor's preview images carry.
        /// </summary>
        public static ObservableCollection<string> VisualisationPresetList { get; } = new ObservableCollection<string>
        {
            "Ashes", "Atom", "Bass_Zoom", "Bipolar", "Chasers", "Cold_Love", "Comet_1", "Comet_2", "Cubism", "Curves",
            "Daemon", "Dancer", "Dark", "Deeper", "Dreams_1", "Dreams_2", "Feedback", "Fiber_City", "Freedom", "Interwoven",
            "Mega_Swirl", "Motivation", "Multiverse_1", "Multiverse_2", "Ocean", "Portal_2", "Proton", "Slipstream", "Tentacle", "Tonality"
        };

        /// <summary>
        /// The preset a new track gets: the last one chosen in the editor.
        /// </summary>
        public static int DefaultVisualizationIndex { get; set; }

        public int VisualizationIndex { get; set; } = DefaultVisualizationIndex;

        public string VisualisationPreset => VisualisationPresetList[VisualizationIndex];

        /// <summary>
        /// The folder the editor's picture dialog last opened for this track.
        /// </summary>
        public string InitImageDirectory { get; set; }
    }
}
