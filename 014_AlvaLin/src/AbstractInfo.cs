/*
 * Base for the info sections that describe a page's content: shared URL, redirect URL, site,
 * title, thumbnail and video ID fields, plus a Visit method that hands the visitor the concrete
 * subtype. The XmlInclude attributes let XmlSerializer read and write any of the five subclasses
 * wherever a field or root is typed as this base.
 */
using System;
using System.Xml.Serialization;

namespace AlvaLin
{
    /// <summary>
    /// Базовый класс для секции info.
    /// </summary>
    [XmlInclude(typeof(ListListVideoInfo))]
    [XmlInclude(typeof(ListVideoInfo))]
    [XmlInclude(typeof(SingleVideoInfo))]
    [XmlInclude(typeof(UserChannelInfo))]
    [XmlInclude(typeof(FullEpisodeInfo))]
    [Serializable]
    public abstract class AbstractInfo
    {
        public string m_url;//Обычный URL
        public string m_redirectUrl;//URL страны, в котором произошел редирект
        public SiteID m_siteID;//Сайт
        public string m_title;
        public string m_thumbnail;//Превью
        public string m_videoID;//ID видео
        
        public abstract bool CanHasManyDifferentVideos();
        public abstract string GetUrlType();
        public abstract void Visit(IInfoVisitor visitor);

        /// <summary>
        /// Copies only the six shared fields onto the target. Subclass overloads call this first
        /// and then copy their own fields.
        /// </summary>
        public void CopyTo(AbstractInfo info)
        {
            info.m_url = m_url;
            info.m_redirectUrl = m_redirectUrl;
            info.m_siteID = m_siteID;
            info.m_title = m_title;
            info.m_thumbnail = m_thumbnail;
            info.m_videoID = m_videoID;
        }
    }
}
