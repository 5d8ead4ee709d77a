using System.Collections.Generic;

namespace AlvaLin
{
    /// <summary>
    /// Секция info для группы плейлистов.
    /// </summary>
    public class ListListVideoInfo : AbstractInfo
    {
        /// <summary>
        /// Список плейлистов в группе.
        /// </summary>
        public List<ListVideoInfo> m_listInfo = new List<ListVideoInfo>();

        
        public override bool CanHasManyDifferentVideos()
        {
            return true;
        }

        public override string GetUrlType()
        {
            return "ListListVideo";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
