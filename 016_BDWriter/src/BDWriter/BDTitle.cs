/*
 * Pairs a media source with its title text, copies the source duration once at construction, and
 * allocates a 144-slot format array whose entries start null.
 */
using FMMediaSourceLib;
using WelroTo;

namespace BDWriter
{
    public class BDTitle
    {
        public IMediaSource m_p_source;
        public IFormatCodecBase[] m_p_formats;
        public string m_s_title;
        public long m_i_duration;

        public BDTitle(IMediaSource pSource, string Title)
        {
            this.m_p_source = pSource;
            this.m_i_duration = this.m_p_source.Duration;
            this.m_p_formats = new IFormatCodecBase[144];
            this.m_s_title = Title;
        }
    }
}
