/*
 * Converts a parsed SubtitleInfo into numbered SRT entries and writes them to its file path.
 * convertToOutputFormat keeps only entries with text and exactly two timestamps, which
 * saveSubtitles relies on when it reads Time[0] and Time[1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SubtitleDownloaderLib
{
    class SRT:OutputFormatBase
    {
        public override OutputFormatInfo convertToOutputFormat(SubtitleInfo subInfo)
        {
            if (subInfo == null)
            {
                return null;
            }

            try
            {
                OutputFormatInfo outFormat = new OutputFormatInfo();

                outFormat.FilePath = subInfo.FilePath;
                outFormat.Type = OutputFormatType.SRT;
                SRTAtom outAtom = null;
                string theTime = null;

                outFormat.Atoms = new List<OutputFormatAtomBase>();

                for (int i = 0; i < subInfo.Atoms.Count; i++)
                {
                    outAtom = new SRTAtom();
                    // Numbers follow input position before filtering, so if the second atom is
                    // dropped the output runs 1, 3, 4.
                    outAtom.Number = i + 1;
                    outAtom.Text = subInfo.Atoms[i].Text;
                    outAtom.Time = new List<string>();

                    for (int j = 0; j < subInfo.Atoms[i].Time.Count; j++)
                    {
                        // Times of 0 or below format to null and are skipped; 1500 and 4000 become
                        // 00:00:01,500 and 00:00:04,000.
                        if (!string.IsNullOrEmpty(theTime = Facilities.convertMillisecsToSRT(subInfo.Atoms[i].Time[j])))
                        {
                            outAtom.Time.Add(theTime);
                        }
                    }

                    if (outAtom.Text != null && outAtom.Time != null && outAtom.Time.Count == 2)
                    {
                        outFormat.Atoms.Add(outAtom);
                    }
                }

                return outFormat;
            }
            catch
            {
                return null;
            }
        }

        public override Errors saveSubtitles(OutputFormatInfo outFormat)
        {
            // An info with no entries, such as a track whose atoms were all dropped, is rejected
            // here, which stops SubtitleDownloader from saving the files after it.
            if (outFormat == null || string.IsNullOrEmpty(outFormat.FilePath) ||
                outFormat.Atoms == null || outFormat.Atoms.Count <= 0)
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }

            BinaryWriter binWriter = null;
            StreamWriter strWriter = null;
            byte[] BOM = { 0xEF, 0xBB, 0xBF };

            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(outFormat.FilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(outFormat.FilePath));
                }

                // The file is truncated and given a UTF-8 byte order mark; the StreamWriter then
                // appends with its default UTF-8 encoding, which adds no mark, so the file holds
                // exactly one.
                binWriter = new BinaryWriter(File.Open(outFormat.FilePath, FileMode.Create));
                binWriter.Write(BOM, 0, BOM.Length);
                binWriter.Close();
                strWriter = new StreamWriter(outFormat.FilePath, true);
            }
            catch
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }

            for (int i = 0; i < outFormat.Atoms.Count; i++)
            {
                try
                {
                    // Each entry is number, time range, text and a blank line; an entry that is
                    // not an SRTAtom turns the cast into null and ends the save with
                    // UNKNOWN_ERROR.
                    strWriter.WriteLine((outFormat.Atoms[i] as SRTAtom).Number);
                    strWriter.WriteLine(outFormat.Atoms[i].Time[0] + " --> " + outFormat.Atoms[i].Time[1]);
                    strWriter.WriteLine(outFormat.Atoms[i].Text);
                    strWriter.WriteLine("");
                }
                catch
                {
                    return Errors.UNKNOWN_ERROR;
                }
            }

            strWriter.Close();

            return Errors.OK;
        }
    }
}
