using System;
using AlvaLin;

namespace ValriNo
{
    /// <summary>
    /// Chooses how deep each site's links are checked. A site not listed falls back to FULL. The
    /// result is never AUTO, so Detector.Open recurses at most once.
    /// </summary>
    internal static class AutoDetectHelper
    {
        internal static void Detect(SingleVideoInfo vInfo, out DetectMode mode)
        {
            mode = DetectMode.FULL;
            switch (vInfo.m_siteID)
            {
                case SiteID.youtube:
                case SiteID.youtube_com:
                    mode = DetectMode.MINIMAL;
                    break;

                case SiteID.lenta:
                case SiteID.lenta_ru:
                case SiteID.moevideo:
                case SiteID.moevideo_net:
                    // A redirect to youtube gets the same light check as youtube itself.
                    if(vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                    {
                        mode = DetectMode.MINIMAL;
                    }
                    else
                    {
                        mode = DetectMode.FULL;
                    }
                    break;

                case SiteID.tvigle_ru:
                    mode = DetectMode.MINIMAL;
                    break;
                case SiteID.megogo_net:
                    mode = DetectMode.MINIMAL;
                    break;

                case SiteID.amigo_net:
                    mode = DetectMode.MINIMAL;
                    break;
                case SiteID.web_kz:            
                case SiteID.youvideo_tv:
                    mode = DetectMode.MINIMAL;
                    break;
                case SiteID.odnoklassniki_ru:
                    if(vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                    {
                        mode = DetectMode.MINIMAL;
                    }
                    else
                    {
                        mode = DetectMode.FULL;
                    }
                    break;
                // For mail_ru, youtube and rutube redirects are checked lightly. Other links get
                // the full check only when canUseFFMpegDetect allows it.
                case SiteID.mail_ru:
                    if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                    {
                        mode = DetectMode.MINIMAL;
                    } else if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("rutube"))
                    {
                        mode = DetectMode.MINIMAL;
                    } else if (vInfo.canUseFFMpegDetect)
                        mode = DetectMode.FULL;
                    else
                        mode = DetectMode.MINIMAL;
                    break;
                // Dailymotion skips per-link checking entirely; see the MEDIANFOLIB branch in
                // Detector.Open.
                case SiteID.dailymotion:
                    mode = DetectMode.MEDIANFOLIB;
                    break;

                default:
                    mode = DetectMode.FULL;
                    break;
            }
        }

    }

}
