/*
 * Info section that holds a list of single videos but reports that it cannot contain many
 * different videos; its URL type is "FullEpisode".
 */
using System.Collections.Generic;

namespace AlvaLin
{
    /// <summary>
    /// Секция info для плейлиста или аккаунта.
    /// </summary>
    public class FullEpisodeInfo : AbstractInfo
    {
        public List<SingleVideoInfo> m_videoInfo = new List<SingleVideoInfo>();

        public override bool CanHasManyDifferentVideos()
        {
            return false;
        }

        public override string GetUrlType()
        {
            return "FullEpisode";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
