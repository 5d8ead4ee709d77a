/*
 * Works out the output file name of each track in an HTML5 conversion and builds the one-line
 * summary of output properties. FillOutputFileNames takes names from the output file name or from
 * track titles. It turns off overwriting on the shared settings when an input file equals the
 * output path. With overwriting off, it passes the names through UniqueFileNames, which replaces
 * unwanted symbols and adds " (n)" counters to avoid clashes. The results are then assigned to
 * tracks by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ConverterCommon.DataConverters;
using ConverterCommon.Interface;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Subtitles;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Tools;
using WelroTo;
using NLog;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Manager
{
	public class HTML5Manager : ConvertManager
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public override void FillOutputFileNames()
		{
			List<string> names = new List<string>();

			// With joining on or a single track, the first name comes from the configured output
			// file name with the preset extension; otherwise the first track's title is used, as
			// for every later track.
			if (JoinSettings.Join || Track.Tracks.Count == 1)
			{
				names.Add(Path.ChangeExtension(FormatSettings.OutputFileName, "." + ((global::ConverterCommon.Models.ConvertSettings.ConvertSettings)HTML5Settings).Preset.FormatFile.Extension));
			}
			else
			{
				names.Add(Track.Tracks[0].Title + "." + ((global::ConverterCommon.Models.ConvertSettings.ConvertSettings)HTML5Settings).Preset.FormatFile.Extension);
			}
			for (var i = 1; i < Track.Tracks.Count; i++)
			{
				names.Add(Track.Tracks[i].Title + "." + ((global::ConverterCommon.Models.ConvertSettings.ConvertSettings)HTML5Settings).Preset.FormatFile.Extension);
			}

			// Scans the audio files, their images, video files other than DVD title tracks, and
			// slideshow images and audio. The first one equal to the output path turns overwriting
			// off, which forces the renaming step below.
			if (SettingsBase.RewriteExistenedFile)
			{
				foreach (Track track in Track.Tracks)
				{
					if (track is AudioTrack)
					{
						if ((track as AudioTrack).FileName == HTML5Settings.OutputPath)
						{
							SettingsBase.RewriteExistenedFile = false;
							break;
						}
						if ((track as AudioTrack).ImageFileName == HTML5Settings.OutputPath)
						{
							SettingsBase.RewriteExistenedFile = false;
							break;
						}
					}
					else if (track is VideoTrack)
					{
						if (track is DVDTitleTrack)
							continue;

						if ((track as VideoTrack).FileName == HTML5Settings.OutputPath)
						{
							SettingsBase.RewriteExistenedFile = false;
							break;
						}
					}
					else if (track is SlideShowTrack)
					{
						if ((track as SlideShowTrack).ImageFileNameList.Contains(HTML5Settings.OutputPath))
						{
							SettingsBase.RewriteExistenedFile = false;
							break;
						}
						if ((track as SlideShowTrack).AudioFileName == HTML5Settings.OutputPath)
						{
							SettingsBase.RewriteExistenedFile = false;
							break;
						}
					}
				}
			}

			if (!SettingsBase.RewriteExistenedFile)
				names = UniqueFileNames(
					names,
					HTML5Settings.OutputDirectoryWithSubDir,
					HTML5Settings);

			// The list holds one name per track in track order, so index i belongs to Tracks[i].
			for (int i = 0; i < names.Count; i++)
				Track.Tracks[i].OutputFileName = names[i];
		}

		/// <summary>
		/// Returns null for null input and a new empty list for empty input. Otherwise it rewrites
		/// fileNames in place and returns a new list in the same order. When the folder is empty,
		/// missing or Directory.Exists throws, only the names are compared, not files on disk.
		/// </summary>
		public static List<string> UniqueFileNames(List<string> fileNames, string outputFolder, HTML5Settings settings)
		{
			if (fileNames == null)
				return null;

			if (fileNames.Count == 0)
				return new List<string>();

			List<string> result = new List<string>();

			bool existsOutputFolder = true;
			if (string.IsNullOrEmpty(outputFolder))
				existsOutputFolder = false;
			try
			{
				if (!Directory.Exists(outputFolder ?? string.Empty))
					existsOutputFolder = false;
			}
			catch (Exception)
			{
				existsOutputFolder = false;
			}

			// 0. format title, replace unwanted symbols by '_'
			for (int i = 0; i < fileNames.Count; i++)
			{
				string fileName = fileNames[i];
				ConverterBase.ContainsUnwantedSymbols(ref fileName);
				fileNames[i] = fileName;
			}

			// 1. find all duplicates
			List<int> duplicatesIndex = new List<int>();
			List<string> existsNames = new List<string>();
			for (int j = 0; j < fileNames.Count; j++)
			{
				// A name is a duplicate if an earlier entry is equal, or if the folder exists and
				// already holds a file of that name; names that pass are reserved so later
				// counters avoid them.
				if (fileNames.GetRange(0, j).Contains(fileNames[j]))
					duplicatesIndex.Add(j);
				else
				{
					if (existsOutputFolder)
					{
						if (File.Exists(Path.Combine(outputFolder, fileNames[j])))
							duplicatesIndex.Add(j);
						else
							existsNames.Add(fileNames[j]);
					}
					else
					{
						existsNames.Add(fileNames[j]);
					}
				}
			}

			for (int j = 0; j < fileNames.Count; j++)
			{
				string fileName = fileNames[j];
				if (!duplicatesIndex.Contains(j))
					result.Add(fileName);
				else
				{
					string newTempFileName;
					int i = 1;
					while (true)
					{
						// For example, "clip.mp4" first tries "clip (1).mp4", then "clip (2).mp4",
						// and so on until the name is free in the results, the reserved names and
						// the folder.
						newTempFileName = Path.GetFileNameWithoutExtension(fileName) + " (" + i + ")" + Path.GetExtension(fileName);
						i++;
						if (result.Contains(newTempFileName))
							continue;
						if (existsNames.Contains(newTempFileName))
							continue;

						if (existsOutputFolder)
						{
							bool fileExists = false;
							// The check on disk is made once for each chosen preset's extension,
							// and a match with any of them rejects the candidate.
							for (int k = 0; k < settings.ChosenPresets.Count; k++)
								if (File.Exists(Path.Combine(outputFolder, Path.ChangeExtension(newTempFileName, settings.ChosenPresets[k].FormatFile.Extension))))
								{
									fileExists = true;
									break;
								}
							if (fileExists)
								continue;
						}

						break;
					}
					result.Add(newTempFileName);
				}
			}

			return result;
		}

		public override string FormatProperties(FormatCodecVideo formatVideo, FormatCodecAudio formatAudio, TimeSpan duration)
		{
			string prop = string.Empty;
			// Joins the chosen codec groups, ", ", the video properties followed by " — " only
			// when formatVideo is not null, the audio properties, " — " and the duration.
			prop = HTML5Settings.ChosenCodecsToString(
				HTML5Settings.IsGroupChosen["HTML5"],
				HTML5Settings.IsGroupChosen["WebM"],
				HTML5Settings.IsGroupChosen["OGG"]);
			prop = prop + ", ";
			if (formatVideo != null)
			{
				prop = prop + OutputPropertiesCalcBase.VideoPropsString(formatVideo, OutputPropertiesCalcBase.VideoPropType.All);
				prop = prop + " — ";
			}
			prop = prop + OutputPropertiesCalcBase.AudioPropsString(formatAudio, OutputPropertiesCalcBase.AudioPropType.All);
			prop = prop + " — ";
			prop = prop + TimeSpanToStringConverter.Convert(duration, false);

			return prop;
		}
	}
}
