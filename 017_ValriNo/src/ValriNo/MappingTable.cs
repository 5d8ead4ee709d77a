/*
 * Builds, once and read-only by convention, a two-level lookup of codec parameters: site first,
 * then quality, giving either an audio or a video codec adapter. The static constructor fills the
 * Audio table and then the Video table, so both are ready before any member of the class is first
 * used. Callers read the matching entries from both tables to get the audio and video settings for
 * one site and quality.
 */
using AlvaLin;
using System.Collections.Generic;


namespace ValriNo
{
    internal static class MappingTable
    {

        /// <summary>
        /// Outer key is the site and inner key the quality. Only YOUTUBE_COM and GENERIC_MEDIA are
        /// present, so an indexer lookup for any other site throws KeyNotFoundException.
        /// </summary>
        internal static Dictionary<SiteID, Dictionary<QualityID, FormatCodecAudioAdapter>> Audio;
        /// <summary>
        /// Same shape as Audio. For each site, the inner keys match those in Audio, so one quality
        /// resolves in both tables.
        /// </summary>
        internal static Dictionary<SiteID, Dictionary<QualityID, FormatCodecVideoAdapter>> Video;


        /// <summary>
        /// Any exception while creating or setting the adapter is swallowed and null is returned. A
        /// table entry can therefore be null, and readers should check for it.
        /// </summary>
        private static FormatCodecVideoAdapter InitFormatCodecVideo(CodecID codecID, int bitrate, int width, int height)
        {
            try
            {
                return new FormatCodecVideoAdapter()
                {
                    Bitrate = bitrate,
                    CodecID = codecID,
                    Width = width,
                    Height = height,
                };
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Audio counterpart of InitFormatCodecVideo, with the same null-on-exception behaviour.
        /// </summary>
        private static FormatCodecAudioAdapter InitFormatCodecAudio(CodecID codecID, int bitrate, int samplerate, int channel)
        {
            try
            {
                return new FormatCodecAudioAdapter()
                {
                    Bitrate = bitrate,
                    CodecID = codecID,
                    SampleRate = samplerate,
                    Channels = channel,
                };
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Runs once, before the first access to Audio or Video. Neither fill method reads the
        /// other's table, so their order does not matter.
        /// </summary>
        static MappingTable() 
        {
            AssingAudioParam();
            AssingVideoParam();
        }

        private static void AssingVideoParam()
        {

            //youtube
            Video = new Dictionary< SiteID, Dictionary<QualityID, FormatCodecVideoAdapter>>() ;
            // For example, H264_AAC_MP4_HD maps to FM_CODEC_ID_H264 at 1280x720 with bitrate
            // 2097152.
            Dictionary<QualityID, FormatCodecVideoAdapter> tempo = new Dictionary<QualityID, FormatCodecVideoAdapter>()
            {
                {QualityID.H263_MP3_FLV,InitFormatCodecVideo(CodecID.FM_CODEC_ID_FLV1,262144,426,240)},
                {QualityID.H264_AAC_MP4_SD,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,524288,640,360)},
                {QualityID.H264_AAC_FLV_HD,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,1048576,848,480)},
                {QualityID.H264_AAC_FLV_SD,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,524288,480,270)},
                {QualityID.H264_AAC_MP4_HD,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,2097152,1280,720)},
                {QualityID.H264_AAC_MP4_HD2,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,5242880,1920,1080)},
                {QualityID.H264_AAC_MP4_4K,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,15728640,4096,3072)},
                {QualityID.H263_AMR_3GP_LQ,InitFormatCodecVideo(CodecID.FM_CODEC_ID_H264,104448,176,144)},
                {QualityID.MPEG4_AAC_3GP_SQ,InitFormatCodecVideo(CodecID.FM_CODEC_ID_MPEG4,262144,176,144)},
                {QualityID.MPEG4_AAC_3GP_HQ,InitFormatCodecVideo(CodecID.FM_CODEC_ID_MPEG4,419840,320,240)},
            };
            Video.Add ( SiteID.YOUTUBE_COM, tempo);
            // GENERIC_MEDIA holds only the UNKNOWN quality, so lookups for that site must use
            // QualityID.UNKNOWN.
            tempo = new Dictionary<QualityID, FormatCodecVideoAdapter>()
            {
                {QualityID.UNKNOWN,InitFormatCodecVideo(CodecID.FM_CODEC_ID_FLV1,512000,320,240)}
            };
            // Dictionary.Add throws on a duplicate key, so each site must be added exactly once.
            Video.Add ( SiteID.GENERIC_MEDIA , tempo);
        }

        private static void AssingAudioParam()
        {

            //youtube
            Audio = new Dictionary< SiteID, Dictionary<QualityID, FormatCodecAudioAdapter>>();
            // The 3GP qualities use one channel; every other entry here uses two.
            Dictionary<QualityID, FormatCodecAudioAdapter> tempo = new Dictionary<QualityID, FormatCodecAudioAdapter>()
            {
                {QualityID.H263_MP3_FLV,InitFormatCodecAudio(CodecID.FM_CODEC_ID_MP3,50000,22050,2)},
                {QualityID.H264_AAC_MP4_SD,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,115000,44100,2)},
                {QualityID.H264_AAC_FLV_HD,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,115000,44100,2)},
                {QualityID.H264_AAC_FLV_SD,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,115000,44100,2)},
                {QualityID.H264_AAC_MP4_HD,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,115000,44100,2)},
                {QualityID.H264_AAC_MP4_HD2,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,115000,44100,2)},
                {QualityID.H264_AAC_MP4_4K,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,115000,48000,2)},
                {QualityID.H263_AMR_3GP_LQ,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AMR_NB,12000,44100,1)},
                {QualityID.MPEG4_AAC_3GP_SQ,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,30000,44100,1)},
                {QualityID.MPEG4_AAC_3GP_HQ,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,50000,44100,1)},
            };
            Audio.Add ( SiteID.YOUTUBE_COM ,tempo);
            // As with video, the generic site exposes only QualityID.UNKNOWN.
            tempo = new Dictionary<QualityID, FormatCodecAudioAdapter>()
            {
                {QualityID.UNKNOWN,InitFormatCodecAudio(CodecID.FM_CODEC_ID_AAC,64,44100,2)},
            };
            Audio.Add ( SiteID.GENERIC_MEDIA, tempo);
        }
    }
}
