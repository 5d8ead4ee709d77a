/*
 * Video quality that can carry separate audio renditions. GetVideoAndAudioQuality picks the
 * highest-bitrate one and merges its codec data and size into this object.
 */
using System;
using System.Collections.Generic;

namespace AlvaLin
{
    [Serializable]
    public class YouTubeQualityInfo : QualityInfo
    {

        public readonly List<QualityInfo> _audioInfos = new List<QualityInfo>();

        public YouTubeQualityInfo()
        {
        }

        public YouTubeQualityInfo(string url) : base(url)
        {
        }

        public YouTubeQualityInfo(string url, List<SerializeableCookie> cookieList) : base(url, cookieList)
        {
        }

        public PathLocator PathLocator { get; set; }

        /// <summary>
        /// Sets the audio entry's m_pageUrl to this quality's m_url and copies this quality's site
        /// onto it before storing it.
        /// </summary>
        public void AddAudioLinkInfo(QualityInfo info)
        {
            info.m_pageUrl = m_url;
            info.m_siteID = m_siteID;
            _audioInfos.Add(info);
        }

        public override void Visit(IQualityInfoVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override QualityInfo GetVideoAndAudioQuality(Func<int, long> audioSizeRecalculate)
        {
            // With no audio entry of a positive bitrate this is null, and the quality is returned
            // unchanged.
            QualityInfo audioInfo = GetBestAudioQuality();
            if (audioInfo == null)
            {
                return this;
            }
            // Mutates this object. The audio adapter is shared with the chosen entry, and each
            // call adds the audio size again. A callback result of 500 adds 512000 to m_size.
            m_audio = audioInfo.m_audio;
            long size = audioSizeRecalculate(audioInfo.m_audio.Bitrate);
            m_size +=  size * 1024;
            return this;
        }

        /// <summary>
        /// Only a strictly greater bitrate replaces the current pick, so ties keep the first entry.
        /// Bitrates 128, 192, 192 select the second item, and an empty list gives null.
        /// </summary>
        public QualityInfo GetBestAudioQuality()
        {
            int max_bitrate = 0;
            QualityInfo best_quality = null;
            foreach (var quality in _audioInfos)
            {
                if (quality.m_audio.Bitrate > max_bitrate)
                {
                    max_bitrate = quality.m_audio.Bitrate;
                    best_quality = quality;
                }
            }
            return best_quality;
        }
    }
}
