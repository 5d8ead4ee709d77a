/*
 * Describes one subtitle track through detection and parsing: type, language names and code, the
 * URL its captions are fetched from, and, through the base, the path to write. Atoms starts as an
 * empty list, so ClosedCaption.parseSubtitles can append to it directly; Type starts as UNKNOWN,
 * which SubtitleFactory gives no processor.
 */
using System;
using System.Collections.Generic;


namespace SubtitleDownloaderLib
{
    public class SubtitleInfo : InfoBase
    {
        List<InputFormatAtomBase> m_atoms;
        SubtitleType m_type = SubtitleType.UNKNOWN;
        string m_language;
        string m_pageUrl;
        string m_langCode;
        string m_engLang;
       
        public SubtitleInfo()
        {
            m_atoms = new List<InputFormatAtomBase>();
        }

        public List<InputFormatAtomBase> Atoms
        {
            get { return m_atoms; }
            set { m_atoms = value; }
        }

        public SubtitleType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string Language
        {
            get { return m_language; }
            set { m_language = value; }
        }

        public string PageUrl
        {
            get { return m_pageUrl; }
            set { m_pageUrl = value; }
        }

        public string LanguageCode
        {
            get { return m_langCode; }
            set { m_langCode = value; }
        }

        public string LanguageEng
        {
            get { return m_engLang; }
            set { m_engLang = value; }
        }
    }
}
