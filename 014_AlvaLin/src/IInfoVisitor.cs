/*
 * Visitor with one Visit overload per info type, so dispatch follows the concrete class.
 */
namespace AlvaLin
{
    public interface IInfoVisitor
    {
        void Visit(SingleVideoInfo info);
        void Visit(ListVideoInfo info);
        void Visit(ListListVideoInfo info);
        void Visit(UserChannelInfo info);
        void Visit(FullEpisodeInfo info);
    }
}
