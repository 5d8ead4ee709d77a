// Stand-in for the MyDownloader.Core fork's ResourceLocation: the address of what is downloaded.
using AlvaLin;

namespace MyDownloader.Core
{
    public class ResourceLocation
    {
        public string URL { get; set; }
        public QualityInfo QualityInfo { get; set; }

        public static ResourceLocation FromQualityInfo(SingleVideoInfo videoInfo, QualityInfo qualityInfo)
        {
            return new ResourceLocation { URL = qualityInfo.m_url, QualityInfo = qualityInfo };
        }
    }
}
