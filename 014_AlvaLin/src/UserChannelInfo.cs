/*
 * Account info section made of the user's uploads, favourites and a group of playlists. Each is
 * created empty, so visitors such as DurationGetter can sum them without null checks.
 */
namespace AlvaLin
{
    /// <summary>
    /// Секция info для пользовательского аккаунта.
    /// </summary>
    public class UserChannelInfo : AbstractInfo
    {
        /// <summary>
        /// Списки плейлистов
        /// </summary>
        public ListVideoInfo m_videoInfo = new ListVideoInfo();//Список видеороликов
        public ListVideoInfo m_favoritesInfo = new ListVideoInfo();
        public ListListVideoInfo m_listInfo = new ListListVideoInfo();

        /// <summary>
        /// Reports many different videos, like the list sections.
        /// </summary>
        public override bool CanHasManyDifferentVideos()
        {
            return true;
        }

        public override string GetUrlType()
        {
            return "UserChannel";
        }

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
