/*
 * One parsed caption: a list of millisecond times, start then end as ClosedCaption fills it, and
 * its text. The constructor creates the time list, so it starts empty.
 */
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    public class InputFormatAtomBase
    {
        List<int> m_time;
        string m_text;

        public InputFormatAtomBase()
        {
            m_time = new List<int>();
        }

        public List<int> Time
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
