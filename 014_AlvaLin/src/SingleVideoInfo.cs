/*
 * Info section for one video. It adds duration, views, date, flags, keywords and the list of
 * downloadable qualities to the shared fields. AddVideoLinkInfo stamps each quality with this
 * video's page URL and site, so a link added before those are set keeps the values present at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;

namespace AlvaLin
{
    /// <summary>
    /// Секция info для одного видео.
    /// </summary>
    [Serializable()]
    public class SingleVideoInfo : AbstractInfo
    {
        /// <summary>
        /// Length in seconds, as DurationGetter reads it.
        /// </summary>
        public Int64 m_duration;

        /// <summary>
        /// Description, preview image and keywords are excluded from both binary and XML
        /// serialization, so a deserialized copy lacks them.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public String m_description;

        public Int32 m_views;
        public DateTime m_date = new DateTime();

        public Boolean canUseFFMpegDetect = true;

        [NonSerialized]
        [XmlIgnore]
        public Bitmap PreviewBitmap;

        public Boolean AllowEmbed = true;

        public Boolean IsCopyrightVideo;

        public String SourcePage;

        [NonSerialized]
        [XmlIgnore]
        public List<string> Keywords = new List<string>();
                
        private List<QualityInfo> _videoLink = new List<QualityInfo>();
        public List<QualityInfo> VideoLink
        {
            get { return _videoLink; }
        }

        public void AddVideoLinkInfo(QualityInfo info)
        {
            info.m_pageUrl = m_url;
            info.m_siteID = m_siteID;
            _videoLink.Add(info);
        }

        public override bool CanHasManyDifferentVideos()
        {
            return false;
        }

        public override string GetUrlType()
        {
            return "SingleVideo";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Copies every field, but Keywords, the quality list and the bitmap are shared by
        /// reference. Adding a link to either object therefore shows in both.
        /// </summary>
        public void CopyTo(SingleVideoInfo singleVideoInfo)
        {
            base.CopyTo(singleVideoInfo);
            singleVideoInfo.m_duration = this.m_duration;
            singleVideoInfo.m_date = this.m_date;
            singleVideoInfo.m_description = this.m_description;
            singleVideoInfo.m_views = this.m_views;
            singleVideoInfo.canUseFFMpegDetect = this.canUseFFMpegDetect;
            singleVideoInfo.PreviewBitmap = this.PreviewBitmap;
            singleVideoInfo.AllowEmbed = this.AllowEmbed;
            singleVideoInfo.IsCopyrightVideo = this.IsCopyrightVideo;
            singleVideoInfo.SourcePage = this.SourcePage;
            singleVideoInfo.Keywords = this.Keywords;
            singleVideoInfo._videoLink = this._videoLink;
        }
    }
}
