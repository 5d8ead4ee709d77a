/*
 * Playlist-shaped info section whose videos are SingleVideoInfo items; it reports that it can
 * contain many different videos.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlvaLin
{
    /// <summary>
    /// Секция info для плейлиста (или одного видео).
    /// </summary>
    [Serializable]
    public class ListVideoInfo : AbstractInfo
    {
        public List<SingleVideoInfo> m_videoInfo = new List<SingleVideoInfo>();

        public override bool CanHasManyDifferentVideos()
        {
            return true;
        }

        public override string GetUrlType()
        {
            return "ListVideo";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Overloads rather than overrides the base CopyTo. The target receives the same list
        /// instance, so later edits to either object's list show in both.
        /// </summary>
        public void CopyTo(ListVideoInfo listVideoInfo)
        {
            base.CopyTo(listVideoInfo);
            listVideoInfo.m_videoInfo = this.m_videoInfo;
        }
    }
}
