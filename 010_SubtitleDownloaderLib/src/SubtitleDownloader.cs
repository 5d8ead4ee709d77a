/*
 * Public entry point that drives the whole download. Callers set MediaUrl and optional proxy
 * settings, call detectSubtitles to get the available tracks, then pass the chosen tracks to
 * parseSubtitles, which fetches each track, converts all of them to one output format and writes
 * the files. The fields keep the detected content, video key, parsed and converted lists and the
 * last error between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SubtitleDownloaderLib
{
    /// <summary>
    /// ROW has no case in OutputFormatFactory, so selecting it ends in UNKNOWN_ERROR.
    /// </summary>
    public enum OutputFormatType
    {
        ROW,
        SRT,
        SSA,
        UNKNOWN
    }

    public enum Errors
    {
        OK,
        WRONG_INPUT_PARAMETERS,
        DOCUMENT_PARSING_ERROR,
        NOT_IMPLEMENTED,
        LIST_IS_EMPTY,
        UNKNOWN_ERROR
    }

    public enum SubtitleType
    {
        CLOSED_CAPTION,
        ANNOTATION,
        UNKNOWN
    }

    public class SubtitleDownloader
    {
        string m_mediaUrl;
        string m_proxy;
        string m_proxyLogin;
        string m_proxyPassword;

        Errors m_error;
        string m_videoKey;

        List<SubtitleInfo> m_subList;
        List<OutputFormatInfo> m_outList;

        Dictionary<SubtitleType, string> m_contentDictionary;

        public SubtitleDownloader()
        {
        }

        public SubtitleDownloader(string mediaUrl)
        {
            m_mediaUrl = mediaUrl;
        }

        public string MediaUrl
        {
            get { return m_mediaUrl; }
            set { m_mediaUrl = value; }
        }

        public string Proxy
        {
            get { return m_proxy; }
            set { m_proxy = value; }
        }

        public string ProxyLogin
        {
            get { return m_proxyLogin; }
            set { m_proxyLogin = value; }
        }

        public string ProxyPassword
        {
            get { return m_proxyPassword; }
            set { m_proxyPassword = value; }
        }

        public List<SubtitleInfo> InputFormatInfo
        {
            get { return m_subList; }
        }

        public List<OutputFormatInfo> OutputFormatInfo
        {
            get { return m_outList; }
        }

        /// <summary>
        /// Stores the fetched listings and the video key in fields, then returns one SubtitleInfo
        /// per listed track through detectedTypes; OK with an empty list means a key was found but
        /// no track was listed or fetched.
        /// </summary>
        public Errors detectSubtitles(ref List<SubtitleInfo> detectedTypes)
        {
            if (string.IsNullOrEmpty(m_mediaUrl))
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }
            
            m_contentDictionary = null;

            if ((m_error = SubtitleBase.detectSubtitles(m_mediaUrl, m_proxy, m_proxyLogin, m_proxyPassword,
                ref m_contentDictionary, ref m_videoKey)) != Errors.OK)
            {
                return m_error;
            }

            if ((detectedTypes = SubtitleFactory.createSubtitleInfos(m_contentDictionary, m_videoKey)) == null)
            {
                return Errors.DOCUMENT_PARSING_ERROR;
            }

            return Errors.OK;
        }

        public Errors parseSubtitles(List<SubtitleInfo> subtitles, OutputFormatType toType)
        {
            if (subtitles == null)
            {
                return Errors.WRONG_INPUT_PARAMETERS;
            }

            if (subtitles.Count <= 0)
            {
                return Errors.LIST_IS_EMPTY;
            }

            m_subList = new List<SubtitleInfo>();
            m_outList = new List<OutputFormatInfo>();

            List<SubtitleBase> subProcs = null;

            // Processors are created in the same order as subtitles, and types other than
            // CLOSED_CAPTION and ANNOTATION get none, so a count mismatch means an UNKNOWN entry
            // would misalign the indices and is refused.
            if ((subProcs = SubtitleFactory.createSubtitleProcs(subtitles)) == null)
            {
                return Errors.UNKNOWN_ERROR;
            }

            if (subProcs.Count != subtitles.Count)
            {
                return Errors.UNKNOWN_ERROR;
            }

            SubtitleInfo temp = null;

            for (int i = 0; i < subProcs.Count; i++)
            {
                // A null result keeps the original entry, so annotation entries and failed
                // downloads pass through with no atoms or only some.
                if ((temp = subProcs[i].parseSubtitles(subtitles[i])) != null)
                {
                    subtitles[i] = temp;
                }
            }

            // The caller's list is stored and was edited in place, so InputFormatInfo and the
            // caller share one list.
            m_subList = subtitles;
            subProcs = null;

            if (m_subList == null)
            {
                return Errors.UNKNOWN_ERROR;
            }

            OutputFormatBase outFormat = null;

            // Conversion must succeed for every entry before anything is saved; saving then stops
            // at the first file that fails, leaving earlier files written.
            if ((m_error = convertSubtitles(toType, ref outFormat)) != Errors.OK)
            {
                return m_error;
            }

            if ((m_error = saveOutputFormat(outFormat)) != Errors.OK)
            {
                return m_error;
            }


            return Errors.OK;
        }

        /// <summary>
        /// Creates the writer for toType and converts each parsed entry into m_outList, which
        /// parseSubtitles has just emptied. Any entry that converts to null, as every SSA entry
        /// does, makes the counts differ and the result UNKNOWN_ERROR. The writer is returned
        /// through outFormat for saving.
        /// </summary>
        private Errors convertSubtitles(OutputFormatType toType, ref OutputFormatBase outFormat)
        {
            if ((outFormat = OutputFormatFactory.createOutputFormat(toType)) == null)
            {
                return Errors.UNKNOWN_ERROR;
            }

            OutputFormatInfo oInfo = null;

            if (m_subList == null)
            {
                return Errors.UNKNOWN_ERROR;
            }

            try
            {
                for (int i = 0; i < m_subList.Count; i++)
                {
                    if ((oInfo = outFormat.convertToOutputFormat(m_subList[i])) != null)
                    {
                        m_outList.Add(oInfo);
                    }
                }
            }
            catch
            {
                return Errors.UNKNOWN_ERROR;
            }

            if (m_outList.Count != m_subList.Count)
            {
                return Errors.UNKNOWN_ERROR;
            }

            

            return Errors.OK;
        }

        /// <summary>
        /// Writes each converted entry with the same writer and returns the first non-OK result;
        /// for SRT an entry with no atoms returns WRONG_INPUT_PARAMETERS here.
        /// </summary>
        private Errors saveOutputFormat(OutputFormatBase outFormat)
        {
            if(m_outList == null)
            {
                return Errors.UNKNOWN_ERROR;
            }

            try
            {
                for (int i = 0; i < m_outList.Count; i++)
                {
                    if ((m_error = outFormat.saveSubtitles(m_outList[i])) != Errors.OK)
                    {
                        return m_error;
                    }
                }
            }
            catch
            {
                return Errors.UNKNOWN_ERROR;
            }

            return Errors.OK;
        }
    }
}
