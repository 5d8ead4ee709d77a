/*
 * Supplies fixed key names as static read-only properties added to the common StatisticKeys class;
 * each getter returns a string literal equal to its own property name. String literals are
 * interned, so repeated calls return the same string instance.
 */
using System;

namespace VideoConverter.Tools {
	/// <summary>
	/// Static members of the common class can also be reached through this type's name, alongside
	/// the names added here.
	/// </summary>
	public class StatisticKeys : ConverterCommon.Tools.StatisticKeys {
		public static String ShownOptions {
			get {
				return "ShownOptions";
			}
		}

		public static String ConversionResult {
			get {
				return "ConversionResult";
			}
		}

		public static String BurnerInitialization {
			get {
				return "BurnerInitialization";
			}
		}

		public static String FillDrives {
			get {
				return "FillDrives";
			}
		}

		public static String FacebookLike {
			get {
				return "FacebookLike";
			}
		}

		public static String URL {
			get {
				return "URL";
			}
		}

		public static String LoginToYoutube {
			get {
				return "LoginToYoutube";
			}
		}

		public static String OkNoCancelEdit {
			get {
				return "OkNoCancelEdit";
			}
		}

		/// <summary>
		/// The three session keys and the three edited keys that follow pair up by editor: video,
		/// audio and slideshow.
		/// </summary>
		public static String VideoEditorSession {
			get {
				return "VideoEditorSession";
			}
		}

		public static String AudioEditorSession {
			get {
				return "AudioEditorSession";
			}
		}

		public static String SlideshowEditorSession {
			get {
				return "SlideshowEditorSession";
			}
		}

		public static String VideoEdited {
			get {
				return "VideoEdited";
			}
		}

		public static String AudioEdited {
			get {
				return "AudioEdited";
			}
		}

		public static String SlideshowEdited {
			get {
				return "SlideshowEdited";
			}
		}

		public static String SearchSceneCount {
			get {
				return "SearchSceneCount";
			}
		}

		public static String RotateMode {
			get {
				return "RotateMode";
			}
		}

		public static String DeleteIntervalsCount {
			get {
				return "DeleteIntervalsCount";
			}
		}

		public static String AudioVisualization {
			get {
				return "AudioVisualization";
			}
		}

		public static String SlideshowInterval {
			get {
				return "SlideshowInterval";
			}
		}

		public static String ShufflePhoto {
			get {
				return "ShufflePhoto";
			}
		}

		public static String PanoramPhoto {
			get {
				return "PanoramPhoto";
			}
		}

		public static String DVDDestination {
			get {
				return "DVDDestination";
			}
		}

		public static String BDDestination {
			get {
				return "BDDestination";
			}
		}

		public static String CancelProcess {
			get {
				return "CancelProcess";
			}
		}

		public static String IsTwoPassEncoding {
			get {
				return "IsTwoPassEncoding";
			}
		}

		/// <summary>
		/// Callers receive the literal text, not the property name, so changing a literal changes
		/// the key even if the property keeps its name.
		/// </summary>
		public static String DVDConversionSession {
			get {
				return "DVDConversionSession";
			}
		}

		public static String BDConversionSession {
			get {
				return "BDConversionSession";
			}
		}
	}
}
