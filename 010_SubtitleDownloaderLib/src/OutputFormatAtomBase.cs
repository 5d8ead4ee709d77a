/*
 * One output entry with formatted time strings and text; unlike the input atom, Time stays null
 * until assigned, as SRT.convertToOutputFormat does.
 */
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    public class OutputFormatAtomBase
    {
        List<string> m_time;
        string m_text;

        public List<string> Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
