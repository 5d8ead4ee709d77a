/*
 * Assigns an output file name to each track for an HTML5 conversion and, when existing files must
 * not be overwritten, renames clashing names with numbered suffixes. FillOutputFileNames builds
 * one name per track, may switch off the shared overwrite setting, and passes the list to
 * UniqueFileNames. The results are written back to the tracks by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using NLog;
using ConverterCommon.Models;


namespace VideoConverter.Models
{
    public class HTML5Manager : ConvertManager
    {
        /// <summary>
        /// Cast to ConvertSettings below to reach the preset whose format extension every output
        /// name gets.
        /// </summary>
        public HTML5Settings HTML5Settings { get; private set; }

        public override void FillOutputFileNames()
        {
            List<string> fileNames = new List<string>();

            // The chosen output file name is used only for the first name, and only when tracks
            // are joined or there is one track. Otherwise every name is a track title, e.g. tracks
            // Intro and Main with extension mp4 give Intro.mp4 and Main.mp4.
            if (JoinSettings.Join || Track.Tracks.Count == 1)
            {
                fileNames.Add(Path.ChangeExtension(FormatSettings.OutputFileName, "." + ((ConvertSettings)HTML5Settings).Preset.FormatFile.Extension));
            }
            else
            {
                fileNames.Add(Track.Tracks[0].Title + "." + ((ConvertSettings)HTML5Settings).Preset.FormatFile.Extension);
            }

            for (int i = 1; i < Track.Tracks.Count; i++)
            {
                fileNames.Add(Track.Tracks[i].Title + "." + ((ConvertSettings)HTML5Settings).Preset.FormatFile.Extension);
            }

            // If an input file path equals the output path, overwriting is turned off on the
            // shared SettingsBase, and this change outlasts the call. DVD title tracks are not
            // checked, and the first match ends the scan.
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
                    else if (track is VideoTrack && !(track is DVDTitleTrack))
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
                }
            }

            if (!SettingsBase.RewriteExistenedFile)
                fileNames = UniqueFileNames(fileNames, HTML5Settings.OutputDirectoryWithSubDir, HTML5Settings);

            // Names map to tracks by position, so the list must keep one entry per track in order.
            for (int i = 0; i < fileNames.Count; i++)
                Track.Tracks[i].OutputFileName = fileNames[i];
        }

        /// <summary>
        /// rename files so that the newer ones wouldn't override the older ones
        /// </summary>
        public static List<String> UniqueFileNames(List<String> fileNames, string outputFolder, HTML5Settings settings)
        {
            if (fileNames == null)
                return null;

            if (fileNames.Count == 0)
                return new List<String>();

            List<String> uniqueFileNames = new List<String>();

            // A folder that is null, empty or missing, or whose check throws, is unusable. Names
            // are then only compared with each other.
            bool IsValidDirectory = true;
            if (string.IsNullOrEmpty(outputFolder))
                IsValidDirectory = false;

            try
            {
                if (!Directory.Exists(outputFolder ?? String.Empty))
                    IsValidDirectory = false;
            }
            catch (Exception) { IsValidDirectory = false; }   

            // Each name is passed by reference to ConverterBase.ContainsUnwantedSymbols, and the
            // result is stored back, so the caller's list changes too.
            for (int i = 0; i < fileNames.Count; i++)
            {
                string name = fileNames[i];
                ConverterBase.ContainsUnwantedSymbols(ref name);
                fileNames[i] = name;
            }
            
            List<int> replaceIndexes = new List<int>();
            List<string> existentFileNames = new List<string>();

            // A name is marked for renaming if an earlier entry has the same text or a file of
            // that name exists in a usable folder. Every other name goes into existentFileNames
            // and is kept as is.
            for (int i = 0; i < fileNames.Count; i++)
            {
                string range = fileNames[i];
                if (fileNames.GetRange(0, i).Contains(range))
                    replaceIndexes.Add(i);
                else if (IsValidDirectory)
                {
                    if (File.Exists(Path.Combine(outputFolder, fileNames[i])))
                        replaceIndexes.Add(i);
                    else
                        existentFileNames.Add(fileNames[i]);
                }
                else
                    existentFileNames.Add(fileNames[i]);
            }

            for (int i = 0; i < fileNames.Count; i++)
            {
                string fileNameBefore = fileNames[i];
                if (!replaceIndexes.Contains(i))
                {
                    uniqueFileNames.Add(fileNameBefore);
                    continue;
                }

                // Suffixes start at 1 for each marked name. A second a.mp4 becomes a (1).mp4, or a
                // (2).mp4 if a (1).mp4 is already an earlier result or a kept name anywhere in the
                // list.
                int suffix = 1;
                string fileName;

                while (true)
                {
                    fileName = Path.GetFileNameWithoutExtension(fileNameBefore) + " (" + suffix + ")" + Path.GetExtension(fileNameBefore);
                    suffix++;
                    if (!uniqueFileNames.Contains(fileName) && !existentFileNames.Contains(fileName))
                    {
                        // With a usable folder, a candidate is also rejected if the folder holds a
                        // file with its base name and any chosen preset's extension.
                        if (!IsValidDirectory)
                            break;
                        bool exist = false;
                        for (int j = 0; j < settings.ChosenPresets.Count; j++)
                        {
                            if (File.Exists(Path.Combine(outputFolder, Path.ChangeExtension(fileName, settings.ChosenPresets[j].FormatFile.Extension))))
                            {
                                exist = true; break;
                            }
                        }
                        if (!exist)
                            break;
                    }
                }

                uniqueFileNames.Add(fileName);
            }

            return uniqueFileNames;
        }

        /// <summary>
        /// NLog logger named after this class.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
