/*
 * Collects titles as BDItem entries and, in CalcBitrates, fits their combined size into the disk
 * space left after the menu and a fixed reserve. It scales bitrates up or down, steps titles down
 * to smaller resolution presets, and grades the result as green, yellow, red or black.
 * GetTrackFormat and Quality read the per-title results. They reflect a fit only when read after
 * CalcBitrates, since AddTitle stores preset bitrates and CalcBitrates changes the BDItem objects
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroTo;

namespace BDWriter
{
    public class BDBitrateCalc
    {
        List<BDItem> m_a_titles;
        IFormatCodecVideo m_p_menuCodecV;
        IFormatCodecAudio m_p_menuCodecA;
        long m_i_menuDuration;
        long m_i_chapterPeriod;
        BDQualityType m_e_quality;
        long m_i_diskSize;

        public BDBitrateCalc()
        {
            this.m_a_titles = new List<BDItem>();

            this.m_p_menuCodecV = new FormatCodecVideo();
            // Default menu stream is 1920x1080 at a 1/25 time base. Its video bitrate is 5 × 1024
            // × 1024 = 5,242,880 bit/s, and CalcBitrates adds that to the audio bitrate to size
            // the menu.
            this.m_p_menuCodecV.InitBySampleAspect(1920, 1080, 1, 1);
            this.m_p_menuCodecV.CodecBSTR = "libx264";
            this.m_p_menuCodecV.TimeBaseNum = 1;
            this.m_p_menuCodecV.TimeBaseDen = 25;
            this.m_p_menuCodecV.Bitrate = 5 * 1024 * 1024;
            this.m_p_menuCodecA = new FormatCodecAudio();
            this.m_p_menuCodecA.CodecBSTR = "ac3";
            this.m_p_menuCodecA.Bitrate = 256000;
            this.m_p_menuCodecA.SampleRate = 44100;
            this.m_p_menuCodecA.Channels = 2;
            // Durations here are in microseconds, as CalcBitrates divides them by 1,000,000: 15 s
            // of menu per page and a 15-minute chapter period.
            this.m_i_menuDuration = 15 * 1000000;
            this.m_i_chapterPeriod = 15 * 60 * 1000000;

            this.m_i_diskSize = 1000000;  //Mb
            // 1,000,000 × 25 × 1000 = 25,000,000,000. It is compared with BDItem.m_i_size, which
            // is bytes per second times seconds, so the unit is bytes.
            this.m_i_diskSize = this.m_i_diskSize * 25 * 1000; //25 Gb

            this.m_e_quality = BDQualityType.BD_UNKNOWN;
        }

        /// <summary>
        /// Has no failure result of its own. The BDItem constructor picks the resolution preset and
        /// sets the starting bitrate from it.
        /// </summary>
        public BDState AddTitle(long Duration, int BitrateV, int BitrateA, int Width, int Height, int timeNum, int timeDen, int AspectX, int AspectY)
        {
            BDItem p_item = new BDItem(Duration, BitrateV, BitrateA, Width, Height, AspectX, AspectY, timeNum, timeDen);
            this.m_a_titles.Add(p_item);
            return BDState.FM_OK;
        }

        public int MovieCount { get { return this.m_a_titles.Count; } }
        public long DiskSize { get { return this.m_i_diskSize; } set { this.m_i_diskSize = value; } }

        public BDState GetTrackFormat(int iTitleIndex, out int BitrateV, out int Width, out int Height, out int FrameAspectX, out int FrameAspectY,
            out int timeNum, out int timeDen)
        {
            BitrateV = 0;
            Width = 0;
            Height = 0;
            FrameAspectX = 0;
            FrameAspectY = 0;
            timeNum = 0;
            timeDen = 0;
            // An index at or past Count returns FM_ERROR with every output left at zero.
            if (iTitleIndex >= this.m_a_titles.Count)
                return BDState.FM_ERROR;
            int resIndex = this.m_a_titles[iTitleIndex].m_i_resIndex;
            BitrateV = this.m_a_titles[iTitleIndex].m_i_bitrate;
            // Width and height come from the preset the title ended on, not from the size passed
            // to AddTitle.
            Width = BDPresets.m_i_width[resIndex];
            Height = BDPresets.m_i_height[resIndex];
            FrameAspectX = 16; // always 16:9 for all output resolution 'cos resize+crop, in more case is not equalent to stretching
            FrameAspectY = 9;
            timeNum = 1;
            // The time base is fixed at 1/24 whatever timeNum/timeDen were given to AddTitle.
            timeDen = 24;
            return BDState.FM_OK;
        }
        public IFormatCodecVideo MenuFormatCodecVideo { get { return this.m_p_menuCodecV; } set { this.m_p_menuCodecV = value; } }
        public long ChapterPeriod { get { return this.m_i_chapterPeriod; } set { this.m_i_chapterPeriod = value; } }
        public long MenuDuration { get { return this.m_i_menuDuration; } set { this.m_i_menuDuration = value; } }
        public BDQualityType Quality { get { return this.m_e_quality; } }

        public BDState CalcBitrates(BDMenuType MenuType)
        {
            if (this.m_a_titles == null || this.m_a_titles.Count <= 0)
                return BDState.INPUT_PARAMS_ERROR;
            long menuLenUsec = 0;
            // A text menu takes one menu duration. A motion menu takes one duration per page of
            // six titles, so 13 titles give 2 + 1 = 3 pages and 45 s. Any other menu type reserves
            // no menu time.
            if (MenuType == BDMenuType.BD_MENU_TEXT)
                menuLenUsec = this.m_i_menuDuration;
            else if (MenuType == BDMenuType.BD_MENU_MOTION)
            {
                int pageCount = this.m_a_titles.Count / Const.MOTION_MENU_ELEMENT_COUNT + ((this.m_a_titles.Count % Const.MOTION_MENU_ELEMENT_COUNT == 0) ? 0 : 1);
                menuLenUsec = this.m_i_menuDuration * pageCount;
            }
            // Menu bytes are seconds × (video + audio bit/s) / 8. With the defaults and a text
            // menu: 15 × (5,242,880 + 256,000) / 8 = 10,310,400 bytes.
            long menuSize = (long)(((double)menuLenUsec / 1000000) * (double)(this.m_p_menuCodecV.Bitrate + this.m_p_menuCodecA.Bitrate) / 8.0);
            // A further 10,000,000 bytes are held back besides the menu.
            long diskSize = this.m_i_diskSize - menuSize - 10 * 1000000;

            // Per-title ceiling in bit/s. Titles already at it are left out of both scaling
            // passes.
            int MAXBITRATE = 39000000;
            this.m_e_quality = BDQualityType.BD_GREEN;
            bool resolutionExhausted = false;
            // Each pass re-sums sizes and acts on ratio = free space / total size. If ratio ≥ 1,
            // the titles below the ceiling are grown and the loop runs again. If 0.5 ≤ ratio < 1,
            // every title is shrunk once and the loop ends. Below 0.5, resolutions are stepped
            // down and the loop runs again.
            for (; ; )
            {
                long fullSize = 0;
                long bitsBelow = 0;
                for (int i = 0; i < this.m_a_titles.Count; ++i)
                {
                    fullSize += this.m_a_titles[i].m_i_size;
                    if (this.m_a_titles[i].m_i_bitrate < MAXBITRATE)
                    {
                        bitsBelow += this.m_a_titles[i].m_i_size;
                    }
                }

                if (fullSize == 0)
                    return BDState.FM_ERROR;

                float ratio = diskSize / (float)fullSize;

                if (ratio >= 1.0)
                {
                    // The loop stops when nothing can grow or the spare room is at most 10%. For
                    // example, 24 GB free against 22 GB of titles (ratio ≈ 1.09) stops here.
                    if (bitsBelow == 0 || ratio <= 1.100)
                        break;

                    // The factor compares free space with only the growable titles' size and is
                    // capped at 5×. Any overshoot it leaves is trimmed by the final loop.
                    float ratio2 = Math.Min(diskSize / (float)bitsBelow, 5);
                    for (int i = 0; i < this.m_a_titles.Count; ++i)
                    {
                        if (this.m_a_titles[i].m_i_bitrate < MAXBITRATE)
                        {
                            this.m_a_titles[i].m_i_bitrate = Math.Min((int)(this.m_a_titles[i].m_i_bitrate * ratio2), MAXBITRATE);
                            this.m_a_titles[i].Update(false);
                        }
                    }
                }
                else
                {
                    if (ratio >= 0.5 && ratio < 1.0)
                    {
                        // Yellow replaces only green, so a red grade from an earlier pass stays
                        // red.
                        if (this.m_e_quality == BDQualityType.BD_GREEN)
                            this.m_e_quality = BDQualityType.BD_YELLOW;
                        for (int i = 0; i < this.m_a_titles.Count; ++i)
                        {
                            // With ratio 0.8, a 6,600,000 bit/s title becomes 5,280,000.
                            this.m_a_titles[i].m_i_bitrate = (int)(this.m_a_titles[i].m_i_bitrate * ratio);
                            this.m_a_titles[i].Update(false);
                        }
                        break;
                    }

                    this.m_e_quality = BDQualityType.BD_RED;
                    // Improve quality by reducing video resolution
                    int titlesImproved = 0;
                    for (int i = 0; i < this.m_a_titles.Count; ++i)
                    {
                        if (this.m_a_titles[i].m_i_resIndex > 0)
                        {
                            ++titlesImproved;
                            // Update(true) resets the bitrate to the smaller preset's value,
                            // discarding any scaling done in earlier passes.
                            this.m_a_titles[i].m_i_resIndex--;
                            this.m_a_titles[i].Update(true);
                        }
                    }
                    // All titles are already at preset 0, so only the flat-bitrate path below is
                    // left.
                    if (titlesImproved == 0) // Not imporved at all
                    {
                        resolutionExhausted = true;
                        break;
                    }
                }
            }
            // Once every title is at index 0, a flat bitrate is shared out: (space left after
            // audio) × 8 / total seconds. Durations under 8 s in total make the divisor zero.
            if (resolutionExhausted)
            {
                long fullDurationUs = 0;
                long fullAudioSize = 0;
                for (int i = 0; i < this.m_a_titles.Count; ++i)
                {
                    fullDurationUs += this.m_a_titles[i].m_i_duration;
                    // Audio bytes: whole seconds × audio bytes per second.
                    fullAudioSize += (this.m_a_titles[i].m_i_duration / 1000000 * (this.m_a_titles[i].m_i_bitrateA / 8));
                }
                long videoSpace = diskSize - fullAudioSize;
                // Both divisions are integer divisions. For example, 20,000,000,000 bytes over
                // 40,000 s gives 40,000,000,000 / 8,000,000 = 5,000, and 20,000,000,000 / 5,000 =
                // 4,000,000 bit/s.
                long flatBitrate = (videoSpace) / (fullDurationUs / 8000000);
                // Black marks a fit below the 1,000,000 bit/s floor or with no room for video. The
                // flat bitrate is still assigned to every title.
                if (videoSpace <= 0 || flatBitrate < BDPresets.m_i_MINIMAL_BITRATE)
                    this.m_e_quality = BDQualityType.BD_BLACK;
                for (int i = 0; i < this.m_a_titles.Count; ++i)
                {
                    this.m_a_titles[i].m_i_bitrate = (int)flatBitrate;
                    this.m_a_titles[i].Update(false);
                }
            }

            // Fix possible rounding errors
            for (; ; )
            {
                long fullSize = 0;
                long bitsBelow = 0;
                for (int i = 0; i < this.m_a_titles.Count; ++i)
                {
                    fullSize += this.m_a_titles[i].m_i_size;
                    if (this.m_a_titles[i].m_i_bitrate < MAXBITRATE)
                    {
                        bitsBelow += this.m_a_titles[i].m_i_size;
                    }
                }
                if (fullSize == 0)
                    return BDState.FM_ERROR;

                float ratio = diskSize / (float)fullSize;
                if (ratio >= 1)
                    break;
                // Scaling by 2 × ratio − 1 cuts twice as far as the overflow: ratio 0.98 becomes
                // 0.96. Each repeat lowers the total until it fits.
                ratio = ratio * 2 - 1;
                for (int i = 0; i < this.m_a_titles.Count; ++i)
                {
                    if (this.m_a_titles[i].m_i_bitrate < MAXBITRATE)
                    {
                        this.m_a_titles[i].m_i_bitrate = Math.Min((int)(this.m_a_titles[i].m_i_bitrate * ratio), MAXBITRATE);
                        this.m_a_titles[i].Update(false);
                    }
                }
            }

            return BDState.FM_OK;
        }
    }
}
