/*
 * Visitor that totals the play time, in seconds, of whichever info section it visits and exposes
 * it as a TimeSpan. Each Visit overwrites the previous result, so read Duration right after
 * visiting one section. Before any visit it is TimeSpan.Zero.
 */
using System;
using System.Linq;

namespace AlvaLin
{
    public class DurationGetter : IInfoVisitor
    {
        private TimeSpan _duration = TimeSpan.Zero;

        #region IInfoVisitor Members

        public void Visit(SingleVideoInfo info)
        {
            _duration = TimeSpan.FromSeconds(info.m_duration);
        }

        public void Visit(ListVideoInfo info)
        {
            // An empty list sums to 0, giving TimeSpan.Zero. Two videos of 90 and 30 seconds give
            // 2 minutes.
            long m_duration = info.m_videoInfo.Sum(videoInfo => videoInfo.m_duration);
            _duration = TimeSpan.FromSeconds(m_duration);
        }

        public void Visit(ListListVideoInfo info)
        {
            long m_duration = info.m_listInfo.Sum(listInfo => listInfo.m_videoInfo.Sum(videoInfo => videoInfo.m_duration));
            _duration = TimeSpan.FromSeconds(m_duration);
        }

        /// <summary>
        /// Adds the channel's uploads, its favourites and every playlist in its playlist group. A
        /// video present in several of these is counted once per place.
        /// </summary>
        public void Visit(UserChannelInfo info)
        {
            long m_duration = info.m_videoInfo.m_videoInfo.Sum(videoInfo => videoInfo.m_duration);
            
            long m_durationF = info.m_favoritesInfo.m_videoInfo.Sum(videoInfo => videoInfo.m_duration);

            long m_durationL = info.m_listInfo.m_listInfo.Sum(videoInfo => videoInfo.m_videoInfo.Sum(videoInfo1 => videoInfo1.m_duration));
            
            _duration = TimeSpan.FromSeconds(m_duration + m_durationF + m_durationL);
        }

        public void Visit(FullEpisodeInfo info)
        {
            long m_duration = info.m_videoInfo.Sum(videoInfo => videoInfo.m_duration);
            _duration = TimeSpan.FromSeconds(m_duration);
        }

        #endregion

        public TimeSpan Duration
        {
            get
            {
                return _duration;
            }
        }
    }
}
