using AlvaLin;
using System.Collections.Generic;


namespace ValriNo
{
    /// <summary>
    /// Static lookup of expected stream settings, keyed first by site and then by quality; only
    /// Youtube and GenericMedia are populated.
    /// </summary>
    internal static class MappingTable
    {

        /// <summary>
        /// Outer key is the site, inner key the quality; a missing site or quality throws
        /// KeyNotFoundException on indexer lookup.
        /// </summary>
        internal static Dictionary<SiteID, Dictionary<QualityID, FormatCodecAudioAdapter>> Audio;
        internal static Dictionary<SiteID, Dictionary<QualityID, FormatCodecVideoAdapter>> Video;


        /// <summary>
        /// Returns null instead of throwing if the adapter setters fail, so a table entry can hold
        /// null.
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
        /// Both tables are filled here before first use, so readers never see a null Audio or Video
        /// unless one of these calls throws.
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
            // Bitrates are powers of two times 1024 here, e.g. 524288 = 512 * 1024 and 5242880 = 5
            // * 1024 * 1024.
            Dictionary<QualityID, FormatCodecVideoAdapter> tempo = new Dictionary<QualityID, FormatCodecVideoAdapter>()
            {
                {QualityID.v240p,InitFormatCodecVideo(CodecID.FLV,262144,426,240)},
                {QualityID.v360p,InitFormatCodecVideo(CodecID.H264,524288,640,360)},
                {QualityID.v480p,InitFormatCodecVideo(CodecID.H264,1048576,848,480)},
                {QualityID.v480p_2,InitFormatCodecVideo(CodecID.H264,524288,480,270)},
                {QualityID.v720p,InitFormatCodecVideo(CodecID.H264,2097152,1280,720)},
                {QualityID.v1080p,InitFormatCodecVideo(CodecID.H264,5242880,1920,1080)},
                {QualityID.vHigRes,InitFormatCodecVideo(CodecID.H264,15728640,4096,3072)},
                {QualityID.v144p,InitFormatCodecVideo(CodecID.H264,104448,176,144)},
                {QualityID.v144p_2,InitFormatCodecVideo(CodecID.MPEG4,262144,176,144)},
                {QualityID.v240p_3,InitFormatCodecVideo(CodecID.MPEG4,419840,320,240)},
            };
            // Dictionary.Add throws on a duplicate site key, so each site is added once.
            Video.Add ( SiteID.Youtube, tempo);
            tempo = new Dictionary<QualityID, FormatCodecVideoAdapter>()
            {
                {QualityID.vUnkinown,InitFormatCodecVideo(CodecID.Flash,512000,320,240)}
            };
            Video.Add ( SiteID.GenericMedia , tempo);
        }

        private static void AssingAudioParam()
        {

            //youtube
            Audio = new Dictionary< SiteID, Dictionary<QualityID, FormatCodecAudioAdapter>>();
            // Each quality key must match one in the Youtube video table so a lookup in either
            // table by the same key succeeds.
            Dictionary<QualityID, FormatCodecAudioAdapter> tempo = new Dictionary<QualityID, FormatCodecAudioAdapter>()
            {
                {QualityID.v240p,InitFormatCodecAudio(CodecID.MP42,50000,22050,2)},
                {QualityID.v360p,InitFormatCodecAudio(CodecID.MP4A,115000,44100,2)},
                {QualityID.v480p,InitFormatCodecAudio(CodecID.MP4A,115000,44100,2)},
                {QualityID.v480p_2,InitFormatCodecAudio(CodecID.MP4A,115000,44100,2)},
                {QualityID.v720p,InitFormatCodecAudio(CodecID.MP4A,115000,44100,2)},
                {QualityID.v1080p,InitFormatCodecAudio(CodecID.MP4A,115000,44100,2)},
                {QualityID.vHigRes,InitFormatCodecAudio(CodecID.MP4A,115000,48000,2)},
                {QualityID.v144p,InitFormatCodecAudio(CodecID.AMR,12000,44100,1)},
                {QualityID.v144p_2,InitFormatCodecAudio(CodecID.MP4A,30000,44100,1)},
                {QualityID.v240p_3,InitFormatCodecAudio(CodecID.MP4A,50000,44100,1)},
            };
            Audio.Add ( SiteID.Youtube ,tempo);
            tempo = new Dictionary<QualityID, FormatCodecAudioAdapter>()
            {
                {QualityID.vUnkinown,InitFormatCodecAudio(CodecID.MP4A,64,44100,2)},
            };
            Audio.Add ( SiteID.GenericMedia, tempo);
        }
    }
}
