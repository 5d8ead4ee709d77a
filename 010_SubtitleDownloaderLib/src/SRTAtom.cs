/*
 * An SRT entry that also carries its 1-based sequence number, printed above the time range.
 */
namespace SubtitleDownloaderLib
{
    class SRTAtom : OutputFormatAtomBase
    {
        int m_number;

        public int Number
        {
            get { return m_number; }
            set { m_number = value; }
        }
    }
}
