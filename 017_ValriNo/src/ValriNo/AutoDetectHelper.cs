/*
 * Resolves DetectMode.AUTO into a concrete mode from the video's site ID and, for some sites, from
 * a substring of its redirect URL.
 */
using System;
using AlvaLin;

namespace ValriNo
{
    /// <summary>
    /// Chooses how deep each site's links are checked. A site not listed falls back to FFMPEG. The
    /// result is never AUTO, so Detector.Open recurses at most once.
    /// </summary>
    internal static class AutoDetectHelper
    {
        internal static void Detect(SingleVideoInfo vInfo, out DetectMode mode)
        {
            // Assigned before the switch so the out parameter is always set.
            mode = DetectMode.FFMPEG;
            switch (vInfo.m_siteID)
            {
                case SiteID.YOUTUBE_COM:
                    mode = DetectMode.NORMAL;
                    break;

                case SiteID.LENTA_RU:
                case SiteID.MOEVIDEO_NET:
                    // Case-sensitive substring test; a null redirect URL falls to FFMPEG.
                    if(vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                    {
                        mode = DetectMode.NORMAL;
                    }
                    else
                    {
                        mode = DetectMode.FFMPEG;
                    }
                    break;

                case SiteID.TVIGLE_RU:
                    mode = DetectMode.NORMAL;
                    break;
                case SiteID.MEGOGO_NET:
                    mode = DetectMode.NORMAL;
                    break;

                case SiteID.AMIGO_NET:
                    mode = DetectMode.NORMAL;
                    break;
                case SiteID.WEB_KZ:            
                case SiteID.YOUVIDEO_TV:
                    mode = DetectMode.NORMAL;
                    break;
                case SiteID.ODNOKLASSNIKI_RU:
                    if(vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                    {
                        mode = DetectMode.NORMAL;
                    }
                    else
                    {
                        mode = DetectMode.FFMPEG;
                    }
                    break;
                case SiteID.VIDEOMAIL:
                    // YouTube or Rutube redirects get NORMAL; otherwise the video's
                    // canUseFFMpegDetect flag chooses between FFMPEG and NORMAL.
                    if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                    {
                        mode = DetectMode.NORMAL;
                    } else if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("rutube"))
                    {
                        mode = DetectMode.NORMAL;
                    } else if (vInfo.canUseFFMpegDetect)
                        mode = DetectMode.FFMPEG;
                    else
                        mode = DetectMode.NORMAL;
                    break;
                case SiteID.DAILYMOTION_COM:
                    // Detector.Open marks this mode complete at once without checking or removing
                    // any link.
                    mode = DetectMode.MEDIANFOLIB;
                    break;

                default:
                    mode = DetectMode.FFMPEG;
                    break;
            }
        }

    }

}
