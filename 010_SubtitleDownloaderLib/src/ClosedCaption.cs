/*
 * Turns a caption-track listing into SubtitleInfo entries, then fills a chosen entry with timed
 * atoms. detectSubtitleInfo reads listing XML already fetched by SubtitleBase.detectSubtitles and
 * records, for each usable element, language data, an .srt path under Subtitles and the track URL.
 * parseSubtitles later loads that URL and appends one ClosedCaptionAtom per child node to the same
 * SubtitleInfo.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Net;
using System.IO;

namespace SubtitleDownloaderLib
{
    class ClosedCaption : SubtitleBase
    {
        /// <summary>
        /// Replaces subInfos with a new list, so a listing with no usable element still returns OK
        /// with zero entries; only empty content or unparsable XML gives WRONG_INPUT_PARAMETERS.
        /// </summary>
        public static Errors detectSubtitleInfo(string content, string videoKey, ref List<SubtitleInfo> subInfos)
        {
            if (string.IsNullOrEmpty(content))
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }

            subInfos = new List<SubtitleInfo>();

            string name = null;
            string code = null;
            string langOrig = null;
            string langTrans = null;

            XmlDocument xDoc = null;
            XmlElement xRoot = null;
            XmlNodeList xList = null;

            try
            {
                xDoc = new XmlDocument();
                // With no resolver, the parser fetches no external entities or DTDs named in the
                // listing.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(content);
                xRoot = xDoc.DocumentElement;
                xList = xRoot.ChildNodes;
            }
            catch
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }

            // A missing attribute makes Attributes[...] return null, the .Value access throws, and
            // the catch skips that element; nodes with no attributes, such as comments, are
            // skipped the same way.
            for (int i = 0; i < xList.Count; i++)
            {
                try
                {
                    if ((name = xList[i].Attributes["name"].Value) != null)
                    {
                        if ((code = xList[i].Attributes["lang_code"].Value) != null)
                        {
                            if ((langOrig = xList[i].Attributes["lang_original"].Value) != null)
                            {
                                if ((langTrans = xList[i].Attributes["lang_translated"].Value) != null)
                                {
                                    subInfos.Add(new SubtitleInfo());
                                    subInfos[subInfos.Count - 1].Type = SubtitleType.CLOSED_CAPTION;
                                    subInfos[subInfos.Count - 1].Language = langOrig;
                                    subInfos[subInfos.Count - 1].LanguageCode = code;
                                    subInfos[subInfos.Count - 1].LanguageEng = langTrans;
                                    // Key, separator and language are sanitized before the folder
                                    // prefix is added, so its backslash survives: key abc and
                                    // language English/US give Subtitles\abc__English_US.srt.
                                    subInfos[subInfos.Count - 1].FilePath = "Subtitles\\" + toFileName(videoKey + "__" + langOrig + ".srt");
                                    subInfos[subInfos.Count - 1].PageUrl =
                                        string.Format("http://video.google.com/timedtext?type=track&name={0}&lang={1}&v={2}", name, code, videoKey);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            return Errors.OK;
        }

        private static string toFileName(string name)
        {
            return string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Returns the same SubtitleInfo after appending to its atoms, or null on any failure;
        /// atoms added before a failure stay on the object.
        /// </summary>
        public override SubtitleInfo parseSubtitles(SubtitleInfo subInfo)
        {
            if (subInfo == null || string.IsNullOrEmpty(subInfo.PageUrl) || string.IsNullOrEmpty(subInfo.Language))
            {
                return null;
            }

            try
            {
                XmlDocument xDoc = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;

                // XmlReader.Create with a URI string downloads the document itself; DTDs are
                // ignored rather than rejected.
                using (XmlReader reader = XmlReader.Create(subInfo.PageUrl, settings))
                {
                    xDoc.Load(reader);
                }

                XmlElement xRoot = xDoc.DocumentElement;
                XmlNodeList xList = xRoot.ChildNodes;

                ClosedCaptionAtom atom = null;
                int time = 0;
                int dur = 0;
                string text = null;

                foreach (XmlNode node in xList)
                {
                    atom = new ClosedCaptionAtom();

                    if ((time = Facilities.convertClosedCaptionTimeToMillisecs(node.Attributes["start"].Value)) > 0)
                    {
                        atom.Time.Add(time);
                    }

                        
                    if ((dur = Facilities.convertClosedCaptionTimeToMillisecs(node.Attributes["dur"].Value)) > 0)
                    {
                        // The end is start plus duration: 1500 and 2500 give 4000. A non-positive
                        // start or duration leaves the atom with one time, and SRT drops atoms
                        // without exactly two.
                        atom.Time.Add(time + dur);
                    }

                    if ((text = node.InnerText) != null)
                    {
                        atom.Text = WebUtility.HtmlDecode(text);
                    }

                    subInfo.Atoms.Add(atom);
                }

                return subInfo;
            }
            catch
            {
                return null;
            }
        }
    }
}
