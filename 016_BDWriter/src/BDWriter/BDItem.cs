/*
 * Holds one title's duration (µs), bitrates (bit/s), chosen preset index and estimated byte size.
 * The constructor maps the source frame and aspect onto a BDPresets index. Update recomputes size,
 * and with true first reloads the bitrate from that preset.
 */
using System;
using System.Linq;
using WelroTo;

namespace BDWriter
{
    class BDItem
    {
        public long m_i_duration;
        public int m_i_resIndex;
        public int m_i_bitrate;
        public int m_i_bitrateV;
        public int m_i_bitrateA;
        public int m_i_timeNum;
        public int m_i_timeDen;
        public long m_i_size;

        public BDItem(long Duration, int BitrateV, int BitrateA, int Width, int Height, int AspectX, int AspectY, int timeNum, int timeDen)
        {
            this.m_i_duration = Duration;

            this.m_i_bitrateV = BitrateV;
            this.m_i_bitrateA = BitrateA;

            this.m_i_timeNum = timeNum;
            this.m_i_timeDen = timeDen;

            // 1440x1080 with a 4:3 aspect goes straight to the camera preset. No other input is
            // given that index.
            if (Width == 1440 && Height == 1080 && AspectX == 4 && AspectY == 3)
            {
                this.m_i_resIndex = BDPresets.m_i_cameraRes;
            }
            else
            {
                int resolutionWidth = Height;
                // Each dimension is stretched by the aspect and the larger of the stretched and
                // raw values is kept. For 720x576 at 16:9: 1280 wide, max(576, 324) = 576 high,
                // which fits preset 0 (1280x720). An AspectY or AspectX of zero throws
                // DivideByZeroException here.
                int videoWidth = (Width * AspectX) / AspectY;

                int resolutionHeight = Width;
                int videoHeight = (Height * AspectY) / AspectX;

                int maxVideoWidth = Math.Max(videoWidth, resolutionHeight);
                int maxVideoHeight = Math.Max(resolutionWidth, videoHeight);
                
                // Takes the first non-camera preset that holds both dimensions, falling back to
                // the last preset when none does.
                for (int i = 0; i < BDPresets.m_i_count; ++i)
                    if (i != BDPresets.m_i_cameraRes)
                        if ((maxVideoWidth <= BDPresets.m_i_width[i] && maxVideoHeight <= BDPresets.m_i_height[i]) || (i == BDPresets.m_i_count - 1))
                        {
                            this.m_i_resIndex = i;
                            break;
                        }
            }
            Update(true);
        }

        public void Update(bool updateBitrate)
        {
            if (updateBitrate)
                this.m_i_bitrate = (int)(BDPresets.m_i_bitrate[m_i_resIndex] * 1000);
            // (6,600,000 + 256,000) / 8 = 857,000 bytes/s; over 3600 s that is 3,085,200,000
            // bytes. The sum is divided by 8 as an integer before it is multiplied.
            this.m_i_size = (long)(((m_i_bitrate + m_i_bitrateA) / 8) * ((double)m_i_duration / 1000000.0));
        }
    }
}
