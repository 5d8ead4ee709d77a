/*
 * Builds the objects that join detection to parsing. createSubtitleInfos turns each fetched
 * listing into SubtitleInfo entries through the matching class's detectSubtitleInfo, and
 * createSubtitleProcs creates one processor per entry so SubtitleDownloader can pair entry i with
 * processor i. Both return null when an exception occurs, such as for a null argument.
 */
using System;
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    class SubtitleFactory
    {
        public static List<SubtitleBase> createSubtitleProcs(List<SubtitleInfo> subtitles)
        {
            List<SubtitleBase> subProcs = new List<SubtitleBase>();
            try
            {
                // A null entry in the list throws on info.Type and makes the whole call return
                // null.
                foreach (SubtitleInfo info in subtitles)
                {
                    // Types with no case, such as UNKNOWN, add nothing, so the result can be
                    // shorter than the input.
                    switch (info.Type)
                    {
                        case SubtitleType.CLOSED_CAPTION:
                            {
                                subProcs.Add(new ClosedCaption());
                                subProcs[subProcs.Count - 1].Type = SubtitleType.CLOSED_CAPTION;
                                break;
                            }

                        case SubtitleType.ANNOTATION:
                            {
                                subProcs.Add(new Annotation());
                                subProcs[subProcs.Count - 1].Type = SubtitleType.ANNOTATION;
                                break;
                            }
                    }
                }

                return subProcs;
            }
            catch
            {
                return null;
            }
        }

        public static List<SubtitleInfo> createSubtitleInfos(Dictionary<SubtitleType, string> contentDictionary, string videoKey)
        {
            try
            {
                List<SubtitleInfo> subInfos = new List<SubtitleInfo>();
                // Shared across cases; requiring Errors.OK keeps a list left over from an earlier
                // case from being added again, since Annotation.detectSubtitleInfo leaves this
                // reference untouched and returns NOT_IMPLEMENTED.
                List<SubtitleInfo> detectedInfos = null;

                foreach (SubtitleType type in contentDictionary.Keys)
                {
                    switch (type)
                    {
                        case SubtitleType.CLOSED_CAPTION:
                            {
                                // A listing that fails to parse or yields no entries is skipped
                                // rather than failing the whole call, so the result can be empty.
                                if (ClosedCaption.detectSubtitleInfo(contentDictionary[SubtitleType.CLOSED_CAPTION],
                                    videoKey, ref detectedInfos) == Errors.OK && detectedInfos!=null && detectedInfos.Count>0)
                                {
                                    subInfos.AddRange(detectedInfos);
                                }

                                break;
                            }

                        case SubtitleType.ANNOTATION:
                            {
                                if (Annotation.detectSubtitleInfo(contentDictionary[SubtitleType.ANNOTATION],
                                    videoKey, ref detectedInfos) == Errors.OK && detectedInfos != null && detectedInfos.Count > 0)
                                {
                                    subInfos.AddRange(detectedInfos);
                                }

                                break;
                            }
                    }
                }

                return subInfos;
            }
            catch
            {
                return null;
            }
        }
    }
}
