/*
 * Plans output file names for conversions to the HTML5 presets and builds the one-line summary
 * shown for those settings. The constructor keeps the HTML5 settings and gives the base class an
 * HTML5 converter built from the same dependencies. FillOutputFileNames gives each track one name.
 * It turns off overwriting when an input file is the output path, and then uses UniqueFileNames to
 * number names that clash with each other or with files already in the output folder.
 * FormatProperties joins the chosen codec groups, video and audio properties and the duration into
 * one string.
 */
using System.Collections.Generic;
using System.IO;
using ConverterCommon.Models;
using static ConverterCommon.Models.ConvertSettings.SettingsBase;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using WelroTo;
using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Tools;
using ConverterCommon.DataConverters;
using System;
using ConverterCommon.Models.ConversionRatio;
using ConverterCommon.Services.Watermark;

namespace VideoConverter.Models.Manager
{
    public class HTML5Manager : ConvertManager
    {
        public HTML5Manager(HTML5Settings html5Settings, IOptions options, Func<bool> needToAddBranding, ITempFolderManager tempFolderManager,
            LogoJoiner logoJoiner, WatermarkService watermarkService, Common.Tools.IEnvironmentProvider environmentProvider,
            Common.ApplicationSettings applicationSettings, bool isBusiness, IConversionRatioUpdater conversionRatioUpdater,
            Common.DravotoDialogs.IDravotoDialogShower dravotoDialogShower, DownloaderBase downloader = null)
            : base(html5Settings, options, needToAddBranding, tempFolderManager, logoJoiner, watermarkService, environmentProvider,
                applicationSettings, isBusiness, conversionRatioUpdater, dravotoDialogShower, downloader)
        {
            HTML5Settings = html5Settings;
            // The converter gets the same settings and services as the base, except the ratio
            // updater, dialog shower and downloader.
            SetConverter(new VideoConverter.Models.Converter.HTML5Converter(html5Settings, options, needToAddBranding, tempFolderManager, logoJoiner,
                watermarkService, environmentProvider, applicationSettings, isBusiness));
        }

        /// <summary>
        /// This is the same object passed to the base constructor, kept typed for its preset,
        /// output path and codec groups.
        /// </summary>
        public HTML5Settings HTML5Settings { get; private set; }

