/*
 * Visitor with one overload each for YouTubeQualityInfo and QualityInfo.
 */
namespace AlvaLin
{
    public interface IQualityInfoVisitor
    {
        void Visit(YouTubeQualityInfo youTubeQualityInfo);
        void Visit(QualityInfo qualityInfo);
    }
}
