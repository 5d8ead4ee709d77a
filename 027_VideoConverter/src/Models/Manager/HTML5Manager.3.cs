/*
 * Assigns an output file name to each track of an HTML5 conversion and, when needed, makes those
 * names unique. FillOutputFileNames builds the names from the output file name or the track titles
 * plus the preset's extension. It turns off the shared rewrite setting when an input file equals
 * the output path, and passes the list through UniqueFileNames when rewriting is off.
 * UniqueFileNames cleans each name, keeps names that clash with neither an earlier entry nor an
 * existing file, and gives the rest a numbered suffix. The returned list keeps input order and
 * length, which lets names be assigned back to tracks by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using NLog;
using VideoConverter;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Manager
{
    public class HTML5Manager : ConvertManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public HTML5Settings HTML5Settings { get; private set; }

        public override void FillOutputFileNames()
        {
            var outputFileNames = new List<string>();

            // The first name uses the output file name when tracks are joined or there is only one
            // track; otherwise it is the first track's title. With at least one track the list
            // ends with one entry per track, because the loop below adds titles for all remaining
            // tracks.
            if (JoinSettings.Join || Track.Tracks.Count == 1)
            {
                outputFileNames.Add(
                    Path.ChangeExtension
                        (
                            FormatSettings.OutputFileName,
                            "." + HTML5Settings.Preset.FormatFile.Extension
                        )
                    );
            }

            else
            {
                outputFileNames.Add(Track.Tracks[0].Title + "." + HTML5Settings.Preset.FormatFile.Extension);
            }

            for (int i = 1; i < Track.Tracks.Count; i++)
            {
                outputFileNames.Add(Track.Tracks[i].Title + "." + HTML5Settings.Preset.FormatFile.Extension);
            }

            // Overwriting is switched off when any source audio, image, video or slideshow file
            // equals the output path; DVD title tracks are not checked. This writes to
            // SettingsBase, so the change outlasts this call, and break only leaves the foreach.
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

            // With overwriting on, duplicate titles are assigned unchanged.
            if (!SettingsBase.RewriteExistenedFile)
            {
                outputFileNames =
                    UniqueFileNames(
                        outputFileNames,
                        HTML5Settings.OutputDirectoryWithSubDir,
                        HTML5Settings);
            }

            // Relies on UniqueFileNames returning one name per input, in the same order.
            for (int i = 0; i < outputFileNames.Count; i++)
            {
                Track.Tracks[i].OutputFileName = outputFileNames[i];
            }
        }

        /// <summary>
        /// make unic names and wrap useless symbols
        /// </summary>
        /// <param name="fileNames">file names list</param>
        /// <param name="outputFolder">path to file and does not contain file name without extension</param>
        /// <param name="settings"></param>
        /// <returns>not rudimentary list</returns>
        public static List<string> UniqueFileNames(List<string> fileNames, string outputFolder, HTML5Settings settings)
        {
            // A null list yields null and an empty list yields a new empty list; otherwise the
            // result has exactly one name per input, in input order.
            if (fileNames == null)
            {
                return null;
            }

            if (fileNames.Count == 0)
            {
                return new List<string>();
            }

            List<string> goodFileNames = new List<string>();

            // A null, empty, missing or inaccessible folder disables every file-system check
            // below, so only in-list duplicates are renamed.
            bool isOutputFolderExists = true;

            if (string.IsNullOrEmpty(outputFolder))
            {
                isOutputFolderExists = false;
            }

            try
            {
                if (!Directory.Exists(outputFolder ?? string.Empty))
                {
                    isOutputFolderExists = false;
                }
            }
            catch (Exception)
            {
                isOutputFolderExists = false;
            }

            // replace unwanted symbols
            for (int i = 0; i < fileNames.Count; i++)
            {
                // Cleaned names are written back into the caller's list, so the argument changes
                // as well as the result.
                string temp = fileNames[i];
                ConverterBase.ContainsUnwantedSymbols(ref temp);
                fileNames[i] = temp;
            }

            // find numbers of names looks like existing names in list
            List<int> existingNamesIndexes = new List<int>();
            List<string> existingFileNames = new List<string>();

            // Each index is either marked for renaming, when its cleaned name equals an earlier
            // entry or names an existing file in the folder, or its name is kept and recorded in
            // existingFileNames, which therefore holds the kept names rather than files on disk.
            // Comparisons are exact, case-sensitive string matches.
            for (int i = 0; i < fileNames.Count; i++)
            {
                if (fileNames.GetRange(0, i).Contains(fileNames[i]))
                {
                    existingNamesIndexes.Add(i);
                }
                else
                {
                    // find numbers of names looks like existing files
                    if (isOutputFolderExists)
                    {
                        if (File.Exists(Path.Combine(outputFolder, fileNames[i])))
                        {
                            existingNamesIndexes.Add(i);
                        }
                        else
                        {
                            existingFileNames.Add(fileNames[i]);
                        }
                    }
                    else
                    {
                        existingFileNames.Add(fileNames[i]);
                    }
                }
            }

            for (int i = 0; i < fileNames.Count; i++)
            {
                string currentFileName = fileNames[i];

                if (!existingNamesIndexes.Contains(i))
                {
                    goodFileNames.Add(currentFileName);
                    continue;
                }

                // Suffixes start at 1 and rise until a free one is found. For example,
                // ["x.mp4","x.mp4","x (1).mp4"] with no folder gives "x (2).mp4" for the second
                // entry, because "x (1).mp4" is already a kept name.
                int count = 1;

                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(currentFileName);
                string extension = Path.GetExtension(currentFileName);

                string newName;

                while (true)
                {
                    newName = fileNameWithoutExtension + " (" + count + ")" + extension;

                    count++;

                    // A candidate is rejected if an earlier result or a kept name already uses it,
                    // so a renamed entry cannot clash with another name in the list.
                    if (goodFileNames.Contains(newName))
                    {
                        continue;
                    }

                    if (existingFileNames.Contains(newName))
                    {
                        continue;
                    }

                    if (!isOutputFolderExists)
                    {
                        break;
                    }

                    // On disk the candidate is checked with every chosen preset's extension, not
                    // only its own, so a stem like "clip (1)" is skipped if a file with that stem
                    // exists for any chosen preset.
                    bool allGood = true;

                    foreach (var format in settings.ChosenPresets)
                    {
                        if (File.Exists(Path.Combine(outputFolder, Path.ChangeExtension(newName, format.FormatFile.Extension))))
                        {
                            allGood = false;
                            break;
                        }
                    }

                    if (!allGood)
                    {
                        continue;
                    }

                    break;
                }

                goodFileNames.Add(newName);
            }

            return goodFileNames;
        }
    }
}