        /// <summary>
        /// Builds exactly one name per track, in track order, so the last loop can assign them by
        /// index.
        /// </summary>
        public override void FillOutputFileNames()
        {
            List<string> fileNames = new List<string>();
            // When tracks are joined, or there is only one, the first entry is the user's output
            // file name with the preset's extension, so Out.avi with extension mp4 becomes
            // Out.mp4. Otherwise the first track is named from its title.
            if (JoinSettings.Join || Track.Tracks.Count == 1)
            {
                fileNames.Add(Path.ChangeExtension(FormatSettings.OutputFileName, "." + HTML5Settings.Preset.FormatFile.Extension));
            }
            else
            {
                fileNames.Add(Track.Tracks[0].Title + "." + HTML5Settings.Preset.FormatFile.Extension);
            }
            // Tracks after the first are always named by title, even when joining is on.
            for (int i = 1; i < Track.Tracks.Count; i++)
            {
                fileNames.Add(Track.Tracks[i].Title + "." + HTML5Settings.Preset.FormatFile.Extension);
            }
            // Overwriting is turned off when any source file equals the output path: an audio file
            // or its image, a non-DVD video file, a slide image or the slide audio. The break
            // leaves the foreach at the first match.
            if (SettingsBase.RewriteExistenedFile)
                foreach (Track track in Track.Tracks)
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
                    else if ((track is VideoTrack) && !(track is DVDTitleTrack))
                    {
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
            // Numbering keeps the list the same length, so the index mapping below still holds.
            if (SettingsBase.RewriteExistenedFile == false)
                fileNames = UniqueFileNames(fileNames, HTML5Settings.OutputDirectoryWithSubDir, HTML5Settings);
            for (int i = 0; i < fileNames.Count; i++)
                Track.Tracks[i].OutputFileName = fileNames[i];
        }

        /// <summary>
        /// Returns null for null input and a new empty list for empty input. The caller's list is
        /// also changed in place, because ContainsUnwantedSymbols cleans each name before any other
        /// step.
        /// </summary>
        public static List<string> UniqueFileNames(List<string> fileNames, string outputFolder, HTML5Settings settings)
        {
            if (fileNames == null)
                return null;
            if (fileNames.Count == 0)
                return new List<string>();
            List<string> newFileNames = new List<string>();
            bool folderExists = true;
            if (string.IsNullOrEmpty(outputFolder))
                folderExists = false;
            // A missing, empty or unreadable folder counts as absent, so only duplicates within
            // the list get renamed.
            try
            {
                if (!Directory.Exists(outputFolder ?? string.Empty))
                    folderExists = false;
            }
            catch (Exception)
            {
                folderExists = false;
            }
            for (int i = 0; i < fileNames.Count; i++)
            {
                string name = fileNames[i];
                ConverterBase.ContainsUnwantedSymbols(ref name);
                fileNames[i] = name;
            }
            List<int> idsToChange = new List<int>();
            List<string> restFileNames = new List<string>();
            // A name is renamed if it repeats an earlier entry, or if the folder exists and
            // already holds that file. All other names are kept in restFileNames so that new names
            // avoid them.
            for (int i = 0; i < fileNames.Count; i++)
            {
                if (fileNames.GetRange(0, i).Contains(fileNames[i]))
                    idsToChange.Add(i);
                else if (!folderExists)
                    restFileNames.Add(fileNames[i]);
                else
                {
                    if (File.Exists(Path.Combine(outputFolder, fileNames[i])))
                        idsToChange.Add(i);
                    else
                        restFileNames.Add(fileNames[i]);
                }
            }
            for (int i = 0; i < fileNames.Count; i++)
            {
                string name = fileNames[i];
                if (!idsToChange.Contains(i))
                {
                    newFileNames.Add(name);
                    continue;
                }
                // Suffixes count up from 1 until a candidate is unused in the list and, when the
                // folder exists, has no file under any chosen preset's extension. Example: two
                // Clip.mp4 entries with no Clip.mp4 on disk give Clip.mp4 and Clip (1).mp4. If
                // Clip (1).webm exists and a chosen preset uses webm, the second becomes Clip
                // (2).mp4.
                int j = 1;
                string s;
                while (true)
                {
                    s = Path.GetFileNameWithoutExtension(name) + " (" + j.ToString() + ")" + Path.GetExtension(name);
                    j++;
                    if (newFileNames.Contains(s) || restFileNames.Contains(s))
                        continue;
                    if (!folderExists)
                    {
                        break;
                    }
                    bool isStrExists = false;
                    for (int k = 0; k < settings.ChosenPresets.Count; k++)
                    {
                        if (File.Exists(Path.Combine(outputFolder, Path.ChangeExtension(s, settings.ChosenPresets[k].FormatFile.Extension))))
                        {
                            isStrExists = true;
                            break;
                        }
                    }
                    if (!isStrExists)
                        break;
                }
                newFileNames.Add(s);
            }
            return newFileNames;
        }

        /// <summary>
        /// Produces the shape "codecs, video — audio — duration". The video part and its dash are
        /// left out when formatVideo is null, and audio shows only its bitrate.
        /// </summary>
        public override string FormatProperties(FormatCodecVideo formatVideo, FormatCodecAudio formatAudio, TimeSpan duration)
        {
            string sFormatProperties = string.Empty;
            
            sFormatProperties = HTML5Settings.ChosenCodecsToString(
                HTML5Settings.IsGroupChosen["HTML5"],
                HTML5Settings.IsGroupChosen["WebM"],
                HTML5Settings.IsGroupChosen["OGG"]);
            
            sFormatProperties += ", ";
            if (formatVideo != null)
            {
                sFormatProperties += OutputPropertiesCalcBase.VideoPropsString(formatVideo,
                    OutputPropertiesCalcBase.VideoPropType.Res | OutputPropertiesCalcBase.VideoPropType.Fps | OutputPropertiesCalcBase.VideoPropType.Bitrate);
                sFormatProperties += " — ";
            }
            sFormatProperties += OutputPropertiesCalcBase.AudioPropsString(formatAudio, OutputPropertiesCalcBase.AudioPropType.Bitrate);
            sFormatProperties += " — ";
            sFormatProperties += TimeSpanToStringConverter.Convert(duration, false);
            return sFormatProperties;
        }
    }
}
